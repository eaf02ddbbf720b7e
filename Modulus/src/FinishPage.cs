/*
 * A closing wizard page that shows a finish message, a caption, and a key-pad editable name field
 * that starts at the name given to the constructor. ProtocolName reads the field's current text.
 * Reset puts the starting name back before the base page resets.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using UIControls;

namespace Modulus
{
    public class FinishPage : RadioWizPage
    {

        private const int nameTextWidth = 282;
        private const int nameTextHeight = 28;
        private const int nameTextLeft = 76;
        private const int nameTextTop = 159;
        private const int nameLeft = 72;
        private const int nameTop = 107;
        private KeySettingControl cmdNameSetting;
        private string defaultName;
        private Label nameText;

        /// <summary>
        /// Returns whatever is in the field now, so this is the user's edit if there is one and the
        /// starting name otherwise.
        /// </summary>
        public string ProtocolName { get { return cmdNameSetting.Text; } }

        public FinishPage(Control parent, String title, String defaultName) : base(parent, title)
        {
            BodyText = Guide.Resources.GetString("finishMessage");
            this.defaultName = defaultName;
            // Must run after defaultName is assigned, because CreateNameSetting copies that value
            // into the new field.
            CreateNameSetting();
            CreateLabel();
        }
        private void CreateNameSetting()
        {
            Point loc = new Point(nameLeft, nameTop);
            cmdNameSetting = new KeySettingControl(Guide.GuideKeyPad, loc, "", "");
            cmdNameSetting.Text = defaultName;
            cmdNameSetting.ClosePadOnEdit = true;
            cmdNameSetting.Notify = false;
            Controls.Add(cmdNameSetting);
            // Places the field above the controls the base page has already added, so it is not
            // hidden behind them.
            cmdNameSetting.BringToFront();

        }
        private void CreateLabel()
        {
            nameText = new Label();
            nameText.Location = new Point(nameTextLeft, nameTextTop);
            nameText.Size = new Size(nameTextWidth, nameTextHeight);
            nameText.Font = Guide.SmallFont;
            nameText.Text = Guide.Resources.GetString("finishEdit");
            Controls.Add(nameText);
            nameText.BringToFront();
        }

        public override void Reset()
        {
            // Restores the starting name before the base reset, so reopening the page discards an
            // earlier edit.
            cmdNameSetting.Text = defaultName;
            base.Reset();
        }
    }
}

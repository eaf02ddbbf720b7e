/*
 * A Dialog with an on-screen keypad and a text setting control placed above the message, for
 * entering a value. Each constructor runs Dialog's setup first (bitmap, size, label), then builds
 * the edit control centred on the dialog and moves the message lower in a smaller font. The keypad
 * is attached to the same parent as the dialog, and closing commits the edit before Dialog's close
 * logic raises DialogAction.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
    public class EditDialog : Dialog
    {
        private const int settingLeft = 10;
        private const int settingTop = 40;
        /// <summary>
        /// Shadows the base field; it reaches the base only through the MessageTop setter in
        /// Initialize.
        /// </summary>
        private const int messageTop = 90;

        private KeyPad keyPad = new KeyPad();
        private Color dialogFaceColor = Color.FromArgb(224, 228, 226);


        protected KeySettingControl cmdEditText;

        public EditDialog()
        {
            Initialize("", "");
        }

        public override bool Modal
        {
            get { return modal; }
            set { modal = value; }
        }

        public EditDialog(string dialogArtResource)
            : base(dialogArtResource)
        {
            Initialize("", "");
        }

        public EditDialog(string dialogArtResource, string normalArt, string downArt)
            : base(dialogArtResource)
        {
            Initialize(normalArt, downArt);
        }

        /// <summary>
        /// Runs after the base constructor has set Width, which the centring depends on. Both art
        /// names must be non-empty to use the custom button art; otherwise the default constructor
        /// is used.
        /// </summary>
        public void Initialize(string normalArt, string downArt)
        {
            Font keyFont  = new Font("Tahoma", 8, FontStyle.Regular);
            Font editFont = new Font("Tahoma", 14, FontStyle.Regular);

            Point settingLoc = new Point(settingLeft, settingTop);


            if(normalArt.Equals("") || downArt.Equals(""))
            {
                cmdEditText = new KeySettingControl(keyPad, settingLoc, "", "");
            }
            else
            {
                cmdEditText = new KeySettingControl(keyPad, settingLoc, "", "", normalArt, downArt, true);
            }

            this.Controls.Add(cmdEditText);
            cmdEditText.BringToFront();

            // Example: dialog Width 400 and edit control Width 300 give X = 50.
            settingLoc.X = (this.Width-cmdEditText.Width)/2;		// center the edit field horizontally
            cmdEditText.SettingLocation = settingLoc;

            cmdEditText.BackColor = dialogFaceColor;
            cmdEditText.SetLabelFont(editFont);

            MessageTop = messageTop;
            MessageFont = keyFont;
            this.TabIndex = settingLeft;
        }

        /// <summary>
        /// The keypad goes onto the parent before the dialog.
        /// </summary>
        public override void SetParent(Control parent)
        {
            keyPad.SetParent(parent);
            base.SetParent(parent);
        }

        public bool Editing
        {
            get { return cmdEditText.Editing; }
            set { cmdEditText.Editing = value; }
        }
        public bool MultiLine
        {
            get { return cmdEditText.MultiLine; }
            set { cmdEditText.MultiLine = value; }
        }
        public int MaxLines
        {
            get { return cmdEditText.MaxLines; }
            set { cmdEditText.MaxLines = value; }
        }
        public string PreLabel
        {
            set { cmdEditText.PreLabel = value; }
        }
        public int MaxWidth
        {
            set { cmdEditText.MaxWidth = value; }
        }
        public string EditText
        {
            get { return cmdEditText.Text; }
            set { cmdEditText.Text = value; cmdEditText.Refresh(); }
        }


        // CloseDialog - called before dialogAction 

        protected override void CloseDialog()
        {
            // Runs before base.CloseDialog, so whatever EditComplete does is finished before
            // DialogAction handlers read EditText.
            cmdEditText.EditComplete();

            base.CloseDialog();
        }

    }
}

/*
 * Edit pad with a list box at a fixed screen position. The list is refilled from Entries each time
 * the pad is shown. Picking an item calls SettingControl.EditComplete, and Selection returns the
 * chosen item's text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControls
{
    /// <summary>
    /// Summary description for DropPad.
    /// </summary>
    public class DropPad : EditPad
    {
        private ListBox listBox = new ListBox();
        public Point ScreenLocation = new Point(80, 46);
        public string[] Entries;

        public DropPad()
            : base()
        {
            Initialize("DropPadNormal.png", "", false);
            listBox.Location = new Point(18, 18);
            listBox.Size = new Size(290, 155);
            listBox.Font = new Font("Tahoma", 16, System.Drawing.FontStyle.Regular);
            Controls.Add(listBox);
            listBox.BringToFront();
            listBox.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);
        }

        public override void ShowPad()
        {
            listBox.Items.Clear();
            // Entries must be set before ShowPad; a null array throws here.
            foreach(string entry in Entries)
            {
                listBox.Items.Add(entry);
            }
            base.ShowPad();
        }

        private void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            SettingControl.EditComplete();
        }

        public string Selection
        {
            get
            {
                // Returns an empty string rather than null when nothing is selected.
                if (listBox.SelectedItem == null)
                {
                    return String.Empty;
                }
                return listBox.SelectedItem.ToString();
            }
        }

        protected override void SetLocation(SettingControl setting)
        {
            // Ignores the setting and always places the pad at ScreenLocation, which starts at
            // (80, 46).
            Location = ScreenLocation;
        }
    }
}

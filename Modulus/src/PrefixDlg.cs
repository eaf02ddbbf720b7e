/*
 * Dialog for choosing the results file name prefix, either by typing it or by picking from a
 * drop-down of recent prefixes stored in the application config under UserInterface/Prefixes.
 * ShowDialog loads that comma-separated list and makes its first entry the current prefix. Every
 * later edit writes the prefix into the current protocol, refreshes the sample file name shown as
 * the message, and saves the list back. Cancel restores the prefix and list recorded when the
 * dialog opened, while OK raises OKAction.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
	internal class PrefixDlg : EditDialog
	{
        /// <summary>
        /// Upper bound on the prefixes SaveList writes back, counting the current one.
        /// </summary>
        const int maxEntries = 6;

        private DropPad dropPad = new DropPad();
        private DropSettingControl dropSetting;
        /// <summary>
        /// Captured by ShowDialog and GetList so that Cancel can undo every change made while the
        /// dialog was open.
        /// </summary>
        private string savedPrefix;
        private string savedList;

        public event EventHandler OKAction;

        public PrefixDlg(Control parent, EventHandler okAction) : base("DialogLarge.png")
        {
            // Plain assignment replaces any handlers already on the event with the one passed in.
            OKAction = okAction;

            this.SetParent(parent);
            this.EditText = "Results";
            this.PreLabel = "";
            
            this.Modal = true;

            // Create a drop down combo box setting to select the file name prefix.
            dropSetting = new DropSettingControl(dropPad, new Point(342, 40));
            this.Controls.Add(dropSetting);
            dropSetting.BringToFront();
            dropSetting.EditedAction += new UIControls.SettingControl.EditedEventHandler(Drop_Action);
           
            // Create a drop-down list driven by the combo box.
            dropPad.Parent = parent;
            dropPad.BringToFront();
            dropPad.ScreenLocation = new Point(168, 178);

            //Allow more room for long strings
            MaxWidth = 100;
            cmdEditText.LabelCenterOffset = new Point(8, 0);
            cmdEditText.EditedAction += new SettingControl.EditedEventHandler(cmdEditText_EditedAction);
        }

        private void cmdEditText_EditedAction(object sender, UIControls.SettingControl.LimitsEventArgs le)
        {
            UpdateSample();
        }

        public void ShowDialog()
        {
            //Get the File name prefix list;
            GetList();
            // Split always yields at least one element, so Entries[0] exists even for an empty
            // setting. It holds the last saved prefix because SaveList writes the current one
            // first.
            this.EditText = dropPad.Entries[0];
            Instrument.CurrentProtocol.GetCurrProtocolSerobj().Prefix = dropPad.Entries[0];
            savedPrefix = dropPad.Entries[0];
            
            base.Show("Results File Prefix",
                            Instrument.BuildResultFilename(Instrument.CurrentProtocol),
                            DialogButtons.OKCancel,
                            new EventHandler(cmdResultName_Action));
        }

        private void Drop_Action(object sender, SettingControl.LimitsEventArgs le)
        {     
            // An empty selection leaves the typed text unchanged.
            if (dropPad.Selection != string.Empty)
            {
                this.EditText = dropPad.Selection;
                UpdateSample();
            }
        }

        private void UpdateSample()
        {
            // Every edit writes straight into the current protocol and the saved list; both are
            // restored if the dialog is cancelled.
            Instrument.CurrentProtocol.GetCurrProtocolSerobj().Prefix = this.EditText;
            this.Message = Instrument.BuildResultFilename(Instrument.CurrentProtocol);
            SaveList();
        }

        /// <summary>
        /// Get the Prefix list from the config settings file.
        /// </summary>
        private void GetList()
        {

            Beltetro.LLC.Client.ConfigSettings.Application.Load( );
            string list;
            list = (string)Beltetro.LLC.Client.ConfigSettings.Application.GetValue( "UserInterface", "Prefixes", "Results");
            savedList = list;
            char[] split = new char[1] { ',' };
            // A stored value "Run,Test,Results" gives the entries Run, Test and Results, in that
            // order.
            dropPad.Entries = list.Split(split);
        }

        /// <summary>
        /// Save the Prefix list back to the config settings file.
        /// </summary>
        private void SaveList()
        {
            // The current prefix goes first and any entry equal to it is skipped, so it moves to
            // the front without a duplicate. With text "D" and entries A,B,C,D,E,F,G the result is
            // "D,A,B,C,E,F", because the loop stops once count reaches 6.
            string saveStr = this.EditText;
            int count = 1;
            foreach (string str in dropPad.Entries)
            {
                if (str != this.EditText)
                {
                    saveStr += ("," + str);
                    count++;
                    if (count == maxEntries)
                    {
                        break;
                    }
                }
            }
            Beltetro.LLC.Client.ConfigSettings.Application.SetValue("UserInterface", "Prefixes", saveStr );
        }

        /// <summary>
        /// OK passes this dialog to OKAction, and Cancel puts back the prefix and list saved when
        /// the dialog opened. The other results change nothing.
        /// </summary>
        private void cmdResultName_Action(object sender, EventArgs e)
        {
            UIManager ui = UIManager.Instance();

            switch (DialogResult)
            {
                case DialogResult.OK:
                    if (OKAction != null)
                    {
                        OKAction(this, new EventArgs());
                    }
                    break;

                case DialogResult.Cancel:
                    Instrument.CurrentProtocol.GetCurrProtocolSerobj().Prefix = savedPrefix;
                    Beltetro.LLC.Client.ConfigSettings.Application.SetValue("UserInterface", "Prefixes", savedList);
                    break;

                case DialogResult.Abort:
                    break;

                case DialogResult.Retry:
                    break;

                case DialogResult.Ignore:
                    break;
            }
        }
        protected override void CloseDialog()
        {
            dropSetting.EditComplete(); // Ensures that we no longer have focus on the dropSetting button
            base.CloseDialog();
        }
	}
}

/*
 * Handles the button that opens the protocol file list. If the current protocol has edits and a
 * script is loaded, it first asks Save, Discard or Cancel. Save leads to a name prompt, then
 * renames and saves the protocol. Discard rejects the changes. Both then reach ShowFileList, which
 * points the shared FilePad at the factory and user directories and shows it. Cancel, or an empty
 * name, clears State and nothing is opened. Each step runs from the previous dialog's handler, so
 * the order is kept by the callbacks.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;
using Instrument = Beltetro.Instrument;
using log4net;

namespace Modulus
{
	/// <summary>
	/// The protocol settings control for control of bottom buttons during protocol selection.
	/// </summary>
	public class ProtocolSettingControl : SettingControl
	{
        public ProtocolSettingControl(EditPad editPad,
                Point location, string preLabel, string postLabel, string normalArt, string downArt)
            : base(editPad, location, preLabel, postLabel, normalArt, downArt)
		{
            // Modal makes the pad block other input while it is open.
            Modal = true;
            CenterLabelVert = true;
        }

        /// <summary>
        /// Show the protocol search panel or ask question about need to save first.
        /// </summary>
		protected override void ShowPad()
		{
            UIManager manager = UIManager.Instance();
            // Both conditions are needed for the question. Edits with no loaded script go straight
            // to the file list.
            if (Instrument.Instrument.CurrentProtocol.Edited
                    && Instrument.Instrument.ProtocolFiles.Script.Count > 0)
            {
                Dialog dialog = manager.Dialog;

                dialog.MessageIcon = MessageBoxIcon.Asterisk;
                dialog.YesLabel = "Save";
                dialog.NoLabel = "Discard";
                dialog.MessageFont = new Font("Tahoma", 16, FontStyle.Regular);
                dialog.MessageLabel.BackColor = Color.FromArgb(224, 228, 226);
                dialog.MessageLabel.ForeColor = Color.Black;
                dialog.ButtonFont = new Font("Tahoma", 14, FontStyle.Regular);

                dialog.Show("Open Existing Protocol",
                    "Do you want to save the changes you made? You will lose your changes if you select \"Discard\"?",
                    16,
                    DialogButtons.YesNoCancel,
                    new EventHandler(cmdSaveChanges_Action));
                // Returns without showing the list, which is opened later from
                // cmdSaveChanges_Action once the user answers.
                return;
            }
            ShowFileList();
		}
        
        /// <summary>
        /// This is the first thing we ask when user wants to open a protocol, or new protocol.
        /// </summary>
        private void cmdSaveChanges_Action(object sender, EventArgs e)
        {
            UIManager manager = UIManager.Instance();
            Dialog dialog = manager.Dialog;
            EditDialog editDialog = manager.EditDialog;

            switch (dialog.DialogResult)
            {
                // Save changes
                case DialogResult.Yes:
                    // The name prompt starts from the current protocol name, so accepting it
                    // unchanged saves under the same name.
                    editDialog.EditText = Instrument.Instrument.CurrentInfo.Name;
                    editDialog.OKLabel = "Save";
                    editDialog.Show("Save Protocol As", "",
                        DialogButtons.OKCancel,
                        new EventHandler(cmdSaveName_Action));
                    break;

                // Discard changes
                case DialogResult.No:
                    // Edits are thrown away before the list opens, so the old protocol is left
                    // unchanged.
                    Instrument.Instrument.RejectProtocolChanges();
                    ShowFileList();
                    break;

                // Cancel protocol selection
                case DialogResult.Cancel:
                    // Cancel only releases the button. No list is shown and the edits are kept.
                    State = false;
                    break;
            }
        }
        /// <summary>
        /// Attempt protocol save.
        /// </summary>
        private void cmdSaveName_Action(object sender, EventArgs e)
        {
            UIManager manager = UIManager.Instance();
            EditDialog editDialog = manager.EditDialog;

            switch (editDialog.DialogResult)
            {
                case DialogResult.OK:
                    // An empty name shows a message and ends the flow. Nothing is saved and the
                    // file list is not opened.
                    if (String.IsNullOrEmpty(editDialog.EditText))
                    {
                        Instrument.Instrument.MsgBox.MessageDialog(
                                "Save Protocol As",
                                "Please type a protocol name.",
                                MessageBoxIcon.Hand);
                        State = false;
                        break;
                    }

                    // The control's Text is read before any rename and passed to
                    // Instrument.SaveProtocol as the previous name.
                    string oldName = Text;
                    SaveProtocol(editDialog.EditText);
                    Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().Label = editDialog.EditText;
                    // The save runs after SaveProtocol has set the new name and the User category
                    // on CurrentInfo.
                    Instrument.Instrument.SaveProtocol(Instrument.Instrument.CurrentInfo, oldName);

                    Instrument.Instrument.CurrentInfo.Name = editDialog.EditText;
                    manager.DisplayCurrentProtocol();
                    // State is cleared here, then ShowFileList sets it to true again while the pad
                    // is open.
                    State = false;
                    //Move on to the file list
                    ShowFileList();
                    break;

                case DialogResult.Cancel:
                    State = false;
                    break;
            }
        }

        /// <summary>
        /// Renames the current protocol's label, gives CurrentInfo the new name and the User
        /// category, and refreshes the display. If that throws, it shows an error and puts back
        /// only the old label. Name and category may already have changed.
        /// </summary>
        private void SaveProtocol(string newName)
        {
            UIManager manager = UIManager.Instance();

            string oldName = Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().Label;
            Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().Label = newName;
            try 
            {
                Instrument.Instrument.CurrentInfo.Name = newName;
                // A renamed protocol always counts as a user protocol, even if it started as a
                // factory one.
                Instrument.Instrument.CurrentInfo.Category = ProtocolCat.User;

                manager.DisplayCurrentProtocol();
            }
            catch (Exception ex) 
            {
                // The message shows the label at the time of the error, which is already the new
                // name.
                Instrument.Instrument.MsgBox.ErrorDialog(
                        "Protocol Save Error",
                        String.Format(
                                "Could not save \"{0}\"",
                                Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().Label),
                        ex);
                Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().Label = oldName;
            }
        }

        /// <summary>
        /// Sets State to true and reuses one ProtocolInfo, switching its category between the two
        /// lookups. This way both directories belong to the current operation type.
        /// </summary>
        private void ShowFileList()
        {
            UIManager manager = UIManager.Instance();
            State = true;

            ProtocolInfo info = new ProtocolInfo();
            info.OperationType = Instrument.Instrument.CurrentInfo.OperationType;
            info.Category = ProtocolCat.Factory;
            manager.FilePad.FactoryDirectory =
                Instrument.Instrument.ProtocolFiles.GetProtocolDirectory(info);

            info.Category = ProtocolCat.User;
            manager.FilePad.UserDirectory =
                Instrument.Instrument.ProtocolFiles.GetProtocolDirectory(info);

            // The pad opens on the factory list only when the current protocol is a factory one.
            // Otherwise it opens on the user list.
            if (Instrument.Instrument.CurrentInfo.Category == ProtocolCat.Factory)
            {
                manager.FilePad.Factory = true;
            }
            else
            {
                manager.FilePad.Factory = false;
            }
            // The base class shows the pad once its directories are set.
            base.ShowPad();
        }

        /// <summary>
        /// Shows a messge on pressing OK (edit complete) and updates the datasource.
        /// </summary>
        /// <returns>Is EdoitComplete</returns>
        public override bool EditComplete()
        {
			// Any open question or name prompt from the save flow is closed before the base
			// completes the edit.
			CloseDialog();
            return base.EditComplete();
		}

		private void CloseDialog()
		{
			UIManager manager = UIManager.Instance();
			manager.Dialog.ForceClose();
			manager.EditDialog.ForceClose();
		}
	}
}

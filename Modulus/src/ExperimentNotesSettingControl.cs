/*
 * Lets the user view and change the experiment notes through a shared multi-line edit dialog taken
 * from UIManager. A flag given at construction picks the mode. In setup mode the text starts from
 * the first loaded script, or a placeholder, and OK stores it on the current protocol. In edit
 * mode the text starts from CurrentStatus, and OK rewrites the stored result XML file, and its
 * copy on a detected flash drive. Both handlers clear State, and EditComplete force-closes both
 * shared dialogs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;
using Instrument = Beltetro.Instrument;
using log4net;

namespace Modulus
{
    public class ExperimentNotesSettingControl : SettingControl
    {
        /// <summary>
        /// Line limit for the shared dialog. It is re-applied in every method that uses the dialog,
        /// because the same dialog instance serves other callers.
        /// </summary>
        const int MAX_LINES = 5;
        /// <summary>
        /// Set once by the constructor. It decides both where ShowPad reads the starting text and
        /// which handler receives the OK or Cancel result.
        /// </summary>
        bool isEdit = false;
        /// <summary>
        /// Appended to CurrentStatus.AddProtocolFileName to build the result file name, both in the
        /// data directory and on the flash drive.
        /// </summary>
        private string fileExtension = ".xml";

        public ExperimentNotesSettingControl(EditPad editPad,
                Point location, string preLabel, string postLabel, string normalArt, string downArt, bool flag)
            : base(editPad, location, preLabel, postLabel, normalArt, downArt)
        {
            Modal = true;
            CenterLabelVert = true;
            isEdit = flag;
        }

        

        /// <summary>
        /// Fills and shows the dialog but saves nothing. The chosen handler does the saving once
        /// the user answers.
        /// </summary>
        protected override void ShowPad()
        {
            UIManager manager = UIManager.Instance();
            EditDialog dialog = manager.EditExperimentNotesDialog;
            dialog.MultiLine = true;
            dialog.MaxLines = MAX_LINES;

            if (isEdit == false)
            {
                // The first script entry is read only when at least one exists. With no script
                // loaded, the user starts from the placeholder text.
                if (Instrument.Instrument.ProtocolFiles.Script.Count > 0)
                {
                    dialog.EditText = ((Protocol)Instrument.Instrument.ProtocolFiles.Script[0]).GetCurrProtocolSerobj().ExperimentNotes;
                }
                else
                {
                    dialog.EditText = "Enter Notes";
                }
            }
            else
            {
                // In edit mode the text comes from CurrentStatus, which cmdEditNotes_Action
                // updates after a successful save, so reopening shows the last saved notes.
                dialog.EditText = Instrument.Instrument.CurrentStatus.ExperimentNotes;
            }

            dialog.OKLabel = "Save";

            dialog.Modal = true;

            if (isEdit == true)
            {
                dialog.Show("Experiment Notes", "",
                    DialogButtons.OKCancel, new EventHandler(cmdEditNotes_Action));
            }
            else
            {
                dialog.Show("Experiment Notes", "",
                    DialogButtons.OKCancel, new EventHandler(cmdSaveNotes_Action));
            }

        }

        /// <summary>
        /// On OK, copies the dialog text into the first script protocol, when there is one, and
        /// into the current protocol. On any answer it clears State and force-closes the general
        /// dialog.
        /// </summary>
        public void cmdSaveNotes_Action(object sender, EventArgs e)
        {
            UIManager manager = UIManager.Instance();
            EditDialog dialog = manager.EditExperimentNotesDialog;
            dialog.MultiLine = true;
            dialog.MaxLines = MAX_LINES;
            DialogResult result = dialog.DialogResult;

            if (result == DialogResult.OK)
            {
                if (Instrument.Instrument.ProtocolFiles.Script.Count > 0)
                {
                    ((Protocol)Instrument.Instrument.ProtocolFiles.Script[0]).GetCurrProtocolSerobj().ExperimentNotes
                        = dialog.EditText;
                }
                // The current protocol is updated even when no script is loaded.
                Instrument.Instrument.CurrentProtocol.GetCurrProtocolSerobj().ExperimentNotes
                    = dialog.EditText;
            }

            State = false;
            manager.Dialog.ForceClose();
        }

        /// <summary>
        /// On OK, reads the result file into a list, changes the notes on its first entry and
        /// writes the list back. For example, data directory D:\Data and file name Run1 give
        /// D:\Data\Run1.xml.
        /// </summary>
        public void cmdEditNotes_Action(object sender, EventArgs e)
        {
            UIManager manager = UIManager.Instance();
            EditDialog dialog = manager.EditExperimentNotesDialog;
            dialog.MultiLine = true;
            dialog.MaxLines = MAX_LINES;
            DialogResult result = dialog.DialogResult;

            if (result == DialogResult.OK)
            {
                string dir = Instrument.Instrument.ProtocolFiles.GetDataDirectory().ToString();
                string path = dir + @"\" + Instrument.Instrument.CurrentStatus.AddProtocolFileName + fileExtension;

                List <ProtocolSerializable> protSer = new List<ProtocolSerializable>();
                // The list is filled from the file, and only entry zero is given the new notes.
                XMLUtility.DeserializeData(path, ref protSer);

                if (protSer.Count > 0)
                {
                    protSer[0].ExperimentNotes = dialog.EditText;
                    // Keeps CurrentStatus and the parent ResultsHeader's protocol in step with the
                    // file, so the screen and the next ShowPad show the new text. Parent must be a
                    // ResultsHeader.
                    Instrument.Instrument.CurrentStatus.ExperimentNotes = dialog.EditText;
                    ((ResultsHeader)Parent).Protocol.SetExperimentNotes(dialog.EditText);
                }
                XMLUtility.SerializeData(path, protSer);

                // The same list is written under the same file name to the flash data directory
                // when a drive is present.
                if (FlashDrive.Detected)
                {
                    XMLUtility.SerializeData(
                            Instrument.Instrument.ProtocolFiles.GetFlashDataDirectory() + @"\" +
                            Instrument.Instrument.CurrentStatus.AddProtocolFileName+fileExtension, protSer);
                }
            }

            // Runs for both OK and Cancel, returning the button to its up state.
            State = false;
        }

        /// <summary>
        /// Shows a messge on pressing OK (edit complete) and updates the datasource.
        /// </summary>
        /// <returns>Is EdoitComplete</returns>
        public override bool EditComplete()
        {
            // Both shared dialogs are closed before the base completes the edit.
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

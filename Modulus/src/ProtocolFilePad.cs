/*
 * Lists protocol files from one of two directories, chosen by Preset and User tab buttons, and
 * lets the user pick one. On the User tab, when the pad was built with an OK button, it also
 * offers rename, delete and a multi-select toggle. The Factory flag decides which directory is
 * listed and which of two remembered names is highlighted, so a tab switch stores the current
 * selection under the old tab before flipping the flag. CreateFileList can narrow the list to
 * files whose first ReaderType element holds a given operation type. Rename and delete disable the
 * pad while their dialog is open and re-enable it in the dialog callback.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;

using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
	/// <summary>
    /// ProtocolFilePad is used to display a list of protocols and allow the 
    /// user to select one. Buttons are provided to select factory or user protocols
    /// as well as deleting and renaming user protocols.
	/// </summary>
	public class ProtocolFilePad : FilePad
	{
        /// <summary>
        /// Created only when the pad has an OK button, which is why ShowEditBtns checks it for
        /// null.
        /// </summary>
        private PlainButton cmdRename;
        /// <summary>
        /// True while the Preset tab is active. It chooses FactoryDirectory over UserDirectory and
        /// picks which remembered name is used.
        /// </summary>
        public bool Factory;
        public DirectoryInfo FactoryDirectory;
        public DirectoryInfo UserDirectory;
        /// <summary>
        /// Last selected protocol name for each tab, restored when that tab is shown again.
        /// </summary>
        private string curFactoryProtocolName = null;
        private string curUserProtocolName = null;
        private UIControls.Dialog multiModeDlg;



        /// <summary>
        /// The parameterless form uses the standard pad art and includes the OK button, so the edit
        /// buttons are created too.
        /// </summary>
        public ProtocolFilePad():
            this("FilePadNormal.png", "FilePadDown.png", true)
        {
        }
        private UIControls.EditDialog renameDialog = new UIControls.EditDialog();
        /// <summary>
        /// CreateFileList drops the last four characters of each file name, which matches both this
        /// extension and ".csv".
        /// </summary>
        private string fileExtension = ".xml";

		public ProtocolFilePad(string normalArt, string downArt, bool OKButton) 
		{
            // Select list view style
            fileListBox.View = System.Windows.Forms.View.List;

            // Display control buttons (OK, DELETE, RENAME)
            Initialize(normalArt, downArt, OKButton);
            fileListBox.Size = new Size(226, 253);
            fileListBox.Location = new Point(32, 41);

            // Without an OK button the Rename, Delete and multi-select fields stay null.
            if( OKButton ) CreateButtons();

            // Create two Tab buttons for selecting Factory or User protocols.
            cmdFactory = CreateTabButton(new Point(27, 5));
            cmdFactory.Width = factoryWidth;
            // ButtonIndex 0 marks the Preset tab, as cmdTab_Action tests.
            cmdFactory.ButtonIndex = 0;
            cmdFactory.Text = "Preset";

            cmdUser = CreateTabButton(new Point(cmdFactory.Right, 5));
            cmdUser.ButtonIndex = 1;
            cmdUser.Text = "User";
		}

        

        private void CreateButtons()
        {
            Point p;

            // Create Rename button right of Delete button
            p = new Point(this.Width-70-1, 106);
            cmdRename = CreateButton("RenameBtnNormal.png", "RenameBtnDown.png", p,
                new EventHandler(cmdRename_Action));

            // Create Delete button above Rename button
            p = new Point(cmdRename.Left+4, cmdRename.Bottom + 1);
            cmdDelete = CreateButton("DeleteBtnNormal.png", "DeleteBtnDown.png", p,
                new EventHandler(cmdDelete_Action));

            // Create Multi-Select Mode toggle button above Delete button
            p = new Point(cmdDelete.Left, cmdDelete.Bottom + 2);
            cmdMultiMode = CreateButton("MultiFileNormal.png", "MultiFileDown.png", p,
                new EventHandler(cmdMultiMode_Action));
            // Non-momentary, so the button stays down and works as an on/off toggle read through
            // Pressed.
            cmdMultiMode.Momentary = false;
        }


        private PlainButton CreateButton(string normalArt, string downArt, Point location,
            EventHandler action)
        {
            PlainButton button = new PlainButton(location, normalArt, downArt, "", action);
            Controls.Add( button );
            button.BringToFront();
            return button;
        }

        
        const int factoryWidth = 96;
        const int userWidth = 112;
        const int tabHeight = 36;

        private TouchButton CreateTabButton( Point location)
        {
            TouchButton tbutton = new TouchButton();
            // Tabs act when pressed rather than on release and stay latched. They live on
            // SkinPanel and are drawn by its handler.
            tbutton.Activation = TouchButton.ActivationState.OnPress;
            tbutton.Momentary = false;
            tbutton.Size = new Size(userWidth, tabHeight);
            tbutton.Notify = false;
            tbutton.Draw += new EventHandler(SkinPanel.TouchButton_Draw);
            SkinPanel.Controls.Add( tbutton );
            tbutton.Location=location;
            tbutton.Action += new EventHandler(cmdTab_Action);
            
            return tbutton;
        }

        PlainButton cmdDelete;

        TouchButton cmdFactory;
        TouchButton cmdUser;

        /// <summary>
        /// Order matters here. The current selection is stored under the tab being left before
        /// Factory changes; then the new directory is set, the full unfiltered list (-1) is
        /// rebuilt, and the name remembered for the new tab is highlighted.
        /// </summary>
        private void cmdTab_Action(object sender, EventArgs e)
        {
            SaveName(SelectedProtocol);
            Factory = ((TouchButton)sender).ButtonIndex==0;
            SetDirectory();
            CreateFileList(-1);
            fileListBox.ShowCurrentItem(GetName());
        }
        
        PlainButton cmdMultiMode;

        /// <summary>
        /// Besides showing or hiding the edit buttons, every call also leaves multi-select mode,
        /// releases its button and re-enables OK, provided the multi-select button exists.
        /// </summary>
        private void ShowEditBtns(bool show)
        { 
            if (cmdDelete != null)
            {
                cmdDelete.Visible = show;
            }
            if (cmdRename != null)
            {
                cmdRename.Visible = show;
            }
            if (cmdMultiMode != null)
            {
                fileListBox.MultiSelectMode = false;
                CmdOK.InActive = false;
                cmdMultiMode.Pressed = false;
                cmdMultiMode.State = false;
                cmdMultiMode.Visible = show;
            }
        }

        private void SetTabs()
        {
            // The active tab is marked InActive so pressing it again does nothing, and is shown
            // latched through State.
            cmdFactory.InActive = Factory;
            cmdFactory.State = Factory;
            cmdUser.InActive = !Factory;
            cmdUser.State = !Factory;     
            
            // Display edit buttons unless Factory protocols tab is active.
            ShowEditBtns(!Factory);
        }

        /// <summary>
        /// Each show path calls this, so the tab art, the edit buttons and base.Directory are
        /// refreshed from Factory before the base pad lists files.
        /// </summary>
        private void SetDirectory()
        {
            SetTabs();
            if (Factory)
            {
                base.Directory = FactoryDirectory;
            }
            else
            {
                base.Directory = UserDirectory;
            }
        }

        private void SaveName(string name)
        {
            if (Factory)
            {
                curFactoryProtocolName = name;
            }
            else
            {
                curUserProtocolName = name;
            }
        }

        private string GetName()
        {
            if (Factory)
            {
                return curFactoryProtocolName;
            }
            else
            {
                return curUserProtocolName;
            }            
        }
        public override void ShowPad(SettingControl setting)
        {
            // The setting's name is remembered under the current tab before the directory is
            // refreshed.
            SaveName(setting.Name);
            SetDirectory();
            base.ShowPad(setting);
        }

        public override void ShowWithoutSetting(int operationType)
        {
            SetDirectory();
            base.ShowWithoutSetting(operationType);
        }

        public override void ShowPad()
        {
            SetDirectory();
            base.ShowPad();
        }
        public override void Close()
        {
            base.Close();
            // The rename dialog is parented to the pad's parent rather than to the pad, so it is
            // force-closed here along with the pad.
            renameDialog.ForceClose();
        }


        protected void cmdMultiMode_Action(object sender, EventArgs e)
        {
            // Pressing the toggle asks for confirmation first, and SelectMultiMode turns the mode
            // on only for OK.
            if (this.cmdMultiMode.Pressed)
            {
                this.multiModeDlg = new Dialog("DialogLarge.png");
                this.multiModeDlg.SetParent(this.Parent);
                this.multiModeDlg.Modal = true;
                this.multiModeDlg.MessageFont = new Font("Tahoma", 14, FontStyle.Regular);
                this.multiModeDlg.Show("Multi Select Mode", "Entering Multi Select mode. Highlight multiple files to save or delete.De-select the multi selection button to exit multi select mode", DialogButtons.OKCancel, new EventHandler(SelectMultiMode));
            }
            else
            {
                // Releasing the toggle leaves the mode, restores the default item colours, clears
                // every selection and moves the cursor to the first row.
                fileListBox.MultiSelectMode = false;
                CmdOK.InActive = false;

                foreach (ListViewItem item in fileListBox.Items)
                {
                    item.ForeColor = Color.Black;
                    item.BackColor = Color.White;
                    item.Selected = false;
                }
                fileListBox.MoveSelection(0);
            }
        }

        /// <summary>
        /// OK enables multi-select and disables the pad's OK button. Any other result releases the
        /// toggle again so its state matches the mode.
        /// </summary>
        private void SelectMultiMode(object sender, EventArgs e)
        {
            if (this.multiModeDlg.DialogResult == DialogResult.OK)
            {
                fileListBox.MultiSelectMode = true;
                CmdOK.InActive = true;
            }
            else
            {
                this.cmdMultiMode.Pressed = false;
                this.cmdMultiMode.State = false;
            }
        }


        // Click Rename button
        protected void cmdRename_Action(object sender, EventArgs e)
        {
            // Nothing happens while SelectedProtocol is empty.
            if(SelectedProtocol != "")
            {

                renameDialog.SetParent(this.Parent);
                renameDialog.EditText = SelectedProtocol;
                renameDialog.Show("Rename Protocol", "",
                    DialogButtons.OKCancel, new EventHandler(cmdRenameFile_Action));
                renameDialog.Editing = true;
                cmdRename.State = false;
                // The pad stays disabled until cmdRenameFile_Action runs.
                EnablePad(false);
            }
        }


        private void cmdRenameFile_Action(object sender, EventArgs e)
        {
            // Re-enabled first, so both OK and Cancel leave the pad usable.
            EnablePad( true );
            if( renameDialog.DialogResult == DialogResult.OK )
            {
                try
                {
                    if (string.IsNullOrEmpty(renameDialog.EditText))
                    {
                        Dialog dlg = new Dialog();
                        dlg.SetParent(this.Parent);
                        dlg.Show("Rename Protocol", 
                            "Please type a protocol name.", DialogButtons.OK, null);
                    }
                    else
                    {
                        RenameFile(renameDialog.EditText);
                    }
                }
                catch
                {
                    // Every exception thrown by RenameFile is reported with this same message.
                    Dialog dlg = new Dialog();
                    dlg.SetParent(this.Parent);
                    string message = "Name already in use.";
                    dlg.Show("Rename Protocol", message, DialogButtons.OK, null);
                }
            }
        }

        /// <summary>
        /// Renaming "Assay" to "Assay2" moves Assay.xml to Assay2.xml in the same folder, then
        /// rewrites the file so each ProtocolSerializable inside has Label "Assay2". The list is
        /// then rebuilt with the new name highlighted. When no file matches, nothing happens.
        /// </summary>
        private void RenameFile(string newName)
        {
            //Get the file list
            FileInfo[] dataFiles = directory.GetFiles(SelectedProtocol+fileExtension);

            if(dataFiles.GetLength(0) > 0)
            {
                string fileName = dataFiles[0].DirectoryName + "\\" + 
                    newName + fileExtension;
                // FileInfo.MoveTo throws when the target file already exists, and
                // cmdRenameFile_Action reports that throw.
                dataFiles[0].MoveTo(fileName);
                // The protocols inside carry the name too; opening the file shows their label.
                List<ProtocolSerializable> protocols = null;
                XMLUtility.DeserializeData(fileName, ref protocols);
                foreach (ProtocolSerializable protocol in protocols)
                    protocol.Label = newName;
                XMLUtility.SerializeData(fileName, protocols);
                CreateFileList(-1);
                ShowCurrentFile(newName);
            }
        }


        // Click Delete button

        Dialog confirmDlg;
		
        private void cmdDelete_Action(object sender, EventArgs e)
        {
            confirmDlg = new Dialog("DialogLarge.png");
            confirmDlg.SetParent(this.Parent);
            confirmDlg.Modal = true;

            // The confirmation appears only when at least one item is checked; otherwise the press
            // does nothing.
            if (fileListBox.GetCheckedItemsCount() > 0)
            {
                string message = "Permanently delete selected protocols?"
                        + "\nHint:To delete multiple protocols at one time, "
                        + "press the multi select button.";

                confirmDlg.Show("Confirm Delete", message,
                            DialogButtons.OKCancel,
                            new EventHandler(DeleteFile));
                // The pad stays disabled until DeleteFile runs.
                EnablePad(false);
            }
        }


        private void DeleteFile(object sender, EventArgs e)
        {
            EnablePad(true);
            if (confirmDlg.DialogResult == DialogResult.OK)
            {
                //Get the file list
                FileInfo[] dataFiles = GetFiles();
                // Sorting with the same NameComparer that CreateFileList uses puts the files in
                // list order, since row i is mapped to dataFiles[i] below.
                Array.Sort(dataFiles, new NameComparer( ));

                //Delete the checked files
                for (int i = 0; i < fileListBox.Items.Count; i++)
                {
                    if (fileListBox.Items[i].Checked)
                    {
                        dataFiles[i].Delete();
                    }
                }
                // The list is rebuilt unfiltered and the selection returns to the first row. In
                // multi-select mode the mode is also left and its toggle released.
                CreateFileList(-1);

                if (fileListBox.MultiSelectMode)
                {
                    fileListBox.MultiSelectMode = false;
                    CmdOK.InActive = false;
                    cmdMultiMode.Pressed = false;
                    cmdMultiMode.State = false;
                    fileListBox.ItemsListIndex = 0;
                    fileListBox.MoveSelection(0);
                }
                else
                {
                    fileListBox.MoveSelection(0);
                }
            }
        }


        /// <summary>
        /// Override the base CreateFileList to also filter out files designed for 
        /// a different operation type.
        /// </summary>
        /// <param name="operationType">Reader type of the protocols to list, or -1 for all protocols</param>
        public override void CreateFileList(int operationType) 
        {
            // Cleared first, so a null directory yields an empty list.
            fileListBox.ItemsList.Clear();

            //Get the file list
            string searchPattern;
            if (CSVformat)
            {
                searchPattern = "*.csv";
            }
            else
            {
                searchPattern = "*" + fileExtension;
            }
            if (directory != null)
            {
                FileInfo[] dataFiles = directory.GetFiles(searchPattern);

                dataFiles = GetProtocolFiles(dataFiles, operationType);
                Array.Sort(dataFiles, new NameComparer());

                for (int i = 0; i < dataFiles.Length; i++)
                {
                    // "Assay.xml" is shown as "Assay".
                    fileListBox.ItemsList.Add(
                        dataFiles[i].Name.Substring(0, dataFiles[i].Name.Length - 4));
                }
            }
        }


        // Find protocol files whose ReaderType matches the specified operation type;
        // -1 returns all files.
        private FileInfo[] GetProtocolFiles(FileInfo[] dataFiles, int operationType)
        {
            // -1 means no filtering, so the input is returned as is.
            if (operationType == -1)
            {
                return dataFiles;
            }

            ArrayList pFiles = new ArrayList();
            
            for (int i = 0; i < dataFiles.Length; i++)
            {
				using (XmlTextReader reader = new XmlTextReader(dataFiles[i].FullName))
				{
                    // With no resolver, the reader fetches no external DTDs or entities.
                    reader.XmlResolver = null;

                    bool foundOperationType = false;

                    while(reader.Read())
                    {
                        XmlNodeType nType = reader.NodeType;
                        if(nType == XmlNodeType.Whitespace)
                        {
                            continue;
                        }
                        else if( (nType == XmlNodeType.Element)
                            && (reader.Name.ToString().Equals("ReaderType")) )
                        {
                            // Marks that the next non-whitespace node is the ReaderType content.
                            foundOperationType = true;
                        }
                        else if(foundOperationType)
                        {
                            // Only the first node after the ReaderType start tag is tested, and
                            // reading stops there, so only the first ReaderType counts. An empty
                            // element or a non-text node leaves the file out, as does a missing
                            // ReaderType. With operationType 2, <ReaderType>2</ReaderType> keeps
                            // the file.
                            if ((nType == XmlNodeType.Text) && (reader.HasValue))
                            {
                                if (Convert.ToInt16(reader.Value.ToString()) == (int)operationType)
                                {
                                    FileInfo file = new FileInfo(dataFiles[i].Name);
                                    pFiles.Add(file);
                                }
                            }
                            foundOperationType = false;
                            break;
                        }
                    }
                }
            }
            //Shrink the array//
            dataFiles = new FileInfo[pFiles.Count];
            // The matches are copied into an array sized exactly to their count.
            for (int i = 0; i < pFiles.Count; i++)
            {
                dataFiles[i] = (FileInfo)pFiles[i];
            }

            return dataFiles;
        }
	}
}

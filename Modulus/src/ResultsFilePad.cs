using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using UIControls;
using Beltetro.Instrument;

namespace Modulus
{
	/// <summary>
	/// This class creates a file list to display existing result files.
    /// It also gives control of the delete file, and flash copy buttons
    /// that are part of the pad.
    /// </summary>
    public class ResultsFilePad : FilePad
	{
		PlainButton cmdDelete;
        PlainButton cmdFlashCopy;
        PlainButton cmdMultiMode;        
        
        Dialog multiModeDlg;
        Dialog confirmDlg;
        public bool copySelected = false;

        public PlainButton CmdMultiMode
        {
            get { return cmdMultiMode; }
        }

        /// <summary>
        /// All flash paths are built by prefixing this drive root. The root directory existing is
        /// taken as proof that a USB drive is present.
        /// </summary>
        static string root = @"\Thumb Drive";
        private string fileExtension = ".xml";

        /// <summary>
		/// Constructor creates pad and buttons.
		/// </summary>
		public ResultsFilePad()
		{
			Initialize(
				"ResultsPadNormal.png", 
				"ResultsPadDown.png",
                true);

            // The list is narrowed so the column of delete, flash and multi-select buttons at
            // Width - 61 does not overlap it.
            fileListBox.Size = new Size(420, 271);
			CreateButtons();
        }
        private void CreateButtons()
        {
            Point location = new Point(Width - 61, 112);

            cmdDelete = CreateButton(
                @"DeleteBtnNormal.png",
                @"DeleteBtnDown.png",
                location,
                new EventHandler(cmdDelete_Action));

            location = new Point(cmdDelete.Left, 157);
            cmdFlashCopy = CreateButton(
                @"FlashBtnNormal.png",
                @"FlashBtnDown.png",
                location,
                new EventHandler(cmdFlashCopy_Action));

            location = new Point(cmdDelete.Left, 205);
            cmdMultiMode = CreateButton(
                @"MultiFileNormal.png",
                @"MultiFileDown.png",
                location,
                new EventHandler(cmdMultiMode_Action));
            // Non-momentary means the button stays pressed, so its Pressed state acts as the
            // on/off flag for multi-select mode.
            cmdMultiMode.Momentary = false;            
        }

        private void cmdFlashCopy_Action(object sender, EventArgs e)
        {
            // The flag tells the main form the copy was started from this pad's selection.
            copySelected = true;
            // Let main form handle copy and dialogs.
            UIManager.Instance().mainForm.CopySelectedFiles();
        }

        /// <summary>
        /// Common button create method.
        /// </summary>
        private PlainButton CreateButton(string normalArt, string downArt,
            Point location, EventHandler action)
        {
            PlainButton button = new PlainButton(location,
                normalArt, downArt, "", action);
            this.Controls.Add(button);
            button.BringToFront();
            return button;
        }

        private void cmdDelete_Action(object sender, EventArgs e)
        {
            confirmDlg = new Dialog("DialogLarge.png");
            confirmDlg.SetParent(this.Parent);
            confirmDlg.Modal = true;
            // When nothing is checked, no dialog is shown and the pad stays enabled. This also
            // avoids the pad being disabled with no callback to re-enable it.
            if (fileListBox.GetCheckedItemsCount() > 0)
            {
                string message = String.Format("Permanently delete selected results?\n" +
                                               "Hint: To delete multiple files at one time, press the multi select button.");
                confirmDlg.Show("Confirm Delete", message, DialogButtons.OKCancel,
                                new EventHandler(DeleteFile));
                // The pad stays disabled until DeleteFile runs from the dialog callback, which
                // turns it back on.
                this.EnablePad(false);
            }

        }

        private void cmdMultiMode_Action(object sender, EventArgs e)
        {
            // Pressing the button asks for confirmation first. SelectMultiMode either turns the
            // mode on or releases the button again.
            if (cmdMultiMode.Pressed)
            {
                multiModeDlg = new Dialog("DialogLarge.png");
                multiModeDlg.SetParent(this.Parent);
                multiModeDlg.Modal = true;
                multiModeDlg.MessageFont = new Font("Tahoma", 14, FontStyle.Regular);
                multiModeDlg.Show("Multi Select Mode", "Entering Multi Select mode. "
                    + "Highlight multiple files to save or delete."
                    + "De-select the multi selection button to exit multi select mode", DialogButtons.OKCancel,
                 new EventHandler(SelectMultiMode));

                return;
                
            }           

            // Releasing the button leaves multi-select: OK is re-enabled, highlight colours are
            // reset and the selection returns to the first item.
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

        private void SelectMultiMode(object sender, EventArgs e)
        {
            if (multiModeDlg.DialogResult == DialogResult.OK)
            {
                fileListBox.MultiSelectMode = true;
                // OK is disabled in multi-select mode because it acts on a single selection.
                CmdOK.InActive = true;
            }
            else
            {
                cmdMultiMode.Pressed = false;
                cmdMultiMode.State = false;
            }
    
        }

        public string SelectedResult
        {
            get { return this.fileListBox.SelectedItemName; }
        }
        /// <summary>
        /// See if directory exists.  If so, return it.
        /// Otherwise, determine if USB flash drive exists and
        /// create directory if it does.  Throw appropriate exception
        /// if drive doesn't exist or directory creation fails.
        /// </summary>
        /// <param name="USBpath">Directory path relative to drive root.</param>
        /// <returns>Directory.</returns>
        private DirectoryInfo CheckUSBPath(string USBpath)
        {
            // USBpath must start with a backslash, because it is joined to root by plain
            // concatenation.
            string fullPath = root + USBpath;

            DirectoryInfo directory = new DirectoryInfo(fullPath);
            if (!directory.Exists)
            {
                DirectoryInfo rootDir = new DirectoryInfo(root);
                if (rootDir.Exists)
                {
                    // Only the final directory is created. If creation fails, the IO exception
                    // goes to the caller.
                    directory.Create();
                }
                else
                {
                    throw new DirectoryNotFoundException("USB flash drive not found");
                }
            }
            return directory;
        }

        /// <summary>
        /// See if protocol directory exists.  If so, return it.
        /// Otherwise, determine if USB flash drive exists and
        /// create directory if it does.  Throw appropriate exception
        /// if drive doesn't exist or directory creation fails.
        /// </summary>
        /// <returns>Directory.</returns>
        public DirectoryInfo GetFlashDataDirectory()
        {
            // Path.Combine returns the second argument unchanged when it is rooted, so this passes
            // only the relative part and CheckUSBPath adds root once.
            return CheckUSBPath(Path.Combine(root, @"\Modulus Microplate\Data"));
        }
		
		/// <summary>
        /// File delete event routine.
        /// </summary>
		private void DeleteFile(object sender, EventArgs e)
		{
            try
            {
                // The pad is re-enabled before the result is checked, so a Cancel answer or a failed
                // delete also restores it.
                this.EnablePad(true);
                if (this.confirmDlg.DialogResult == DialogResult.OK)
                {
                    // The list index is used directly as the file index. This relies on
                    // GetDateSortedFiles returning files in the same order and filter that
                    // CreateFileList used to build the list.
                    FileInfo[] fileInfo = GetDateSortedFiles();
                    for (int i = 0; i < fileListBox.Items.Count; i++)
                    {
                        if (fileListBox.Items[i].Checked)
                        {
                            fileInfo[i].Delete();
                        }
                    }
                    // The list is rebuilt after deleting, so the now-missing files disappear
                    // before the selection is moved.
                    CreateFileList(-1);
                    if (fileListBox.MultiSelectMode == true)
                    {
                        fileListBox.MultiSelectMode = false;
                        CmdOK.InActive = false;
                        cmdMultiMode.Pressed = false;
                        cmdMultiMode.State = false;
                        // Leaving multi-select after a delete resets the button and scroll
                        // position, matching the manual exit path.
                        fileListBox.ItemsListIndex = 0;
                        fileListBox.MoveSelection(0);

                    }
                    else
                    {                        
                        fileListBox.MoveSelection(0);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "delete file error");
            }
		}
        /// <summary>
        /// Overridden to show file extension.
        /// </summary>
        public override void CreateFileList(int operationType)
        {
            string searchPattern;
            if (CSVformat)
                searchPattern = "*.csv";
            else
                searchPattern = string.Concat("*", fileExtension);

            // The shared ItemsList is filled in place. If no directory is set, the list is left
            // empty.
            ArrayList itemsList = fileListBox.ItemsList;

            itemsList.Clear();
            if (directory != null)
            {
                FileInfo[] fileInfo = directory.GetFiles(searchPattern);
                fileInfo = GetDateSortedFiles(fileInfo);
                for (int i = 0; i < fileInfo.Length; i++)
                {
                    // The last four characters are cut off the name. This assumes a four-character
                    // extension, which both ".xml" and ".csv" have, so "run1.xml" is shown as
                    // "run1".
                    itemsList.Add(fileInfo[i].Name.Substring(0, fileInfo[i].Name.Length - 4));
                }
            }
        }
	}
}

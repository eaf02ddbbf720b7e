/*
 * Edit pad that lists the files in a directory, newest first by creation time, with each name
 * shown minus its four-character extension. Up and Down buttons and the arrow keys move the
 * selection in the ScrollListBox. Initialize creates the buttons and adds the list, so it must run
 * before the pad is shown, and Directory must be set before CreateFileList runs. CSVformat chooses
 * between the *.csv pattern and the .xml pattern.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

namespace UIControls
{

    /// <summary>
    /// Compares boxed DateTime values with the arguments swapped, so Array.Sort orders them newest
    /// first. For times t1 earlier than t2, Compare(t1, t2) returns a positive value, which puts t2
    /// first.
    /// </summary>
    public class DateComparer : IComparer
    {
        public int Compare(Object info1, Object info2)
        {
            return DateTime.Compare(((DateTime)info2), (DateTime)(info1));  // reverse the order of the comparison
        }
    }

    /// <summary>
    /// Orders FileInfo objects by Name with String.Compare; any argument that is not a FileInfo
    /// throws InvalidCastException.
    /// </summary>
    public class NameComparer : IComparer
    {
        public int Compare(Object info1, Object info2)
        {
            return String.Compare(((FileInfo)info1).Name, ((FileInfo)info2).Name); 
        }
    }

    /// <summary>
    /// Summary description for FilePad.
    /// </summary>
    public class FilePad : EditPad
    {
        /// <summary>
        /// The arrow buttons are 70 by 53 pixels and are stacked against the pad's right edge,
        /// starting btnsTop pixels from the top.
        /// </summary>
        protected const int buttonWidth = 70;
        protected const int buttonHeight = 53;
        protected const int buttonGap = 12;
        protected const int btnsTop = 9;


        private TouchButton cmdUp;
        private TouchButton cmdDown;

        private Font listFont;

        protected DirectoryInfo directory;
        public bool CSVformat = false;

        /// <summary>
        /// Sets Enabled on each control held directly in this pad's Controls collection, including
        /// the file list.
        /// </summary>
        protected void EnablePad(bool state)
        {
            foreach (Control ctrl in Controls)
            {
                ctrl.Enabled = state;
            }
        }
 
        public DirectoryInfo Directory
        {
            get
            {
                return directory;
            }
            set
            {
                directory = value;
            }
        }

        /// <summary>
        /// Returns the name of the list's selected item, which is the file name without its
        /// extension as added by CreateFileList.
        /// </summary>
        public string SelectedProtocol
        {
            get 
            {
                return fileListBox.SelectedItemName;
            }
        }
		
		public ScrollListBox fileListBox = new ScrollListBox();

        private Dialog deleteDialog = new Dialog();

        string fileExtension = ".xml";

        public FilePad() : base()
		{
            // Wired in the constructor, so the selection handler is already attached when
            // Initialize adds the list.
            fileListBox.SelectedIndexChanged += new EventHandler(fileListBox_SelectedIndexChanged);
        }

        public override void Initialize(string normalArt, string downArt, bool OKButton)
        {
            base.Initialize(normalArt, downArt, OKButton);
            CreateButtons();
            fileListBox.Location = new Point(31, 15);
            listFont = new Font("Tahoma", 14, System.Drawing.FontStyle.Regular);
            fileListBox.Font = listFont;
            fileListBox.View = View.List;
            fileListBox.Activation = ItemActivation.Standard;
            Controls.Add(fileListBox);
            fileListBox.BringToFront();
            fileListBox.TabStop = false;
            // We aren't picking up key events since the focus is on a child of the
            // FilePad. Let the child pass the event up to the parent and we can handle
            // the up and down arrow.
            fileListBox.KeyDown += new KeyEventHandler(fileListBox_KeyDown);
            KeyDown +=new KeyEventHandler(FilePad_KeyDown);
        }

        private void fileListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            fileListBox.UpdateItemsListIndex();
        }

        private void FilePad_KeyDown(object sender, KeyEventArgs e)
        {
            // The base pad's key handling runs first; then Up and Down each move the selection by
            // one item, the same as the on-screen buttons.
            EditPad_KeyDown(sender, e);
            if (e.KeyCode == Keys.Up)
            {
                cmdUp_Action(null, null);
            }
            else if (e.KeyCode == Keys.Down)
            {
                cmdDown_Action(null, null);
            }
        }
        
        private void fileListBox_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            FilePad_KeyDown(sender, e);
        }

       private void CreateButtons()
        {
            // Up 
            cmdUp = CreateButton();   
            // Uses the pad's Width as it stands after base.Initialize. The Down button sits
            // directly under Up, at cmdUp.Bottom, with no gap.
            cmdUp.Location = new Point(Width - buttonWidth, btnsTop);
            cmdUp.Action += new EventHandler(cmdUp_Action);
            // Down
            cmdDown = CreateButton();
            cmdDown.Location = new Point(Width - buttonWidth, cmdUp.Bottom);
            cmdDown.Action += new EventHandler(cmdDown_Action);
        }

        /// <summary>
        /// Create a regular touch button with the size and art from this pad.
        /// </summary>
        /// <returns>The regular touch button created.</returns>
        protected TouchButton CreateButton()
        {
            TouchButton skinButton = new TouchButton();
            skinButton.Activation = TouchButton.ActivationState.OnPress;
            skinButton.Repeat = true;
            skinButton.Momentary = true;
            skinButton.Size = new Size(buttonWidth, buttonHeight);
            skinButton.Notify = false;
            // TouchButton_Draw copies the region of the SkinPanel art that lies under the button,
            // so each button shows its own part of the pad's normal or down art.
            skinButton.Draw += new EventHandler(this.SkinPanel.TouchButton_Draw);
            this.SkinPanel.Controls.Add(skinButton);
            return skinButton;
        }

        public override void ShowPad(SettingControl setting)
        {
            // -1 is passed as the operation type; the CreateFileList shown here does not use it.
            CreateFileList(-1);
            // Highlights the entry that matches the setting's current text.
            fileListBox.ShowCurrentItem(setting.Text);
            base.ShowPad(setting);
            fileListBox.Focus();
        }

        public virtual void ShowWithoutSetting(int operationType)
        {
            CreateFileList(operationType);
            fileListBox.ShowCurrentItem("");
            base.ShowPad();
            fileListBox.Focus();
        }

        /// <summary>
        /// Close the pad.
        /// </summary>
        public override void Close()
        {
            // Closes the supporting delete dialog before the pad itself closes.
            CloseDialogs();
            base.Close();
        }

        /// <summary>
        /// Close any dialogs that are supporting this pad.
        /// </summary>
        private void CloseDialogs()
        {
            deleteDialog.ForceClose();
        }

        public void ShowCurrentFile(string filename)
        {
            fileListBox.ShowCurrentItem(filename);
        }

        public virtual void CreateFileList(int operationType)
        {
            ArrayList itemsList = fileListBox.ItemsList;
            itemsList.Clear();
            FileInfo[] files = GetDateSortedFiles();
            for (int i=0; i < files.Length; i++)
            {
                // Drops the last four characters, so "run1.xml" becomes "run1". This fits ".xml"
                // and ".csv" alike; a name shorter than four characters would throw.
                itemsList.Add(files[i].Name.Substring(0, files[i].Name.Length-4));
            }
        }

        /// <summary>
        /// Matches the same pattern as GetDateSortedFiles but returns the files in the order the
        /// directory gives them.
        /// </summary>
        public FileInfo[] GetFiles()
        {
            string patternSearch = "";
            if (CSVformat)
            {
                patternSearch = "*.csv";
            }
            else
            {
                patternSearch = "*" + fileExtension;
            }
            return directory.GetFiles(patternSearch);
        }

        public FileInfo[] GetDateSortedFiles()
        {
            string  patternSearch;
            if (CSVformat)
            {
                patternSearch = "*.csv";
            }
            else
            {
                patternSearch = "*" + fileExtension;
            }
            FileInfo[] files = directory.GetFiles(patternSearch);
            DateTime[] saveTimes = new DateTime[files.Length];
            for (int i=0; i < files.Length; i++)
            {
                saveTimes[i] = files[i].CreationTime;
            }
            IComparer myDateComparer = new DateComparer();
            // Sorts the times as keys and reorders files in step with them, so files ends up
            // newest first.
            Array.Sort(saveTimes, files, myDateComparer);
            return files;
       }

        /// <summary>
        /// Sorts the array the caller passes in, in place by creation time, newest first, and
        /// returns that same array.
        /// </summary>
        public FileInfo[] GetDateSortedFiles(FileInfo[] dataFiles)
        {
            DateTime[] saveTimes = new DateTime[dataFiles.Length];
            for (int i = dataFiles.Length - 1; i >= 0; i--)
            {
                saveTimes[i] = dataFiles[i].CreationTime;
            }
            IComparer myDateComparer = new DateComparer();
            Array.Sort(saveTimes, dataFiles, myDateComparer);
            return dataFiles;
       }

        protected void cmdUp_Action(object sender, EventArgs e)
        {
            fileListBox.MoveSelection(-1);
        }

        protected void cmdDown_Action(object sender, EventArgs e)
        {
            fileListBox.MoveSelection(1);
        }
    }
}

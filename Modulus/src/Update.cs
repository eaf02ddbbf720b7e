/*
 * Handles updates from a USB flash drive: firmware LDF files, an application installer, and
 * protocol files. ConfirmUpdate is the entry point; it runs TestUpdates right away when a drive is
 * present, and otherwise, only when the user asked, through a wait dialog. TestUpdates offers a
 * firmware update first; if none applies, it looks for an installer, and it then offers to copy
 * protocols. The OK/Cancel handlers carry that chain onward. The prompts share the updateDialog
 * field, whose DialogResult each handler reads. userUpdate and installerName carry state between
 * the checks and their handlers.
 */
using System;
using System.Windows.Forms;
using UIControls;
using System.IO;
using System.Collections;
using Beltetro.Instrument;
using Beltetro.LLC.Client;

namespace Modulus
{
    /// <summary>
    /// Summary description for Update.
    /// </summary>
    class Update
    {
        const string installerPrefix1 = "Modulus";
        const string installerPrefix2 = "Instinct";
        /// <summary>
        /// TestInstaller accepts an executable only when this text appears after the first
        /// character of its name.
        /// </summary>
        const string installerID = "SetupCE";
        const string dialogTitle = "Update";

        /// <summary>
        /// Reassigned by every prompt; each handler reads DialogResult from whichever dialog was
        /// assigned last.
        /// </summary>
        DialogFrm updateDialog;
        string installerName = string.Empty;
        /// <summary>
        /// True for a user-requested update. It forces the firmware and installer prompts even when
        /// nothing differs or is newer, and it enables the "Installer file not found" warning.
        /// </summary>
        bool userUpdate;

        /// <summary>
        /// if flash drive detected, launch the install options window
        /// </summary>
        public void ConfirmUpdate(bool user)
        {
            // Stored first, because TestUpdates and its handlers read it later.
            userUpdate = user;
            if (FlashDrive.Detected)
            {
                TestUpdates();
            }
            else if (user)
            {
                // display wait message until flash is detected or timeout
                WaitForFlash wait = new WaitForFlash(dialogTitle, "");
                // Hands TestUpdates to the wait dialog as its operation; an automatic check with
                // no drive does nothing.
                wait.ShowDialog(new WaitForFlash.Operation(TestUpdates));
            }
        }
        
        /// <summary>
        /// Checks for the presence of update files on the flash drive
        /// </summary>
        private void TestUpdates()
        {
            FileInfo[] ldfList = GetUSBLDFFiles();
            // Firmware is offered when the drive has LDF files and either the user asked or the
            // first LDF differs from the local copy. The early return leaves the protocol check to
            // cmdUpdate_Action, which runs it after the answer.
            if(ldfList != null && (userUpdate || !LDFCopied()))
            {
                ldfUpdateOptions();
                return;
            }
            else 
            {
                // check global settings to see if LDF update has already run
                ConfigSettings.Application.Load();
                // Defaults to false when the setting is missing. Once cmdUpdate_Action has set it,
                // this path no longer looks for an installer.
                bool ldfUpdated = (bool)ConfigSettings.Application.GetValue("UserInterface", "LDFUpdate", false);
                if (!ldfUpdated)
                {
                    TestInstaller();
                }
            }
            // Reached in both outcomes of the else branch, whether or not an installer prompt was
            // shown.
            CheckAvailableProtFiles();
        }

        /// <summary>
        /// Returns null rather than an empty array, so callers test for null.
        /// </summary>
        private FileInfo[] GetUSBLDFFiles()
        {
            DirectoryInfo dir = new DirectoryInfo(FlashDrive.Root);
            FileInfo[] ldfList = dir.GetFiles("*.ldf");
            if (ldfList.Length > 0)
            {
                return ldfList;
            }
            else
            {
                return null;
            }
        }

        public FileInfo[] GetLDFFiles()
        {
            // an empty ConfigPath is the current directory
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(ConfigSettings.ConfigPath, "."));
            FileInfo[] ldfList = dir.GetFiles("*.ldf");
            if (ldfList.Length > 0)
            {
                return ldfList;
            }
            else
            {
                return null;
            }
        }

        private void ldfUpdateOptions()
        {
            updateDialog = new DialogFrm();
            updateDialog.Show(dialogTitle, "Update the firmware?", -1, DialogButtons.OKCancel,
                new EventHandler(cmdUpdate_Action));
        }

        /// <summary>
        /// Compares only the first 10 lines of the first LDF on the drive with the first local LDF.
        /// Past the end of a file ReadLine returns null, so files shorter than 10 lines with equal
        /// content still match. A missing file list causes an exception, and any exception returns
        /// false, which counts as "not copied".
        /// </summary>
        private bool LDFCopied()
        {
            try
            {
                string configPath = ConfigSettings.ConfigPath;
                FileInfo[] usbLdfList = GetUSBLDFFiles();
                FileInfo[] ldfList = GetLDFFiles();
                // check for differences in the two ldfs
                FileStream usbLdfStream = usbLdfList[0].OpenRead();
                using (StreamReader usbLdfReader = new StreamReader(usbLdfStream))
                {
                    FileStream ldfStream = ldfList[0].OpenRead();
                    using (StreamReader ldfReader = new StreamReader(ldfStream))
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            if (usbLdfReader.ReadLine() != ldfReader.ReadLine())
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// OK copies the LDFs, sets the LDFUpdate flag and tells the user to power-cycle. Cancel
        /// moves on to the installer check. Both paths then offer protocol copies.
        /// </summary>
        private void cmdUpdate_Action(object sender, EventArgs e)
        {
            UIManager.Instance();
            if (updateDialog.DialogResult == DialogResult.OK)
            {
                CopyLDFFiles();
                // modify global setting to record LDF update
                // requd because ldf does not immediately replace new ldf
                ConfigSettings.Application.Load();
                ConfigSettings.Application.SetValue("UserInterface", "LDFUpdate", true);
                ConfigSettings.Application.Save();
                DialogFrm donotifyDialog = new DialogFrm();
                donotifyDialog.Show(dialogTitle, "To start the firmware update, turn the instrument off, " +
                    "remove USB memory stick, then turn the instrument on.", -1, DialogButtons.OK,
                    null);
            }
            else
            {
                TestInstaller();
            }
            CheckAvailableProtFiles();
        }

        /// <summary>
        /// Copies every LDF from the drive root into the config directory, overwriting files of the
        /// same name.
        /// </summary>
        private void CopyLDFFiles()
        {
            String configPath = ConfigSettings.ConfigPath;
            FileInfo[] ldfList = GetUSBLDFFiles();
            for (int i = 0; i < ldfList.Length; i++)
            {
                string newLocation = Path.Combine(configPath, ldfList[i].Name);
                ldfList[i].CopyTo(newLocation, true);
            }
        }
        /// <summary>
        /// An automatic check (user=false) runs only while the instrument is neither running nor
        /// updating.
        /// </summary>
        public void FlashStatusHandler(object sender, EventArgs e)
        {
            if (Beltetro.Instrument.Instrument.Status.RunState != RunState.Running &&
                Beltetro.Instrument.Instrument.Status.RunState != RunState.Updating)
            {
                ConfirmUpdate(false);
            }
        }

        /// <summary>
        /// Searches "Instinct*.exe" before "Modulus*.exe", and the first file whose name contains
        /// the ID wins. For example, "InstinctSetupCE.exe" has the ID at index 8. The inner break
        /// only leaves the file loop, so the outer check stops the search. The name is kept for
        /// cmdInstall_Action.
        /// </summary>
        private void TestInstaller()
        {
            FileInfo setupFile = null;
            DirectoryInfo dir = new DirectoryInfo(FlashDrive.Root);

            ArrayList fileLists = new ArrayList();
            fileLists.Add(dir.GetFiles("Instinct*.exe"));
            fileLists.Add(dir.GetFiles("Modulus*.exe"));

            foreach (FileInfo[] fileList in fileLists)
            {
                foreach (FileInfo fileInfo in fileList)
                {
                    // Allow for installer renaming
                    // Must contain the signature "SetupCE"
                    if (fileInfo.Name.IndexOf(installerID) > 0)
                    {
                        installerName = fileInfo.Name;
                        setupFile = fileInfo;
                        break;
                    }
                }
                if (setupFile != null)
                {
                    break;
                }
            }
            // With no installer found, only a user-requested update shows a warning.
            if (setupFile != null)
            {
                InstallerOptions(setupFile);
            }
            else if(userUpdate)
            {
                NoInstaller();
            }
        }

        /// <summary>
        /// Any file at all in the drive's Promega\Protocol folder triggers the copy prompt; a
        /// missing folder or an empty one shows nothing.
        /// </summary>
        private void CheckAvailableProtFiles()
        {
            DirectoryInfo dir = new DirectoryInfo(FlashDrive.Root + @"\Promega\Protocol");
            if (dir.Exists)
            {
                FileInfo[] files = dir.GetFiles();

                if (files.Length > 0)
                {
                    updateDialog = new DialogFrm();
                    updateDialog.Show(dialogTitle, "Copy protocol files?", -1, DialogButtons.OKCancel,
                        new EventHandler(cmdCopyProtocol_Action));
                }
            }
        }

        private void NoInstaller()
        {
            UIManager uiManager = UIManager.Instance();
            Beltetro.Instrument.Instrument.MsgBox.MessageDialog(dialogTitle, "Installer file not found", MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Prompts when the installer is newer than the built-in version or when the user asked,
        /// showing the installer's version in the message.
        /// </summary>
        private void InstallerOptions(FileInfo installer)
        {
            Version newVersion = GetInstallerVersion(installer);
            if (NewerVersion(newVersion) || userUpdate)
            {
                string message = string.Format("Install software version {0}?", newVersion);
                UIManager uiManager = UIManager.Instance();
                updateDialog = new DialogFrm();
                updateDialog.Show(dialogTitle, message, -1, DialogButtons.OKCancel,
                    new EventHandler(cmdInstall_Action));
            }
        }

        private bool NewerVersion(Version newVersion)
        {
            Version current = new Version("3.1.3.11073");
            return newVersion > current;
        }

        /// <summary>
        /// Reads the installer's file version. The Version constructor throws when that string is
        /// not a dotted version number.
        /// </summary>
        private Version GetInstallerVersion(FileInfo installer)
        {
            ModulusIISetupCE.FileVersionInfo sFile = 
                ModulusIISetupCE.FileVersionInfo.GetVersionInfo(installer.FullName);

            return new Version(sFile.FileVersion);
        }

        /// <summary>
        /// OK starts the installer from the drive root with the "/auto" argument, then disposes the
        /// instrument and exits the application. Cancel and any other result leave everything as it
        /// was.
        /// </summary>
        private void cmdInstall_Action(object sender, EventArgs e)
        {
            UIManager uiManager = UIManager.Instance();
            switch (updateDialog.DialogResult)
            {
                case DialogResult.OK:
                    System.Diagnostics.Process.Start(Path.Combine(FlashDrive.Root, installerName), "/auto");
                    Beltetro.Instrument.Instrument.Dispose();
                    Application.Exit();
                    break;
                case DialogResult.Cancel:
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Copies every file from the drive's protocol folder into the factory protocol directory.
        /// A name that already exists is asked about with Yes/No, and only Yes overwrites it. The
        /// closing message is shown even if some files were skipped.
        /// </summary>
        private void cmdCopyProtocol_Action(object sender, EventArgs e)
        {
            if (updateDialog.DialogResult == DialogResult.OK)
            {
                DirectoryInfo dir = new DirectoryInfo(FlashDrive.Root + @"\Promega\Protocol");
                FileInfo[] files = dir.GetFiles("*");
                // This ProtocolInfo serves only to look up the factory-category directory.
                ProtocolInfo protocolInfo = new ProtocolInfo();
                protocolInfo.Category = ProtocolCat.Factory;
                DirectoryInfo newDir = Beltetro.Instrument.Instrument.ProtocolFiles.GetProtocolDirectory(protocolInfo);
                for (int i = 0; i < files.Length; ++i )
                {
                    string newLocation = newDir.FullName + @"\" + files[i].Name;
                    if (File.Exists(newLocation))
                    {
                        DialogFrm confirm = new DialogFrm();
                        confirm.Show("Confirm File Replace", "Protocol named " + files[i].Name +
                        " already exists. Overwrite?", -1, DialogButtons.YesNo, null);
                        DialogResult result = confirm.DialogResult;
                        if (result == DialogResult.Yes)
                        {
                            files[i].CopyTo(newLocation, true);
                        }
                    }
                    else
                    {
                        files[i].CopyTo(newLocation);
                    }
                }
                UIManager uiManager = UIManager.Instance();
                uiManager.Dialog.Show("Copy Protocol", "Protocols copied to instrument", DialogButtons.OK, null);
            }
        }
    }
}

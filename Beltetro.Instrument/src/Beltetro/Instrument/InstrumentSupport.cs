/*
 * Manages the instrument's protocol and result files, and holds several shared types for runs and
 * reads. ProtocolFileManager keeps an ordered script of Protocol objects. It fills the script from
 * XML protocol files through Protocol.ReadProtocolFile and writes it back through
 * XMLUtility.SerializeData. It also derives the protocol, result, archive and flash-drive
 * directories, creating any that are missing. InstrumentStatus is a mutable snapshot of instrument
 * state with a field-by-field copy constructor. Results takes a copy of a finished protocol and
 * saves it, retrying after deleting archive files when the disk is nearly full. HelpReader parses
 * tagged help text files into HelpTopic entries, and MessageDialogDisplay shows and logs dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using UIControls;


namespace Beltetro.Instrument
{
    /// <summary>
    /// Manages data collection protocols and results files.
    /// </summary>
    [XmlInclude(typeof(Protocol))]
    public class ProtocolFileManager
    {
        /// <summary>
        /// Default entry that the constructor places in the script. GetProtocol returns it when the
        /// script is empty, and OpenProtocol uses it only to call ReadProtocolFile. SetDefault's
        /// parameter of the same name shadows it.
        /// </summary>
        private Protocol protocol = new Protocol();
        /// <summary>
        /// Ordered list of Protocol objects, addressed by ProtocolInfo.ProtocolIndex. The indexer
        /// casts each item to Protocol, so an item of any other type makes reads throw
        /// InvalidCastException.
        /// </summary>
        private ArrayList script = new ArrayList();
        /// <summary>
        /// An empty value means "not chosen yet". The DataPath getter replaces it with
        /// GetDataPath's default the first time it is read.
        /// </summary>
        private string dataPath = ""; 
        private string fileExtension = ".xml";
        /// <summary>
        /// Threshold used by TestResultFileLimit; a directory holding 50 or more files counts as
        /// over the limit.
        /// </summary>
        private const int maxDataFiles = 50;
        /// <summary>
        /// When true, GetFiles searches for "*.csv" instead of "*" plus fileExtension, which gives
        /// "*.xml". This affects every directory listing made through this manager.
        /// </summary>
        public bool CSVformat = false;

        public ProtocolFileManager()
        {
           // The new manager starts with exactly one entry, the default protocol, so index 0 is
           // valid before any file is opened.
           lock(script.SyncRoot)
           {
              script.Add(protocol);
           }
        }

        /// <summary>
        /// Lazily resolved root for user protocols, results and archive. Assigning null or an empty
        /// string does not stick: the next read restores the default path.
        /// </summary>
        public string DataPath
        {
            get
            {
                if (dataPath == null || dataPath == String.Empty)
                {
                    dataPath = GetDataPath();
                }
                return dataPath;
            }

            set 
            { 
                dataPath = value; 
            }
        }

        /// <summary>
        /// Direct access to a script entry. An index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException from ArrayList, and the setter accepts any Protocol without
        /// further checks.
        /// </summary>
        public Protocol this[int index]
        {
           get{ return (Protocol)script[index];}
           set{ script[index] = value; }
        }

        /// <summary>
        /// The setter replaces the whole list, and the default protocol is not added to the new
        /// list. An empty list makes GetProtocol fall back to the default field.
        /// </summary>
        public ArrayList Script
        {
           get{ return script; }
           set{ script = value; }
        }

        /// <summary>
        /// Returns the script entry at ProtocolIndex, or the default protocol when the script is
        /// empty, in which case the index is ignored. For example, with 3 entries, index 2 returns
        /// the third entry, while index 3 or -1 throws.
        /// </summary>
        public Protocol GetProtocol(ProtocolInfo protocolInfo)
        {
            if (script.Count > 0)
            {
                if (protocolInfo.ProtocolIndex < 0 || protocolInfo.ProtocolIndex > script.Count - 1)
                {
                    throw new ArgumentOutOfRangeException("Invalid Script Index");
                }
            }

            if (script.Count > 0)
            {
                return (Protocol)script[protocolInfo.ProtocolIndex];
            }
            else
            {
                return protocol;
            }
        }

        /// <summary>
        /// Opens the data collection protocols.
        /// </summary>
        /// <param name="protocolInfo">struct of data collection protocol parameters</param>
        public void OpenProtocol(ProtocolInfo protocolInfo)
        {
            // The directory comes from the category in protocolInfo and is created if missing. If
            // creation fails, reading goes ahead with the directory that was returned.
            DirectoryInfo protocolDirectory = GetProtocolDirectory(protocolInfo);

            //clear script
            Script.Clear();
            // The script is rebuilt from scratch, so the selection is reset to the first entry.
            // ProtocolInfo is a class, so the caller's object sees this change.
            protocolInfo.ProtocolIndex = 0;
            // This empty list is immediately replaced by the list that ReadProtocolFile returns.
            List<ProtocolSerializable> listProtocolSerObj = new List<ProtocolSerializable>();
            //open protocol
            listProtocolSerObj = protocol.ReadProtocolFile(protocolDirectory, protocolInfo);


            // Each serialized protocol in the file becomes a new Protocol appended in file order.
            // A file with N entries gives a script of N entries at indexes 0..N-1.
            foreach (ProtocolSerializable protSerObj in listProtocolSerObj)
            {
                     Protocol currProtocol = new Protocol();
                     currProtocol.SetCurrProtocolSerobj(protSerObj);
                    Script.Add(currProtocol);
            }

        }

        /// <summary>
        /// Saves the curent data collection protocol to a file.
        /// </summary>
        /// <param name="protocolInfo">Struct of data collection protocol parameters</param>
        public void SaveCurrentProtocol(ProtocolInfo protocolInfo, String currentFileName)
        {
            // The target directory is created here if needed, before the file name is built.
            DirectoryInfo protocolDirectory = GetProtocolDirectory(protocolInfo);

            // The path is directory, backslash, name and ".xml". For example, name "Assay1" in
            // "...\Protocols" gives "...\Protocols\Assay1.xml".
            string filename = protocolDirectory.FullName + "\\" + protocolInfo.Name + fileExtension;
            // Saving under the name already open overwrites without asking. Any other existing
            // name triggers the Yes/No prompt below.
            if( protocolInfo.Name == currentFileName)              // File is overwriting itself. OK
            {
                 File.Delete(filename);                            // have to delete it first because the XmlSerializer appends to an existing document.
            }
            else if( File.Exists(filename))                        // File exist and user is overwriting it.
            {
                // The overwrite answer is taken from DialogResult after Show returns. Only an
                // explicit No cancels the save; any other result goes on to write the file.
                DialogFrm dialogFrm = new UIControls.DialogFrm();
                dialogFrm.Show("New Protocol", "Protocol named " + protocolInfo.Name + " already exists. Overwrite?", -1, UIControls.DialogButtons.YesNo, null);
                System.Windows.Forms.DialogResult overwriteResult = dialogFrm.DialogResult;
                    if (overwriteResult == System.Windows.Forms.DialogResult.No)
                    {
                            return;
                    }
            }
            // write protocol to file
            List<ProtocolSerializable> listProtocols = new List<ProtocolSerializable>();
            // Every script entry gets the label of Instrument.CurrentProtocol and the User
            // category. Experiment notes are cleared on all entries except index 0, so only the
            // first saved entry keeps its notes. These values are set on the objects that
            // GetCurrProtocolSerobj returns before those objects are collected.
            for (int i = 0; i < Script.Count; i++)
            {
                Protocol currProtocol = (Protocol)Script[i];
                currProtocol.GetCurrProtocolSerobj().Label = Instrument.CurrentProtocol.GetCurrProtocolSerobj().Label;
                currProtocol.GetCurrProtocolSerobj().Category = ProtocolCat.User;
                if (i != 0)
                {
                    currProtocol.GetCurrProtocolSerobj().ExperimentNotes = "";
                }
                listProtocols.Add(currProtocol.GetCurrProtocolSerobj());
            }
            // The whole script is written as one list into a single file, in script order.
            XMLUtility.SerializeData(filename, listProtocols); //xml serialization
        }

        /// <summary>
        /// Writes one protocol to its own file. Returns false when the name is empty or the user
        /// declines the overwrite, and true after the write.
        /// </summary>
        public bool SaveNewProtocol(Protocol prot, ProtocolInfo protocolInfo)
        {
            DirectoryInfo protocolDirectory = GetProtocolDirectory(protocolInfo);

            // The path is built before the name is checked. With an empty name it is not used,
            // because the method returns first.
            string filename = protocolDirectory.FullName + "\\" + protocolInfo.Name + fileExtension;
            if (String.IsNullOrEmpty(protocolInfo.Name))
            {
                Instrument.MsgBox.MessageDialog("Finish", "Please type a protocol name.", MessageBoxIcon.Error);
                return false;
            }
            // Unlike SaveCurrentProtocol, there is no same-name exemption here: any existing file
            // with this name triggers the prompt.
            if (File.Exists(filename))
            {
                DialogFrm dialogFrm = new UIControls.DialogFrm();
                dialogFrm.Show("New Protocol", "Protocol named " + protocolInfo.Name + " already exists. Overwrite?", -1, UIControls.DialogButtons.YesNo, null);
                System.Windows.Forms.DialogResult overwriteResult = dialogFrm.DialogResult;
                if (overwriteResult == System.Windows.Forms.DialogResult.No)
                {
                    return false;
                }
            }
            // write protocol to file
            List<ProtocolSerializable> listProtocols = new List<ProtocolSerializable>();
            listProtocols.Add(prot.GetCurrProtocolSerobj());
            XMLUtility.SerializeData(filename, listProtocols); //xml serialization
            return true;
        }

        /// <summary>
        /// Gets the directory of the data collection protocols.
        /// </summary>
        /// <param name="protocolInfo">Struct of data collection protocol parameters</param>
        /// <returns>Directory of data collection protocol files</returns>
        public DirectoryInfo GetProtocolDirectory(ProtocolInfo protocolInfo)
        {
            // Creates the directory if it is missing. If creation fails, the error is shown in a
            // message box and the same DirectoryInfo is still returned, so callers can receive a
            // directory that does not exist.
            DirectoryInfo protocolDirectory = new DirectoryInfo(GetProtocolPath(protocolInfo));
            try
            {
                if (!protocolDirectory.Exists)
                {
                    protocolDirectory.Create();
                }
            }
            catch (Exception e)
            {
                // The path is computed a second time to build the caption.
                System.Windows.Forms.MessageBox.Show(e.Message, "Protocol File Path. Unable to create: " +
                    GetProtocolPath(protocolInfo),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
            return protocolDirectory;
        }


        /// <summary>
        /// Checks the protocol file count. If count > maxDataFiles moves the last file to the archive directory.
        /// </summary>
        /// <param name="files">Protocol files</param>
        /// <returns>true if the file count reached the limit</returns>
        public bool TestResultFileLimit(FileInfo[] files)
        {
            // When 50 or more files are passed in, the last element of the array is moved into the
            // archive directory. The caller's array order decides which file that is. For example,
            // 50 files archive files[49] and return true, while 49 files move nothing and return
            // false.
            bool overLimit = false;
            if (files.Length >= maxDataFiles)
            {
                try
                {
                    // The archive file keeps the original file name and sits under
                    // Results\Archive, which GetArchiveDirectory creates if needed.
                    string archivePath = System.IO.Path.Combine(GetArchiveDirectory().FullName, files[files.Length - 1].Name);
                    // The copy overwrites any archive file with the same name, and the original is
                    // deleted only after the copy succeeds.
                    files[files.Length - 1].CopyTo(archivePath, true);
                    files[files.Length - 1].Delete();
                }
                catch
                {
                }
                // Any error in the move is swallowed, so true is still returned even if nothing
                // was archived.
                overLimit = true;
            }
            return overLimit;
        }

        /// <summary>
        /// Loads the factory default protocol into the script.
        /// </summary>
        /// <param name="protocolInfo">Protocol parameters</param>
        public void SetDefault(ProtocolInfo protocolInfo, Protocol protocol)
        {
            // Switching to Factory makes GetProtocolPath resolve to the Protocols folder beside
            // the assembly. The change, and the name set below, stay on the caller's ProtocolInfo.
            protocolInfo.Category = ProtocolCat.Factory;
            DirectoryInfo protocolDirectory = GetProtocolDirectory(protocolInfo);
            // The returned file list is not used.
            GetFiles(protocolDirectory);
            protocolInfo.Name = "Protocol";
            // The script is not cleared first, so factory entries are appended after any existing
            // entries. Read failures are swallowed, leaving the script as it was or partly
            // extended.
            try
            {
                List<ProtocolSerializable> listProtocolSerObj = new List<ProtocolSerializable>();
                listProtocolSerObj = protocol.ReadProtocolFile(protocolDirectory, protocolInfo);
                foreach (ProtocolSerializable protSerObj in listProtocolSerObj)
                {
                    Protocol currProtocol = new Protocol();
                    currProtocol.SetCurrProtocolSerobj(protSerObj);
                    Script.Add(currProtocol);
                }
            }
            catch
            {
            }
        }

        private string GetProtocolPath(ProtocolInfo protocolInfo)
        {
            string protocolPath;
            // Factory protocols live in a Protocols folder beside the assembly. User and Service
            // protocols live under DataPath, for example "Hard Disk\Instinct Software\Protocols"
            // with the default data path.
            if (protocolInfo.Category == ProtocolCat.Factory)
            {
                // CodeBase is a URI, so it is turned into a local file path before the directory
                // name is taken.
                Uri assemblyURI = new Uri(Assembly.GetCallingAssembly().GetName().CodeBase);
                protocolPath = Path.GetDirectoryName(assemblyURI.LocalPath);
                protocolPath = Path.Combine(protocolPath, "Protocols");
            }
            else
            {
                protocolPath = Path.Combine(DataPath, "Protocols");
            }
            return protocolPath;
        }

        public DirectoryInfo GetFlashDataDirectory()
        {
            // The flash data, archive and protocol folders are fixed subpaths under
            // FlashDrive.Root, resolved through CheckUSBPath.
            return CheckUSBPath("\\Valvabex\\Data");
        }

        public DirectoryInfo GetFlashArchiveDirectory()
        {
            return CheckUSBPath("\\Valvabex\\Data\\Archive");
        }

        public DirectoryInfo GetFlashProtocolDirectory()
        {
            return CheckUSBPath("\\Valvabex\\Protocol");
        }

        private DirectoryInfo CheckUSBPath(string USBpath)
        {
            // The subpath is appended to FlashDrive.Root by plain string concatenation, not
            // Path.Combine, so the subpath's leading backslash is the separator.
            string USBDataDirectory = FlashDrive.Root + USBpath;
            DirectoryInfo dataDirectory = new DirectoryInfo(USBDataDirectory);
            // A missing subfolder is created only if the drive root itself exists.
            // DirectoryInfo.Create also creates any missing intermediate folders. Without a root,
            // DirectoryNotFoundException is thrown, unlike the local directory getters, which show
            // a message box instead.
            if (!dataDirectory.Exists)
            {
                DirectoryInfo USBDirectory = new DirectoryInfo(FlashDrive.Root);
                if (USBDirectory.Exists)
                {
                    dataDirectory.Create();
                }
                else
                {
                    throw new DirectoryNotFoundException("USB flash drive not found");
                }
            }
            return dataDirectory;
        }

        /// <summary>
        /// Gets the current directory of the data collection results.
        /// </summary>
        /// <returns> Directory to save data collection results.</returns>
        public DirectoryInfo GetDataDirectory()
        {
            // Same create-or-report pattern as GetProtocolDirectory, applied to DataPath\Results.
            DirectoryInfo dataDirectory = new DirectoryInfo(GetResultPath());
            try
            {
                if (!dataDirectory.Exists)
                {
                    dataDirectory.Create();
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "Data File Path. Unable to create: " +
                    GetResultPath(),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
            return dataDirectory;
        }

        /// <summary>
        /// Gets the current archive directory.
        /// </summary>
        /// <returns>Current archive directory.</returns>
        public DirectoryInfo GetArchiveDirectory()
        {
            // Same create-or-report pattern, applied to DataPath\Results\Archive.
            DirectoryInfo archiveDirectory = new DirectoryInfo(GetArchivePath());
            try
            {
                if (!archiveDirectory.Exists)
                {
                    archiveDirectory.Create();
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message, "Archive File Path. Unable to create: " +
                    GetArchivePath(),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1);
            }
            return archiveDirectory;
        }

        /// <summary>
        /// Get files in the directory specified.
        /// </summary>
        /// <param name="directory">directory to get files from</param>
        /// <returns>array of file info</returns>
        public FileInfo[] GetFiles(DirectoryInfo directory)
        {
            // Lists only the top level of the directory, with no recursion, and the order is
            // whatever GetFiles returns.
            if (CSVformat)
            {
                String m_searchPattern = "*.csv";
                return directory.GetFiles(m_searchPattern);
            }
            else
            {
                String fileType = "*" + fileExtension;
                return directory.GetFiles(fileType);
            }
        }

        /// <summary>
        /// Gets the data files in the current data directory.
        /// </summary>
        /// <returns>Array of data files in current data directory.</returns>
        public FileInfo[] GetDataFiles()
        {
            // Calling this creates the results directory if it does not exist yet.
            return GetFiles(GetDataDirectory());
        }

        /// <summary>
        /// Calling this creates the archive directory if it does not exist yet.
        /// </summary>
        public FileInfo[] GetArchiveFiles()
        {
            return GetFiles(GetArchiveDirectory());
        }

        /// <summary>
        /// Shows the data collection path.
        /// </summary>
        /// <returns> Data collection path.</returns>
        private string GetDataPath()
        {
            // Path.Combine of these two parts gives the relative path "Hard Disk\Instinct
            // Software", the default root used by DataPath.
            string computerName = "Hard Disk"; 
            
            string companyName = "Instinct Software"; 
            return Path.Combine(computerName, companyName);
        }

        /// <summary>
        /// Gets the current directory of the data collection results.
        /// </summary>
        /// <returns></returns>
        public string GetResultPath()
        {
            // For example, with the default root this gives "Hard Disk\Instinct Software\Results".
            return Path.Combine(DataPath, "Results");
        }

        /// <summary>
        /// Gets the archive path of the data collection results
        /// </summary>
        /// <returns>archive path of the data collection results</returns>
        public string GetArchivePath()
        {
            // The archive is nested inside the results folder, giving for example
            // "...\Results\Archive".
            return Path.Combine(GetResultPath(), "Archive");
        }
    }


    /// <summary>
    /// Manages the posting of message dialog display messages.
    /// </summary>
    public class MessageDialogDisplay
    {
        /// <summary>
        /// Its signature matches the three-argument MessageDialog overload, which is the one
        /// marshalled through BeginInvoke.
        /// </summary>
        private delegate void MessageDialogHandler(string title, string message, MessageBoxIcon messageIcon);

        /// <summary>
        /// Posts a message dialog asynchronously.
        /// </summary>
        /// <param name="title">Message title</param>
        /// <param name="message">Message text</param>
        /// <param name="messageIcon">Message icon</param>
        public void MessageDialog(string title, string message, MessageBoxIcon messageIcon)
        {
            // Forwards to the four-argument overload with a help key of -1.
            MessageDialog(title, message, messageIcon, -1);
        }

        /// <summary>
        /// Posts a message dialog asynchronously.
        /// </summary>
        /// <param name="title">Message title</param>
        /// <param name="message">Message text</param>
        /// <param name="messageIcon">Message icon</param>
        /// <param name="helpKey">Number of the help topic to display when user presses help button.
        /// Value of -1 does not display help button.
        /// </param> 
        public void MessageDialog(string title, string message, MessageBoxIcon messageIcon, int helpKey)
        {
            // A new dialog form is created for each message. If it reports InvokeRequired, the
            // call is re-posted with BeginInvoke through the three-argument overload, so helpKey
            // is not passed on and the re-entered call uses -1.
            DialogFrm dialogFrm = new DialogFrm();
            if (dialogFrm.InvokeRequired)
            {
                dialogFrm.BeginInvoke(new MessageDialogHandler(MessageDialog), new object[] { title, message, messageIcon });
            }
            else
            {
                dialogFrm.MessageIcon = messageIcon;
                dialogFrm.Show(title, message, helpKey, UIControls.DialogButtons.OK, null);
            }
        }

        /// <summary>
        /// Logs the exception at error level with the logger registered for the Instrument type,
        /// when that level is enabled. It then shows the title, message and exception in an
        /// ErrorDialog hosted by a DialogFrm.
        /// </summary>
        public void ErrorDialog(string title, string message, System.Exception exception)
        {
            ILog log = LogManager.GetLogger(typeof(Beltetro.Instrument.Instrument));
            if (log.IsErrorEnabled)
            {
                log.Error("Error Dialog", exception);
            }
            UIControls.ErrorDialog errorDialog = new UIControls.ErrorDialog();
            DialogFrm dialog = new DialogFrm(errorDialog);
            dialog.Show(title, message, exception);

        }
    }

    /// <summary>
    /// Mutable holder of the instrument's current state. The copy constructor lets callers take a
    /// snapshot.
    /// </summary>
    public class InstrumentStatus
    {
        /// <summary>
        /// Starts as the first enum member, NotDetected, while pumpState starts as Ready. The same
        /// default-to-first-member rule gives pmtState Deactivated and resultMode Raw.
        /// </summary>
        private RunState runState;
        private RunState pumpState = RunState.Ready;
        private HeaterState heaterState = HeaterState.Deactivated;
        private float targetTempearature;
        private PMTState pmtState;
        private ResultMode resultMode;

        /// <summary>
        /// All hardware availability flags start as true until something sets them otherwise.
        /// </summary>
        private bool lumoAvailable = true;
        private bool fluoroAvailable = true;
        private bool absAvailable = true;
        private bool injector1Available = true;
        private bool injector2Available = true;
        private bool heaterAvailable = true;

        private DateTime pmtActivationStartTime;
        private DateTime delayedRunStartTime;
        private bool isRunningScript;

        private int lumoHeadIndex;
        private int fluoroHeadIndex;
        private int absHeadIndex;
        private int injector1PumpIndex;
        private int injector2PumpIndex;
        private bool doorClosed;
        private bool flash = false;
        private bool flashWritten = false;
        private Exception error;
        private Exception pumpError;
        private int runError;

        /// <summary>
        /// The run counter starts at 1, and both timers start at 60.
        /// </summary>
        private int runNumber = 1;
        private int timeRemaining = 60;
        private int totalTime = 60;
        private int row;
        private int column;

        private bool plate;
        private OperationType operationType = OperationType.Luminescence;
        private string wellName = "No well set";
        private string resultsFilename = "No name set";
        private bool addProtocol;
        private string addProtocolFileName = "";
        private string experimentNotes = "";
        private bool isInterrupted;
        private bool isValidResult = true;
        private bool isShaking = false;
        private bool isIncubating = false;
        private bool isDispensing = false;
        private bool isReading = false;
        private bool isUserPrompt = false;
        private bool isCalibrating = false;
        private string prefix = "";

        public InstrumentStatus() { }
        /// <summary>
        /// Copies every field of the source. The Exception references are shared rather than
        /// cloned, and strings are immutable, so the snapshot does not follow later changes to the
        /// source's fields. A new field must also be added here, or copies will keep its default
        /// value.
        /// </summary>
        public InstrumentStatus(InstrumentStatus status)
        {
            this.runState = status.runState;
            this.pumpState = status.pumpState;
            this.heaterState = status.heaterState;
            this.targetTempearature = status.targetTempearature;
            this.pmtState = status.pmtState;
            this.pmtActivationStartTime = status.pmtActivationStartTime;
            this.delayedRunStartTime = status.delayedRunStartTime;
            this.lumoAvailable = status.lumoAvailable;
            this.fluoroAvailable = status.fluoroAvailable;
            this.absAvailable = status.absAvailable;
            this.injector1Available = status.injector1Available;
            this.injector2Available = status.injector2Available;
            this.heaterAvailable = status.heaterAvailable;
            this.lumoHeadIndex = status.lumoHeadIndex;
            this.fluoroHeadIndex = status.fluoroHeadIndex;
            this.absHeadIndex = status.absHeadIndex;
            this.injector1PumpIndex = status.injector1PumpIndex;
            this.injector2PumpIndex = status.injector2PumpIndex;
            this.doorClosed = status.doorClosed;
            this.flash = status.flash;
            this.flashWritten = status.flashWritten;
            this.error = status.error;
            this.pumpError = status.pumpError;
            // Goes through the property rather than the field, which has the same effect because
            // the property only reads and writes runError.
            this.RunError = status.RunError;
            this.row = status.row;
            this.column = status.column;
            this.runNumber = status.runNumber;
            this.timeRemaining = status.timeRemaining;
            this.totalTime = status.totalTime;
            this.plate = status.plate;
            this.operationType = status.operationType;
            this.wellName = status.wellName;
            this.resultsFilename = status.resultsFilename;
            this.addProtocol = status.addProtocol;
            this.addProtocolFileName = status.addProtocolFileName;
            this.experimentNotes = status.experimentNotes;
            this.isInterrupted = status.isInterrupted;
            this.isValidResult = status.isValidResult;
            this.isDispensing = status.isDispensing;
            this.isIncubating = status.isIncubating;
            this.isShaking = status.isShaking;
            this.isReading = status.isReading;
            this.isUserPrompt = status.isUserPrompt;
            this.isCalibrating = status.isCalibrating;
            this.prefix = status.prefix;
            this.isRunningScript = status.isRunningScript;
            this.resultMode = status.resultMode;
        }

        public float TargetTempearature
        {
            get { return targetTempearature; }
            set { targetTempearature = value; }
        }

        public RunState RunState
        {
            get { return runState; }
            set { runState = value; }
        }

        public bool IsRunningScript
        {
            get { return this.isRunningScript; }
            set { this.isRunningScript = value; }
        }

        public RunState PumpState
        {
            get { return pumpState; }
            set { pumpState = value; }
        }

        public bool IsShaking
        {
            get { return isShaking; }
            set { isShaking = value; }
        }

        public bool IsIncubating
        {
            get { return isIncubating; }
            set { isIncubating = value; }
        }

        public bool IsReading
        {
            get { return isReading; }
            set { isReading = value; }
        }

        public bool IsDispensing
        {
            get { return isDispensing; }
            set { isDispensing = value; }
        }

        public bool IsUserPrompt
        {
            get { return isUserPrompt; }
            set { isUserPrompt = value; }
        }

        public bool IsCalibrating
        {
            get { return isCalibrating; }
            set { isCalibrating = value; }
        }

        public string Prefix
        {
            get { return prefix; }
            set { prefix = value; }
        }

        public PMTState PMTState
        {
            get { return pmtState; }
            set { pmtState = value; }
        }

        public HeaterState HeaterState
        {
            get { return heaterState; }
            set { heaterState = value; }
        }

        public ResultMode ResultMode
        {
            get { return resultMode; }
            set { resultMode = value; }
        }

        public DateTime PMTActivationStartTime
        {
            get { return pmtActivationStartTime; }
            set { pmtActivationStartTime = value; }
        }

        public DateTime DelayedRunStartTime
        {
            get { return delayedRunStartTime; }
            set { delayedRunStartTime = value; }
        }

        public bool LumoAvailable
        {
            get { return lumoAvailable; }
            set { lumoAvailable = value; }
        }

        public bool HeaterAvailable
        {
            get { return heaterAvailable; }
            set { heaterAvailable = value; }
        }

        public bool FluoroAvailable
        {
            get { return fluoroAvailable; }
            set { fluoroAvailable = value; }
        }        

        public bool AbsAvailable
        {
            get { return absAvailable; }
            set { absAvailable = value; }
        }

        public bool Injector1Available
        {
            get { return injector1Available; }
            set { injector1Available = value; }
        }

        public bool Injector2Available
        {
            get { return injector2Available; }
            set { injector2Available = value; }
        }

        public int LumoHeadIndex
        {
            get { return lumoHeadIndex; }
            set { lumoHeadIndex = value; }
        }

        public int FluoroHeadIndex
        {
            get { return fluoroHeadIndex; }
            set { fluoroHeadIndex = value; }
        }


        public int AbsHeadIndex
        {
            get { return absHeadIndex; }
            set { absHeadIndex = value; }
        }

        public int Injector1PumpIndex
        {
            get { return injector1PumpIndex; }
            set { injector1PumpIndex = value; }
        }

        public int Injector2PumpIndex
        {
            get { return injector2PumpIndex; }
            set { injector2PumpIndex = value; }
        }

        public bool DoorClosed
        {
            get { return doorClosed; }
            set { doorClosed = value; }
        }        

        public bool FlashWritten
        {
            get { return flashWritten; }
            set { flashWritten = value; }
        }

        public Exception Error
        {
            get { return error; }
            set { error = value; }
        }

        public Exception PumpError
        {
            get { return pumpError; }
            set { pumpError = value; }
        }

        public int RunError
        {
            get { return runError; }
            set { runError = value; }
        }

        public int Row
        {
            get { return row; }
            set { row = value; }
        }

        public int Column
        {
            get { return column; }
            set { column = value; }
        }

        public int RunNumber
        {
            get { return runNumber; }
            set { runNumber = value; }
        }

        public int TimeRemaining
        {
            get { return timeRemaining; }
            set { timeRemaining = value; }
        }

        public int TotalTime
        {
            get { return totalTime; }
            set { totalTime = value; }
        }

        public bool Plate
        {
            get { return plate; }
            set { plate = value; }
        }

        public bool Flash
        {
            get { return flash; }
            set { flash = value; }
        }

        public OperationType OperationType
        {
            get { return operationType; }
            set { operationType = value; }
        }        

        /// <summary>
        /// The name is the Well Position provided the door is closed
        /// </summary>
        public string WellName
        {
            // Builds a position such as "B12" from the zero-based row (0..15 maps to A..P) and the
            // zero-based column plus one; for example, row 1 and column 11 give "B12". A row
            // outside 0..15 throws IndexOutOfRangeException. The result is "Open" unless the door
            // is closed or a user prompt is active.
            get
            {
                string[] rows = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P" };
                if ( this.doorClosed || this.isUserPrompt)
                {
                    return rows[this.row] + (this.column + 1).ToString();
                }

                return "Open";
            }
        }

        public string ResultsFilename
        {
            get { return resultsFilename; }
            set { resultsFilename = value; }
        }

        public bool AddProtocol
        {
            get { return addProtocol; }
            set { addProtocol = value; }
        }

        public string AddProtocolFileName
        {
            get { return addProtocolFileName; }
            set { addProtocolFileName = value; }
        }

        public string ExperimentNotes
        {
            get { return experimentNotes; }
            set { experimentNotes = value; }
        }

        public bool IsInterrupted
        {
            get { return isInterrupted; }
            set { isInterrupted = value; }
        }

        public bool IsValidResult
        {
            get { return isValidResult; }
            set { isValidResult = value; }
        }
    }



    /// <summary>
    /// Manager for instrument results after read is complete.
    /// </summary>
    public class Results
    {
        /// <summary>
        /// Null until CopyDataSet runs. Every pass-through property below dereferences it, so they
        /// throw NullReferenceException before the first copy.
        /// </summary>
        private Protocol resultsProtocol;
        private string filename;
        private string fileExtension = ".xml";

        /// <summary>
        /// Stamps the read time and serial number onto the source protocol first, so the copy taken
        /// afterwards carries them. For example, serial "1234" is stored as "SN: 1234".
        /// </summary>
        public void CopyDataSet(Protocol protocolDataSet)
        {
            resultsProtocol = new Protocol();
            protocolDataSet.GetCurrProtocolSerobj().DateRead = DateTime.Now;
            protocolDataSet.GetCurrProtocolSerobj().InstrumentSN = "SN: " + Instrument.Config.Instrument.sn;

            //fill serializableProtocol with the data from this protoocol and modify it, so changes are not modifying the actual protocol instance being executed.
            //Protocol serobj of the copied version of this protocol is also created in order to keep the serializable protocol part of this resultsProtocol in sync.
            ProtocolSerializable serobj = protocolDataSet.CopyProtocolSerobj;
            // The results protocol is built from the copied serializable object, not from the
            // source's own object.
            resultsProtocol.SetProtocolSerializable(serobj);

            // Plate dimensions are then assigned explicitly from the source onto the copy.
            resultsProtocol.GetCurrProtocolSerobj().PlateColumns = protocolDataSet.GetCurrProtocolSerobj().PlateColumns;
            resultsProtocol.GetCurrProtocolSerobj().PlateRows = protocolDataSet.GetCurrProtocolSerobj().PlateRows;
            
        }

        public Protocol ResultsProtocol
        {
            get { return resultsProtocol; }
        }

        public string Prefix
        {
           get { return resultsProtocol.GetCurrProtocolSerobj().Prefix; }
           set { resultsProtocol.GetCurrProtocolSerobj().Prefix = value; }
        }

        public DateTime DateRead
        {
            get { return resultsProtocol.GetCurrProtocolSerobj().DateRead; }
            set { resultsProtocol.GetCurrProtocolSerobj().DateRead = value; }
        }

        public string InstrumentSN
        {
            get { return resultsProtocol.GetCurrProtocolSerobj().InstrumentSN; }
            set { resultsProtocol.GetCurrProtocolSerobj().InstrumentSN = value; }
        }

        public string FluoOpticalKitID
        {
           get { return resultsProtocol.GetCurrProtocolSerobj().FluoOpticalKitID; }
           set { resultsProtocol.GetCurrProtocolSerobj().FluoOpticalKitID = value; }
        }

        public string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        public Results()
        {
        }

        public void SaveFinalResult(FileInfo[] archiveFiles)
        {
            // The run's error code from Instrument.Status is stored as the result before the write
            // is attempted.
            resultsProtocol.GetCurrProtocolSerobj().Result = Instrument.Status.RunError;
            try
            {
                UIControls.MouseCursor.Visible = true;
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
                resultsProtocol.WriteDataFile();
            }
            catch (Exception e)
            {
                // A failure is treated as a full disk only when free space on "Hard Disk" is below
                // 10 * 1024 * 1024 = 10,485,760 bytes. Other failures, or failures with more space
                // free, go to the error dialog.
                if (Instrument.GetFreeSpaceAvailable("Hard Disk") < 10 * 1024 * 1024)
                {
                    // The caller's array is reordered in place by creation time using
                    // DateComparer.
                    archiveFiles = GetDateSortedFiles(archiveFiles);

                    DialogFrm dialog = new DialogFrm();
                    dialog.Show("Save Result", "There is not enough space to save results. Do you want to delete oldest file", -1, DialogButtons.YesNo, null);
                    System.Windows.Forms.DialogResult overwriteResult = dialog.DialogResult;
                    if (overwriteResult == System.Windows.Forms.DialogResult.No)
                    {
                        // Declining removes the current result file, but only if it is empty, and
                        // then abandons the save.
                        DeleteFile(Instrument.Status.ResultsFilename);
                        return;
                    }
                    else
                    {
                        // The first file of the sorted array is deleted and dropped from the array
                        // before the save is retried recursively. For example, 3 files become 2
                        // for the next attempt. With no files left, nothing is deleted and the
                        // save is simply retried.
                        if (archiveFiles.Length != 0)
                        {
                            archiveFiles[0].Delete();
                            FileInfo[] remainingFiles = new FileInfo[archiveFiles.Length - 1];
                            Array.Copy(archiveFiles, 1, remainingFiles, 0, remainingFiles.Length);
                            archiveFiles = remainingFiles;
                        }
                        SaveFinalResult(archiveFiles);
                    }
                }
                else
                {
                    Instrument.MsgBox.ErrorDialog("Results Save Error", String.Format("Could not save \"{0}\"", resultsProtocol.GetCurrProtocolSerobj().Label), e);
                }
            }
            finally
            {
                // The wait cursor is cleared in finally, so it is reset after each attempt,
                // including each nested retry.
                UIControls.MouseCursor.Visible = false;
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The path is built with a fresh manager, so it uses the default data path, not any
        /// DataPath set on another instance. A file is deleted only when its length is 0. A missing
        /// file makes Length throw FileNotFoundException, which is swallowed.
        /// </summary>
        private void DeleteFile(string fileName)
        {
            try
            {
                ProtocolFileManager fileManager = new ProtocolFileManager();
                string resultFilename = fileManager.GetResultPath() + "\\" + fileName + fileExtension;
                FileInfo fileInfo = new FileInfo(resultFilename);
                if (fileInfo.Length == 0)
                    File.Delete(resultFilename);
            }
            catch { }
        }

        /// <summary>
        /// Array.Sort with a key array reorders dataFiles in step with the creation times, using
        /// DateComparer's ordering. The same array instance is returned, so the caller's array is
        /// sorted too.
        /// </summary>
        public FileInfo[] GetDateSortedFiles(FileInfo[] dataFiles)
        {
            DateTime[] dateArray = new DateTime[dataFiles.Length];

            for (int i = 0; i < dataFiles.Length; i++)
            {
                dateArray[i] = dataFiles[i].CreationTime;
            }

            Array.Sort(dateArray, dataFiles, new DateComparer());

            return dataFiles;

        }

        /// <summary>
        /// Only luminescence values are clamped. They are raised to at least 1, and for kinetic
        /// reads they are also capped at 50,000,000. For example, 0.3 becomes 1, and 6e7 in a
        /// kinetic read becomes 5e7. Values for other operation types pass through unchanged.
        /// </summary>
        public float DataLimits(float data)
        {
            float limitData = data;

            if (resultsProtocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence)
            {
                limitData = Math.Max(1, limitData);
                if (resultsProtocol.GetCurrProtocolSerobj().Kinetics)
                {
                    limitData = Math.Min(50000000F, limitData);
                }
            }
            return limitData;
        }
    }

   /*
    * Help files are simple text files
    * 
    * The file begins with the first header: <HEADER> Title of first section
    * any text that follows it will be part of that section until the next header
    * is found: <HEADER> Title of second section
    * Text that follows that header will be part of the second section and so forth.
    * 
    * The text following the header may span multiple lines. Short lines (under 40
    * characters) end with a line break; longer lines are joined with a space.
    * 
    * <KEY>N
    * You can assign an arbitrary number to a section with the KEY tag. This number is used to
    * pick out a section from the interface. You do not have to assign key numbers to every
    * section, but if you do, don't give the same key to more than one section.
    * 
    * <END>
    * An end tag signals the end of the file and will stop the reader even if there 
    * are more headers and text present.
    */

    internal class HelpTopic
    {
        /// <summary>
        /// Holds the text after the KEY tag exactly as written, untrimmed, or null when the section
        /// has no KEY line.
        /// </summary>
        public string Key;
        public string Header;
        public string Body;

        /// <summary>
        /// Anything that shows a topic through ToString shows its header.
        /// </summary>
        public override string ToString() { return Header; }
    }

    /**
    * reads a simple help file with <HEADER> and <KEY> tags.
    */
    internal class HelpReader
        {
            string headerTag = "<HEADER>";
            string keyTag = "<KEY>";
            string endTag = "<END>";
            /// <summary>
            /// ParseTopic has to read the next header line to find where a topic ends. The header
            /// text is kept here so that NextHeader returns it instead of reading past it.
            /// </summary>
            string pendingHeader;
            /// <summary>
            /// Set when an END line is met, so no further topics are produced even if the file
            /// holds more text.
            /// </summary>
            bool endReached;

            /**
             * Adds all the help topics found in the file to the list.
             */
            public void ReadFile(ArrayList topics, string filename)
            {
                // The parser state is reset on each call, so one reader can parse several files in
                // turn.
                HelpTopic topic;
                pendingHeader = null;
                endReached = false;
                // The file name is resolved against the directory of the assembly that called
                // ReadFile.
                Uri assemblyURI = new Uri(Assembly.GetCallingAssembly().GetName().CodeBase);
                string assemblyLocalPath = Path.GetDirectoryName(assemblyURI.LocalPath);
                string path = Path.Combine(assemblyLocalPath, filename);
                if (File.Exists(path))
                {
                    using (StreamReader reader = new StreamReader(path))
                    {
                        while ((topic = NextHelpTopic(reader)) != null)
                        {
                            topics.Add(topic);
                        }
                    }
                }
                else
                {
                    // A missing file still adds one topic, whose body names the full path that was
                    // tried, so the caller's list is not left without an entry.
                    topic = new HelpTopic();
                    topic.Header = "Missing Help File";
                    topic.Body = "Could not open help file: " + path;
                    topics.Add(topic);
                }
            }

            /**
             * @return the next enitire topic in the file. Reads up to the next <HEADER> tag
             * or returns null if no more headers are found.
             */
            private HelpTopic NextHelpTopic(StreamReader reader)
            {
                string header;
                // Returns null when NextHeader finds no further header or the END tag has been
                // reached, which ends ReadFile's loop.
                if ((header = NextHeader(reader)) != null)
                {
                    HelpTopic topic = new HelpTopic();
                    topic.Header = header;
                    ParseTopic(reader, topic);
                    return topic;
                }
                return null;
            }

            /// <summary>
            /// Reads lines into the topic until the next header, an END line or the end of the
            /// stream. Tags are recognised only at the start of a line.
            /// </summary>
            private void ParseTopic(StreamReader reader, HelpTopic topic)
            {

                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith(keyTag))
                    {
                        // Only the tag is removed. "<KEY>12" gives "12" while "<KEY> 12" gives "
                        // 12", and a later KEY line in the same topic replaces an earlier one.
                        topic.Key = line.Remove(0, keyTag.Length);
                    }
                    else if (line.StartsWith(headerTag)) // found start of next topic
                    {
                        // The consumed header line is trimmed and saved so that the next topic
                        // starts with it.
                        pendingHeader = line.Remove(0, headerTag.Length).Trim();
                        return;
                    }
                    else if (line.StartsWith(endTag)) // end of entire file
                    {
                        endReached = true;
                        return;
                    }
                    else
                    {
                        // This is the regular text of the topic.
                        if (topic.Body != null && !topic.Body.EndsWith(" ") && !topic.Body.EndsWith("\n"))
                            topic.Body += " ";

                        // A null body plus a line gives just the line, so the first line gets no
                        // leading space. For example, a 50-character line followed by another long
                        // line are joined with one space.
                        topic.Body += line;

                        // We may find a short line followed by a blank line. This is a heuristic approach.
                        // Each operating system has its own way of separating lines of text. Rather than check
                        // for them, we'll just add a new line if it is less then our canonical line length.
                        // This means that most text will be evenly ordered in each wrapping region of a TextBox, 
                        // unless it naturally breaks more than 40 characters into the line.
                        if (line.Length < 40)
                            topic.Body += "\r\n";
                    }
                }
            }

            /// <summary>
            /// Returns the pending header if one exists. Otherwise it skips lines until a line
            /// starts with the header tag, then returns the trimmed text after the tag. Text before
            /// the first header, including an END line, is skipped. At the end of the stream the
            /// loop leaves line as null, which is what is returned.
            /// </summary>
            private string NextHeader(StreamReader reader)
            {
                if (endReached)
                {
                    return null;
                }
                if (pendingHeader != null)
                {
                    string header = pendingHeader;
                    pendingHeader = null;
                    return header;
                }
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith(this.headerTag))
                    {
                        line = line.Remove(0, this.headerTag.Length);
                        line = line.Trim();
                        break;
                    }
                }
                return line;
            }
        }

    /// <summary>
    /// Contains elements of data collection protocol files; data collection protocol index,
    /// protocol name, operation type, and protocol category.
    /// </summary>
    public class ProtocolInfo
    {
        private OperationType operationType;
        private int protocolIndex;
        private ProtocolCat category = ProtocolCat.User;
        private string protName = "Protocol" ;
 
        /// <summary>
        /// A new info object selects luminescence, the User category and the name "Protocol". It is
        /// a class, so methods such as OpenProtocol and SetDefault change the caller's object
        /// directly.
        /// </summary>
        public ProtocolInfo()
        {
            this.OperationType = OperationType.Luminescence;
            this.Category = ProtocolCat.User;
        }

        public int ProtocolIndex
        {
            get
            {
                return protocolIndex;
            }

            set
            {
                protocolIndex = value;
            }
        }

        public string Name
        {
            get
            {
                return protName;
            }

            set
            {
                protName = value;
            }
        }

        public OperationType OperationType
        {
            get
            {
                return operationType;
            }

            set
            {
                operationType = value;
            }
        }

        public ProtocolCat Category
        {
            get
            {
                return category;
            }

            set
            {
                category = value;
            }

        }


    }

    public delegate void PumpCallback(int currentStroke, int totalStrokes);

    /// <summary>
    /// Result of a single well read.
    /// </summary>
    public struct ReadResult
    {
        /// <summary>
        /// A struct, so each assignment or argument pass copies all five fields.
        /// </summary>
        public float ReadValue;
        public Device ReadDevice;
        public int WellID;
        public int ReadIndex;
        public int Error;
    }

    public enum AbsCalc
    {
        AB,
        PercentT,
        PercentA
    }

    public enum ActionOptions
    {
        prime,
        flush,
        purge
    }
    
    /// <summary>
    /// Instrument devices
    /// </summary>
    public enum Device 
    {
        LumoHead,
        FluoroHead,
        AbsHead,
        Injector1,
        Injector2,
        Plate
    }    

    public enum DeviceState
    {
        Ready,
        Busy,
        Error,
        NotAvailable
    }

    public enum FluorometerFP
    {
        None,
        UV,
        Blue,
        Green,
        Red,
        AFC
    }

    public enum FlushOptions
    {
        standard,
        custom
    }

    public enum HeaterState
    {
        Activated,
        Deactivated
    }

    public enum InjectorID
    {
        Left,
        Right,
    }

    public enum InjectorOptions
    {
        injector1,
        injector2,
        bothInjectors
    }
    
    /// <summary>
    /// Supported data collection operations
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// Luminescence is the default in both ProtocolInfo and InstrumentStatus, and it is the
        /// only type that Results.DataLimits clamps.
        /// </summary>
        Absorbance,
        Luminescence,
        Fluorescence,
        Shaking,
        Incubation,
        Dispense,
        UserPrompt
    }

    public enum PMTState
    {
        Deactivated,
        Activating,
        Activated
    }

    /// <summary>
    /// In GetProtocolPath, Factory selects the Protocols folder beside the assembly, and every
    /// other category uses the one under DataPath.
    /// </summary>
    public enum ProtocolCat
    {
        Factory,
        User,
        Service
    }    
    public enum ResultMode
    {
        Raw,
        Analysis,
        Graph
    }

    /// <summary>
    /// InstrumentStatus uses this type for both the run state and the pump state.
    /// </summary>
    public enum RunState
    {
        NotDetected,
        Updating,
        UpdateComplete,
        Ready,
        StartingRun,
        Running,
        RunComplete
    }

    public enum ShakeIntensities
    {
        Low,
        Medium,
        High,
        Variable
    }

    public enum ShakeTypes
    {
        Linear,
        Orbital
    }

    // Exposes output data (luminance, absorbance, etc.) measured on each well.
    public enum WellData
    {
        Label,
        Result,
        Concentration,
        GroupId,
        SampleGroupId,
        GroupIdForASample
    }
}

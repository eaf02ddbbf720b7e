/*
 * Connects the user interface to the instrument client: it creates the client with its pump, PMT
 * and run helpers, runs read, dispense, shake, incubation and user prompt steps, drives head
 * position calibration, and turns well readings into concentrations, curve fits and EC50 values.
 * Hardware actions start with Begin calls whose callbacks end them and update state, while
 * UI-thread code waits by polling Busy and pumping messages. State changes are made on
 * currentStatus and published by StatusComplete as the Status snapshot. ExecuteScript calibrates
 * heads, then runs each step through PrepareToRun, the door close and StartRun, waits, saves
 * results and analyses them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Beltetro.LLC.Client;
using Beltetro.LLC.Structures;
using Beltetro.LLC.Structures.Enumerates;

using Modulus;
using UIControls;
using PlateTargets = Beltetro.LLC.Structures.PlateTargets;

using CenterSpace.NMath;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;

namespace Beltetro.Instrument
{
	/// <summary>
	/// Encapsulates all behavior of the Instrument.  Each application should instantiate a single instance of the Instrument class.
	/// </summary>
	static public class Instrument
	{
		#region Memory Related	
		
		// Structure contain information about physical memory
		public struct MEMORYSTATUS 
		{
			/// <summary>
			/// Field order mirrors the native structure filled by GlobalMemoryStatus, so fields
			/// must not be reordered or retyped; LogMemory reads the physical and virtual totals
			/// and free amounts.
			/// </summary>
			public uint dwLength;  //Sizeof(MEMORYSTATUS)
			public uint dwMemoryLoad;   // Percentage of memory load.
			public uint dwTotalPhys; // Bytes of physical memory.
			public uint dwAvailPhys; // Free physical memory bytes.
			public uint dwTotalPageFile;   // Bytes of paging file.
			public uint dwAvailPageFile; // Free bytes of paging file.
			public uint dwTotalVirtual; // User bytes of address space.
			public uint dwAvailVirtual; // Free user bytes
		}

		// Retrieves information about the current available memory
		[DllImport("CoreDll.dll")]
		public static extern void GlobalMemoryStatus(ref MEMORYSTATUS lpBuffer);
		/// <summary>
		/// Reports how system memory is split into store and RAM pages and the page size; LogMemory
		/// calls it before reading the memory status.
		/// </summary>
		[DllImport("CoreDll.dll")]
		public static extern int GetSystemMemoryDivision(ref uint lpdwStorePages, ref uint lpdwRamPages, ref uint lpdwPageSize);

		/// <summary>
		/// Wraps the disk free-space import; SetLastError lets GetFreeSpaceAvailable report
		/// Marshal.GetLastWin32Error when the call fails.
		/// </summary>
		private class WinCE
		{
			[DllImport("coredll.dll", SetLastError = true)]
			public static extern bool GetDiskFreeSpaceEx(string directoryName, out long freeBytesAvailable, out long totalNumberOfBytes, out long totalNumberOfFreeBytes);
		}
		#endregion //Memory Related

		/// <summary>
		/// Milliseconds added per well for plate movement in every run time estimate; it also
		/// supplies the default integration time for absorbance and luminescence position
		/// calibration.
		/// </summary>
		const int moveWellToWell = 500;

		const int moveToInjector = 2000;

		// Time of one dispense in ms
		const int dispenseTime = 1000;
				
		const int moveToHeater = 3;

		/// <summary>
		/// Dictionary text length at or above which WriteDataToNonVolatileDictionary trims old
		/// entries before appending a new one.
		/// </summary>
		const int maxAllowedNVDSpace = 1856;
		/// <summary>
		/// Besides capping the script size in CheckTotalProtocolCount, where totals above 100 are
		/// refused, this value serves as the 100 ms sleep of the polling loops and as the default
		/// fluorescence calibration integration time.
		/// </summary>
		const int maxAllowedTotalProtocols = 100;

		#region Global Variables
		/// <summary>
		/// The active client, real or simulated, chosen in Initialize; every hardware call and the
		/// Busy property go through it.
		/// </summary>
		static private InstrumentClient instrumentClient;
		/// <summary>
		/// Form used to marshal cursor changes onto the UI thread with BeginInvoke; it must be set
		/// before any door operation.
		/// </summary>
		public static System.Windows.Forms.Form StartForm;

		// Definition of the delegate
		public delegate void InvokeDelegate();

		// total number of wells in the current WellMap.
		private static int totalWells = 0;

		// Time it takes to read a well.
		private static int wellReadInterval = 0;

		// Target Temperature of the incubator.
		private static float targetTemp = 0;

		/// <summary>
		/// Variable-intensity shaking progress: DoShake advances shakeCycleCompleted up to
		/// totalShakingCycles, UpdateStatusBar subtracts 6 s per finished cycle, and
		/// PlateShakeCompleted finishes the step when the two are equal.
		/// </summary>
		private static int shakeCycleCompleted = 0;
		private static int totalShakingCycles = 0;
		
		/// <summary>
		/// currentStatus is the object being edited and lastStatus the published snapshot returned
		/// by Status. StatusComplete swaps them, so code reading Status sees state only as of the
		/// last StatusComplete.
		/// </summary>
		private static InstrumentStatus currentStatus = new InstrumentStatus();
		private static InstrumentStatus lastStatus = new InstrumentStatus();
		/// <summary>
		/// RESULT records enqueued by ReadResult for the user interface to consume; this code locks
		/// SyncRoot around each enqueue and clear, and ExecuteScript waits for the queue to drain
		/// before moving on.
		/// </summary>
		private static Queue dataQueue = new Queue();
		/// <summary>
		/// Protocol of the step last started by StartRun; the completion callbacks, the user prompt
		/// handlers and the script's saving and analysis all read it.
		/// </summary>
		private static Protocol runningProtocol = null;

		/// <summary>
		/// Direction of the pending door move, read by CloseDoorComplete to set DoorClosed and,
		/// when opening, RunState Ready.
		/// </summary>
		static private bool doorClosing = false;

		/// <summary>
		/// Handles communicating with the pump subsystem.
		/// </summary>
		static private InstrumentPump instrumentPump;

		/// <summary>
		/// Current user prompt dialog; each prompt handler replaces it with a new dialog, and
		/// OnDoorClosed forwards door events to whichever one is showing.
		/// </summary>
		static private UIControls.DialogFrm userPromptDialog = null;

		/// <summary>
		/// Handles communicating with the (L)PMT subsystem.
		/// </summary>
		static public InstrumentPMT instrumentPMT;

		/// <summary>
		/// Handles communicating with the subsystem for setting up runs and results.
		/// </summary>
		static private InstrumentRun instrumentRun;

		// Flag(s)	
		// Flag to indicate that eStep events should be ignored.
		static private bool calibrating = false;
		/// <summary>
		/// Index of the current pass of ExecuteScript's outer loop, reset to 0 at the start of each
		/// script.
		/// </summary>
		static private int loopCount = 0;
		/// <summary>
		/// Message of the exception DoorClosed_Handler throws when no plate is found;
		/// CloseDoorComplete compares against this same text, so the two uses must stay identical.
		/// </summary>
		private static string noPlateMessage = "No plate detected";

		public static int LoopCount
		{
			get { return loopCount; }
		}
		/// <summary>
		/// timer to give the door time to get out of the way, so we don't accidentally try to pop it open.
		/// </summary>
		private static System.Threading.Timer delayedRunTimer;
		/// <summary>
		/// Detected configuration; InitializeClient sets it to null and DetectConfigComplete fills
		/// it, so it is null while initialization runs or after it failed.
		/// </summary>
		private static InstrumentConfig config;
		public static event System.EventHandler InstrumentRunStateHandler;
		#endregion

		/// <summary>
		/// Callback for the single pending door operation; each CloseDoor call overwrites it and
		/// CloseDoorComplete invokes it after the door state is recorded.
		/// </summary>
		private static event System.EventHandler doorCallback;
		public static InstrumentConfig Config
		{
			get { return config; }
		}	

		#region Read Methods
		/// <summary>
		/// Wells taken out of a well list as outliers during a fit; the fit methods clear it at
		/// their start and put its wells back in their finally blocks.
		/// </summary>
		public static List<WellDetails> excludedOutliers = new List<WellDetails>();
		private static Results results = new Results();
		#endregion

		#region Kinetics

		/// <summary>
		/// Curve points computed for each sample group of a dose-response analysis, one array per
		/// group, in the order the groups were fitted.
		/// </summary>
		public static ArrayList EC50XValues = new ArrayList();
		public static ArrayList EC50YValues = new ArrayList();

		#endregion

		/// <summary>
		/// Per-group fit results of the last dose-response analysis; CalculateEC50Value appends one
		/// entry per sample group and assigns these same lists to the multiplex protocol.
		/// </summary>
		public static ArrayList DoseResponseCoeff = new ArrayList();
		public static ArrayList DoseResponseR2 = new ArrayList();
		public static ArrayList DoseResponseStdev = new ArrayList();

		/// <summary>
		/// Part number, serial number and signature of the installed fluorescence kit, set by
		/// TestFluorFilter when the kit matches the protocol.
		/// </summary>
		private static string fluoOpticalKitID = "";

		private static ProtocolFileManager protocolFiles = new ProtocolFileManager();
		private static ProtocolInfo currentInfo = new ProtocolInfo();

		static private MessageDialogDisplay msgbox = new MessageDialogDisplay();

		/// <summary>
		/// Serialized protocols of the steps whose results SaveRunResult stored during the current
		/// script; ExecuteScript clears it at the start.
		/// </summary>
		static private List<ProtocolSerializable> pList = new List<ProtocolSerializable>();

		/// <summary>
		/// Analysis of the most recent fit; CalculateCFData and CalculateEC50Value replace it, and
		/// GetXValuesToDraw reads it.
		/// </summary>
		public static Modulus.Analysis CFAnalysis;
		/// <summary>
		/// Run index of the last curve-fit or dose-response analysis, set in their finally blocks.
		/// </summary>
		private static int cfRunIndex = 0;
		public static int CFRunIndex
		{
			get { return cfRunIndex; }
			set { cfRunIndex = value; }
		}

		#region Properties
		public static InstrumentStatus Status
		{
			get { return lastStatus; }
		}

		/// <summary>
		/// Only ExecuteScript changes this, through the private setter, around each message pump of
		/// its wait loop.
		/// </summary>
		private static bool _suspendSerialization = false;
		public static bool SuspendSerialization
		{
			get { return _suspendSerialization; }
			private set { _suspendSerialization = value; }
		}
		public static string FluoOpticalKitID
		{
			get { return fluoOpticalKitID; }
			set { fluoOpticalKitID = value; }
		}
		public static InstrumentStatus CurrentStatus
		{
			get { return currentStatus; }
			set { currentStatus = value; }
		}
		public static Queue GetQueue()
		{
			return dataQueue;
		}
		public static bool Busy
		{
			// Busy is false when no client exists yet, so code polling it before Initialize does
			// not wait.
			get { return instrumentClient != null && instrumentClient.ActionRunning == true; }
		}
		
		public static bool GetRepeatRun
		{
			get { return instrumentRun.RepeatRun; }
		}
		public static int GetRepeatRunCount
		{
			get { return instrumentRun.RepeatRunCount; }
		}
		public static int GetRepeatRunIndex
		{
			get { return instrumentRun.RepeatRunIndex; }
		}		

		public static void ShowClientForm(bool show)
		{
			instrumentClient.ShowForm(show);
		}

		/// <summary>
		/// Gets or sets the target temp
		/// </summary>
		public static float TargetTemp
		{
			get { return targetTemp; }
			set { targetTemp = value; }
		}

		/// <summary>
		/// Gets or sets the message dialog display
		/// </summary>
		public static MessageDialogDisplay MsgBox
		{
			get { return msgbox; }
			set { msgbox = value; }
		}
		

		/// <summary>
		/// Get or set current protocol info; the protocol info for the opened protocol
		/// </summary>
		public static ProtocolInfo CurrentInfo
		{
			get { return currentInfo; }
			set { currentInfo = value; }
		}

		/// <summary>
		/// Gets or sets the protocol file manger
		/// </summary>
		public static ProtocolFileManager ProtocolFiles
		{
			get { return protocolFiles; }
			set { protocolFiles = value; }
		}

		/// <summary>
		/// Gets the pList
		/// </summary>
		public static List<ProtocolSerializable> PList
		{
			get { return pList; }
			
		}

		/// <summary>
		/// gets the current protocol
		/// </summary>
		public static Protocol CurrentProtocol
		{
			// Not cached: each access calls protocolFiles.GetProtocol with whatever currentInfo
			// holds at that moment.
			get { return protocolFiles.GetProtocol(currentInfo); }
		}

		/// <summary>
		/// Gets or sets the results object
		/// </summary>
		public static Results Results
		{
			get { return results; }
			set { results = value; }
		}		
		#endregion

		#region Methods
		
		/// <summary>
		/// Saves the last finished results
		/// </summary>
		/// <param name="saveExperimentNotes"></param>
		/// <param name="index"></param>
		public static void SaveRunResult(string saveExperimentNotes,int index)
		{
			// Only a published RunState of RunComplete saves anything; any other state leaves
			// results and pList untouched.
			if (Status.RunState == RunState.RunComplete)
			{
				FileInfo[] archiveFiles = ProtocolFiles.GetArchiveFiles();
				Results.SaveFinalResult(archiveFiles);
				FlashDrive.DataWritten = true;
				if (runningProtocol != null)
				{
					// Experiment notes go only with the first step of the script (index 0); later
					// steps get empty notes.
					if (index == 0)
					{
						runningProtocol.GetCurrProtocolSerobj().ExperimentNotes = saveExperimentNotes;
					}
					else
					{
						runningProtocol.GetCurrProtocolSerobj().ExperimentNotes = "";
					}
					// Saved steps are collected in pList in the order they ran.
					pList.Add(runningProtocol.GetCurrProtocolSerobj());
				}
			}
		}
		
		/// <summary>
		/// Save Protocol With Calibration Info
		/// </summary>
		/// <param name="info">The new protocol info</param>
		/// <param name="currentFileName">the current name of this protocol, if already chosen</param>
		public static void SaveProtocol(ProtocolInfo newInfo, string currentFileName)
		{
			ProtocolFiles.SaveCurrentProtocol(newInfo, currentFileName);
		}

		/// <summary>
		/// rejects any changes that were made to the current protocol
		/// </summary>
		public static void RejectProtocolChanges()
		{
			CurrentProtocol.RejectChanges();
		}		
		
		public static bool CheckConnected()
		{
			// NotDetected means no client initialization has completed; the user is told and a new
			// initialization is started, but the method returns false without waiting for it.
			if (Status.RunState == RunState.NotDetected)
			{
				MsgBox.MessageDialog("Instrument Problem", "Instrument is not initialized", System.Windows.Forms.MessageBoxIcon.Hand);
				Reinitialize();
				return false;
			}
			else
				return true;
		}		
		
		// Test for free space remaining on the OnBoard file system
		// Does not check for the HDD volume, as that is a memory stick, which is
		// Presumed to have infinite storage in case the user decides to ignore the Flash volume settings
		public static long GetFreeSpaceAvailable(string targetFolder)
		{
			long availableFreeSpace = 0, fileSystemSize, totalNumberOfFreeBytes;

			// Only the bytes available to the caller are returned; the total and total-free values
			// are read and dropped.
			if (!WinCE.GetDiskFreeSpaceEx(targetFolder, out availableFreeSpace, out fileSystemSize, out totalNumberOfFreeBytes))
			{
				// Builds a short name for the message from the path up to its second backslash;
				// for "\Disk\Logs" IndexOf('\\', 1) is 5, giving "\Disk", and a path without a
				// second backslash is used whole.
				int folderEndIndex = targetFolder.IndexOf('\\', 1);
				string driveName = folderEndIndex > 0 ? targetFolder.Substring(0, folderEndIndex) : targetFolder;

				string errorMessage = string.Format("Can't find free space on \"{0}\" (error {1:X8}).", 
					driveName, Marshal.GetLastWin32Error());
				throw new IOException(errorMessage);
			}

			return availableFreeSpace;
		}

		public static void CheckCalibration()
		{
			// Runs only on Windows CE; on other platforms the method does nothing.
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				// The calibrating flag keeps a nested call from starting a second touch screen
				// calibration while one is in progress; it is cleared at the end.
				if (calibrating) return;
				calibrating = true;

				string section = "TouchScreen";
				string entry = "Calibrate";

				bool recalibrated = false;
				try
				{
					FlashSettings.Advanced.Load();
					// Calibration runs when the Advanced setting TouchScreen/Calibrate is true or
					// no calibration data exists; any exception here is swallowed and leaves
					// recalibrated as it was.
					if ((bool)FlashSettings.Advanced.GetValue(section, entry, false) || TouchScreen.CalibrationData == null)
					{
						recalibrated = true;
						TouchScreen.Calibrate();
					}
				}
				catch { }

				// This section executes a second time so that the settings get
				// written to flash again in case the flash is mounted after this method
				// is called the first time.
				try
				{
					if (FlashDrive.Detected)
					{
						if (recalibrated)
						{
							// The request flag is reset only after a calibration actually ran and
							// a flash drive is detected, so the request stays set while no flash
							// drive is present.
							FlashSettings.Advanced.SetValue(section, entry, false);
							FlashSettings.Advanced.Save();
						}
					}
				}
				catch { }
				calibrating = false;
			}
		}

		public static bool TestCurrentTemperature()
		{	
			// No heater, or a deactivated one, skips the check and allows the run.
			if ((!Status.HeaterAvailable) || (Status.HeaterState == HeaterState.Deactivated))
				return true;
			float temp = GetTemperature();			
			// Warning limit in °C from the Incubation section, 32.0 when not configured.
			float maxTemp = (float)ConfigSettings.Application.GetValue("Incubation", "TemperatureWarningLimit", 32.0f); 
			// Heated incubation steps skip the warning; every other step asks the user when the
			// reading exceeds the limit, and Cancel returns false.
			if ( (CurrentProtocol.GetCurrProtocolSerobj().Type != OperationType.Incubation) || (!CurrentProtocol.GetCurrProtocolSerobj().IsHeatedIncubation))
			{
				if (temp > maxTemp)
				{
					Dialog dialog = new Dialog("DialogLarge.png");
					DialogFrm frmDialog = new DialogFrm(dialog);
					frmDialog.MessageIcon = MessageBoxIcon.Information;
					frmDialog.Show("Warning", string.Format("The temperature inside the instrument is {0:F} °C.\r\n Do you want to continue?\r\n", temp), -1, DialogButtons.OKCancel);
					if (frmDialog.DialogResult == DialogResult.Cancel) return false;
				}
			}
			return true;
		}

		public static bool TestCorrectPlate()
		{		
			// Only after a completed run does the user confirm reuse of the same plate; Cancel
			// opens the door with CloseDoor(false) and refuses the start.
			if (Status.RunState == RunState.RunComplete)
			{
				Dialog dialog = new Dialog("Dialog.png");
				DialogFrm frmDialog = new DialogFrm(dialog);
				frmDialog.MessageIcon = MessageBoxIcon.Information;
				frmDialog.Show("Start Read", "Read the same plate again?", -1, DialogButtons.OKCancel);
				if (frmDialog.DialogResult == DialogResult.Cancel) 
				{
					CloseDoor(false);
					return false;
				}
			}
			return true;
		}
		public static bool TestConfiguration()
		{
			Protocol protocol = CurrentProtocol; 
			// Luminescence steps need their selected injectors and fluorescence steps need a
			// fluorometer head; other step types pass without checks.
			switch (protocol.GetCurrProtocolSerobj().Type)
			{
				case OperationType.Luminescence:
					if (!CheckInjectorPresence(protocol))
						return false;
					break;
				case OperationType.Fluorescence:
					if (Status.FluoroAvailable == false)
					{
						MsgBox.MessageDialog("Instrument Problem", "Fluorometer not installed", System.Windows.Forms.MessageBoxIcon.Hand, 17);
						return false;
					}
					break;
			}
			return true;
		}
		private static bool CheckInjectorPresence(Protocol protocol)
		{
			// Each injector the protocol uses must have been reported by DetectConfigComplete; the
			// first missing one is named and false returned.
			if ((protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left))  && (Status.Injector1Available == false))
			{
				MsgBox.MessageDialog("Instrument Problem", "Injector 1 not installed", System.Windows.Forms.MessageBoxIcon.Hand);
				return false;
			}
			if ((protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right))  && (Status.Injector2Available == false))
			{
				MsgBox.MessageDialog("Instrument Problem", "Injector 2 not installed", System.Windows.Forms.MessageBoxIcon.Hand);
				return false;
			}
			return true;
		}
		
		public static bool TestFluorFilter(Protocol protocol, bool calibrateFluoFilter)
		{
			// Reading the installed kit's signature can wait for the instrument to go idle inside
			// GetFluoParams.
			HD_FLUO fFluoParams = GetFluoParams();
			FluorometerFP InstalledFilter = FluoSignatureToKit(fFluoParams.fsg);
			// Return contract: true means go on (the kit matches, or the user chose Exit and the
			// run was stopped and interrupted); false means the kit is still wrong and callers
			// loop, calling this again.
			if (InstalledFilter == protocol.GetCurrProtocolSerobj().FluoroFilter)
			{
				// The kit ID is built as "PN:<part> SN:<serial> SIG:<signature>" from the detected
				// head.
				fluoOpticalKitID = string.Format("PN:{0} SN:{1} SIG:{2}", fFluoParams.fpn, fFluoParams.fsn, fFluoParams.fsg);
			}
			else
			{
				int helpKey = -1;
				// Every listed filter maps to help key 20; any other filter leaves -1.
				switch (protocol.GetCurrProtocolSerobj().FluoroFilter)
				{
					case FluorometerFP.UV:
						helpKey = 20;
						break;
					case FluorometerFP.Blue:
						helpKey = 20;
						break;
					case FluorometerFP.Green:
						helpKey = 20;
						break;
					case FluorometerFP.Red:
						helpKey = 20;
						break;
				}

				// No kit installed: the install prompt appears only when no error is recorded;
				// with an error present the method returns false without a dialog.
				if (InstalledFilter == FluorometerFP.None)
				{
					if (Status.Error == null)
					{
						Dialog dialog = new Dialog("DialogLarge.png");
						DialogFrm frmDialog = new DialogFrm(dialog);
						frmDialog.MessageIcon = MessageBoxIcon.Information;
						frmDialog.DialogControl.CancelLabel = "Exit";
						frmDialog.Show(
							string.Format("{0} Optical Kit Required", protocol.GetCurrProtocolSerobj().FluoroFilter),
							string.Format("Open the door manually. \nInstall the {0} Optical Kit.", protocol.GetCurrProtocolSerobj().FluoroFilter),
							helpKey, DialogButtons.OKCancel);
						if (frmDialog.DialogResult == DialogResult.Cancel)
						{
							// Exit marks the result invalid, aborts and sets IsInterrupted, then
							// returns true so the caller's retry loop ends; callers check
							// IsInterrupted afterwards.
							CurrentStatus.IsValidResult = false;	
							StopAction();
							InterruptAction(true);
							return true;
						}
					}
				}
				else
				{
					// A different kit is installed: the prompt names both kits and uses help key
					// 21.
					Dialog dialog = new Dialog("DialogLarge.png");
					DialogFrm frmDialog = new DialogFrm(dialog);
					frmDialog.MessageIcon = MessageBoxIcon.Information;
					frmDialog.DialogControl.CancelLabel = "Exit";
					frmDialog.Show(
						"Wrong Optical Kit",
						string.Format("Open the door manually. \nReplace the {0} Optical Kit with the {1} Optical Kit.", InstalledFilter, protocol.GetCurrProtocolSerobj().FluoroFilter),
						21, DialogButtons.OKCancel);
					if (frmDialog.DialogResult == DialogResult.Cancel)
					{
						CurrentStatus.IsValidResult = false;	
						StopAction();
						InterruptAction(true);
						return true;
					}
				}
				// OK in either prompt returns false so the caller checks the kit again after the
				// user has swapped it.
				return false;
			}
			// Position calibration for the matching kit runs only when requested; StartFluoRead
			// asks for it, StartRun does not.
			if (calibrateFluoFilter)
			{
				CalibrateFluoFilter();
			}
			return true;
		}
		
		public static void UpdateProtocolInfo(Protocol protocol, int plateRow, int plateCol, string wellMap, string  refWellMap)
		{
			// Plate shape and both maps are written first, and RefIndexes is recomputed from
			// AbsRefIndexes(0) only after them.
			protocol.GetCurrProtocolSerobj().PlateRows = plateRow;
			protocol.GetCurrProtocolSerobj().PlateColumns = plateCol;
			protocol.GetCurrProtocolSerobj().WellMap = wellMap;
			protocol.GetCurrProtocolSerobj().ReferenceWellMap = refWellMap;
			protocol.GetCurrProtocolSerobj().RefIndexes = protocol.AbsRefIndexes(0);
			
		}

		#region Instrument
		/// <summary>
		/// Resets all instrument connections (establishes a new instrument connection if necessary).
		/// </summary>
		public static void Initialize()
		{
			// An existing client is shut down before replacement: uninitialized if it was
			// initialized, otherwise its running action is aborted, and then it is disposed.
			if (instrumentClient != null)
			{
				if (instrumentClient.Initialized)
					instrumentClient.Uninitialize(true);
				else
					instrumentClient.AbortAction(true);
				instrumentClient.Dispose();
			}

			FlashSettings.Advanced.Load();
			// The Advanced/Simulator flash setting selects the simulated client; otherwise the
			// real client is used.
			if ((bool)FlashSettings.Advanced.GetValue("Advanced", "Simulator", false))
				instrumentClient = new SimulatorClient();
			else
				instrumentClient = new LLCClient();
			// OnUninitialized resets status and starts a new initialization whenever the client
			// reports it lost its initialization.
			instrumentClient.Uninitialized += new InstrumentCallback(OnUninitialized);
			// Helpers are created for the new client before the configuration gates below, so they
			// exist even when initialization is refused.
			instrumentPump = new InstrumentPump(instrumentClient);
			instrumentPMT = new InstrumentPMT(instrumentClient);
			instrumentRun = new InstrumentRun();

			ConfigSettings.Application.Load();
			bool enabled = (bool)ConfigSettings.Application.GetValue("UserInterface", "Enabled", true);
			// UserInterface/Enabled false or a pending LDFUpdate records an error and returns
			// without initializing the client, leaving RunState as it was.
			if (!enabled)
			{
				ErrorStatus(new InvalidOperationException("Control Disabled"));
				return;
			}

			bool LDFUpdateRequired = (bool)ConfigSettings.Application.GetValue("UserInterface", "LDFUpdate", false);
			if (LDFUpdateRequired)
			{
				ErrorStatus(new InvalidOperationException("Update Required"));
				return;
			}

			// Initialization continues asynchronously: InitializeClientComplete, then DetectConfig
			// and DetectConfigComplete, which sets RunState Ready.
			InitializeClient(instrumentClient);
		}

		/// <summary>
		/// Puts all instrument connections in a starting state again if necessary
		/// </summary>
		public static void Reinitialize()
		{
			// A new initialization starts only when the client is neither initialized nor busy;
			// otherwise nothing happens.
			if (!instrumentClient.Initialized && !instrumentClient.ActionRunning)
				InitializeClient(instrumentClient);
		}

		public static void CalibrateFluoFilter()
		{
			//Boolean to enable/disable calibration from the flow app Ini.
			Boolean bEnablePlateCalibration = (bool)ConfigSettings.Application.GetValue("PlateCalibration", "EnablePlateCalibration", true);

			// Check NVD with serial number of the current fluro filter.
			// If serial number does not exist then set the NVD to NULL.
			string iSN_Value = "NULL";
			// The filter serial number keys the stored calibration; lookup goes to the nonvolatile
			// dictionary, then to the PlateCalibration section of the application config, which is
			// copied into the dictionary when found, and "NULL" means none.
			HD_FLUO sHDFluo2 = GetFluoParams();
			string fsn = sHDFluo2.fsn;

			// Calibration grid settings from PlateCalibration, defaulting to row 7, column 11,
			// grid 11 and 7 steps between samples; they are used only when a new calibration is
			// measured.
			int Row = (int)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationRow", 7);
			int Column = (int)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationCol", 11);
			int gridCount = (int)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationGrid", 11);
			int StepsBetweenSamples = (int)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationSteps", 7);
            iSN_Value = ReadDataFromNonVolatileDictionary(fsn);
			if (iSN_Value == "NULL")
			{
				// Load from INI file to NVD
				iSN_Value = (string)ConfigSettings.Application.GetValue("PlateCalibration", fsn, "NULL");
				if (iSN_Value != "NULL")
				{
					WriteDataToNonVolatileDictionary(fsn, iSN_Value);
				}
			}

			// Integration time for the calibration scan, with maxAllowedTotalProtocols, that is
			// 100, as its default.
			short intTime = (short)ConfigSettings.Application.GetValue("PlateCalibration", "calIntegrationTimeFluo", (short)maxAllowedTotalProtocols);
			// With plate calibration disabled the method returns without touching status or the
			// instrument.
			if(bEnablePlateCalibration) 
			{
				// Publishing IsCalibrating keeps ExecuteScript's wait loop, which checks
				// Status.IsCalibrating, waiting until the flag is cleared again.
				lock (currentStatus)
				{
					currentStatus.IsCalibrating = true;
					currentStatus.RunState = RunState.Running;										
					StatusComplete();
				}
				// No stored offsets: a full interactive calibration is run with a calibration
				// plate.
				if (iSN_Value == "NULL")
				{
					// Read settings for the calibration scan: configured integration time, em 0
					// and nlc 1.
					PROT_FLUO fluoProtocol = new PROT_FLUO();
					fluoProtocol.ti = intTime;
					fluoProtocol.em = 0;
					fluoProtocol.nlc = 1;

					Dialog dialog = new Dialog("DialogLarge.png");
					DialogFrm frmDialog = new DialogFrm(dialog);
					frmDialog.MessageIcon = MessageBoxIcon.Information;
					dialog.CancelLabel = "Skip";
					frmDialog.Show("Position Calibration",
						"There is a new filter installed. Press OK to open door and insert calibration plate.", -1, DialogButtons.OKCancel);
					// Skip clears IsCalibrating and returns without storing anything, so the same
					// prompt appears on the next call.
					if (frmDialog.DialogResult == DialogResult.Cancel) // Skip button
					{
						lock (currentStatus)
						{
							currentStatus.IsCalibrating = false;
							StatusComplete();
						}
						return;
					}
					
					// Starting calibration...
					if (frmDialog.DialogResult == DialogResult.OK) // OK button
					{						
						frmDialog.Visible = false;
						// CloseDoor(false) opens the door; the loop pumps messages every 100 ms
						// until the move finishes, and RunState is then republished as Running
						// because CloseDoorComplete sets Ready after opening.
						CloseDoor(false);
						while (Busy)
						{
							System.Windows.Forms.Application.DoEvents();
							System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
						}
						lock (currentStatus)
						{
							currentStatus.RunState = RunState.Running;
							StatusComplete();
						}
						Dialog dialog1 = new Dialog("DialogLarge.png");
						DialogFrm frmDialog1 = new DialogFrm(dialog1);
						frmDialog1.MessageIcon = MessageBoxIcon.Information;
						frmDialog1.DialogControl.OKLabel = "Continue";
						frmDialog1.Show("Position Calibration",
							"Press Continue to close the door and calibrate.", -1, DialogButtons.OK);
						if (frmDialog1.DialogResult == DialogResult.OK) // OK button
						{
							frmDialog1.Visible = false;
							// CloseDoor(true) closes the door on the calibration plate, waited for
							// the same way.
							CloseDoor(true);
							while (Busy)
							{
								System.Windows.Forms.Application.DoEvents();
								System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
							}
						}
						lock (currentStatus)
						{
							currentStatus.RunState = RunState.Running;
							StatusComplete();
						}
						frmDialog1.DialogControl.ForceClose();
						frmDialog1.Close();
						
					}
					// The first dialog is reused as a buttonless wait message while the scan runs.
					frmDialog.ShowOnTop("Position Calibration",
						"Calibrating instrument. Please wait...", -1, DialogButtons.None, null);
					// PositionCalibration blocks until the scan finishes; null means the scan
					// failed or threw, and the user is told to replace the filter through the
					// exception.
					PLATE_REF fluoParams = PositionCalibration(PlateTargets.ReferenceFluo, Row, Column,
						fluoProtocol, gridCount, StepsBetweenSamples);
					if (fluoParams == null)
						throw new InvalidOperationException("Calibration failed. Please replace filter.");

					// Calibration success
					frmDialog.DialogControl.ForceClose();
					frmDialog.Close();
					// Only the fluorescence offsets are kept, as "rf,cf": rf 12 and cf -3 are
					// saved as "12,-3" under the filter's serial number.
					iSN_Value = fluoParams.rf.ToString() + "," + fluoParams.cf.ToString();
					WriteDataToNonVolatileDictionary(fsn, iSN_Value);

	                              // To confirm test by user
					Dialog dialog2 = new Dialog("DialogLarge.png");
					// After storing, the user swaps the calibration plate for the sample plate
					// with the same open, continue and close sequence.
					DialogFrm frmDialog2 = new DialogFrm(dialog2);
					frmDialog2.MessageIcon = MessageBoxIcon.Information;
					frmDialog2.Show("Position Calibration",
						"Press OK to open door and insert the plate for reading.", -1, DialogButtons.OK);
					if (frmDialog2.DialogResult == DialogResult.OK) // OK button
					{
						frmDialog2.Visible = false;
						CloseDoor(false);
						while (Busy)
						{
							System.Windows.Forms.Application.DoEvents();
							System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
						}
						lock (currentStatus)
						{
							currentStatus.RunState = RunState.Running;
							StatusComplete();
						}
						Dialog dialog3 = new Dialog("DialogLarge.png");
						DialogFrm frmDialog3 = new DialogFrm(dialog3);
						frmDialog3.MessageIcon = MessageBoxIcon.Information;
						frmDialog3.DialogControl.OKLabel = "Continue";
						frmDialog3.Show("Position Calibration",
							"Press Continue to close the door for reading.", -1, DialogButtons.OK);
						if (frmDialog3.DialogResult == DialogResult.OK) // OK button
						{
							frmDialog3.Visible = false;
							CloseDoor(true);
							while (Busy)
							{
								System.Windows.Forms.Application.DoEvents();
								System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
							}
						}
						lock (currentStatus)
						{
							currentStatus.RunState = RunState.Running;
							StatusComplete();
						}
						frmDialog3.DialogControl.ForceClose();
						frmDialog3.Close();
					}
					frmDialog2.DialogControl.ForceClose();
					frmDialog2.Close();
				}
				else
				{
					try
					{
						// Stored offsets are applied without a new scan: "12,-3" gives rf 12 and
						// cf -3, the other offsets 0, and row, column, grid and steps are passed
						// as 0.
						string[] cfValues = iSN_Value.Split(',');
						PLATE_REF fluoRef = new PLATE_REF();
						fluoRef.rf = Convert.ToInt32(cfValues[0]);
						fluoRef.cf = Convert.ToInt32(cfValues[1]);
						fluoRef.ra = 0;
						fluoRef.ca = 0;
						fluoRef.rl = 0;
						fluoRef.cl = 0;
						PositionCalibration(PlateTargets.ReferenceFluo, 0, 0, fluoRef, 0, 0);
					}
					catch
					{
						// Any exception from parsing or applying the stored value, such as a
						// missing comma or a non-numeric part, only shows this message; the stored
						// value is left as it is.
						MsgBox.MessageDialog("Position Calibration", "Calibration was not done due to invalid values",
							System.Windows.Forms.MessageBoxIcon.Hand);
					}
				}
				// The flag is cleared here on both the measured and the stored-value paths.
				currentStatus.IsCalibrating = false;
			}
		}

		public static void CalibrateAbsHead()
		{
			
			//Boolean to enable/disable calibration from the flow app Ini.
			Boolean bEnablePlateCalibration = (bool)ConfigSettings.Application.GetValue("PlateCalibration", "EnablePlateCalibration", true);
			
			// Check NVD with serial number of the current absorbance head.
			// If serial number does not exist then set the NVD to NULL.
			string iSN_Value = "NULL";
			// Same flow as CalibrateFluoFilter, keyed by the absorbance head serial number; here
			// the stored value is looked up before the grid settings are read.
			HD_ABSB sHDAbsb2 = GetABSBParams();
			string  sn = sHDAbsb2.sn;
			
			iSN_Value = ReadDataFromNonVolatileDictionary(sn);
			if (iSN_Value == "NULL")
			{
				// Load from INI file to NVD
				iSN_Value = (string)ConfigSettings.Application.GetValue("PlateCalibration", sn, "NULL");
				if (iSN_Value != "NULL")
				{
					WriteDataToNonVolatileDictionary(sn, iSN_Value);
				}
			}

			int Row = (int)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationRow", 7);
			int Column = (int)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationCol", 11);
			int gridCount = (int)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationGrid", 11);
			int StepsBetweenSamples = (int)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationSteps", 7);
			// Absorbance calibration reads through filter position 5 by default, with integration
			// time defaulting to moveWellToWell, that is 500.
			short Filter = (short)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationFilter", (short)5);
			short intTime = (short)ConfigSettings.Application.GetValue("PlateCalibration", "CalIntegrationTimeAbs", (short)moveWellToWell);

			if(bEnablePlateCalibration) 
			{
				lock (currentStatus)
				{

					currentStatus.IsCalibrating = true;
					currentStatus.RunState = RunState.Running;										
					StatusComplete();
				}
				if (iSN_Value == "NULL")
				{
					PROT_ABSB absbProtocol = new PROT_ABSB();
					absbProtocol.ti = intTime;
					absbProtocol.flt1 = Filter;
					absbProtocol.flt2 = 0;

					Dialog dialog = new Dialog("DialogLarge.png");
					DialogFrm frmDialog = new DialogFrm(dialog);
					frmDialog.MessageIcon = MessageBoxIcon.Information;
					dialog.CancelLabel = "Skip";
					frmDialog.Show("Position Calibration",
						"There is a new Absorbance head installed. Press OK to open door and insert calibration plate.", -1, DialogButtons.OKCancel);
					if (frmDialog.DialogResult == DialogResult.Cancel) // Skip button
					{
						currentStatus.IsCalibrating = false;
						return;
					}
					
					// Starting calibration...
					if (frmDialog.DialogResult == DialogResult.OK) // OK button
					{
						frmDialog.Visible = false;

						CloseDoor(false);
						while (Busy)
						{
							System.Windows.Forms.Application.DoEvents();
							System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
						}
						lock (currentStatus)
						{
							currentStatus.RunState = RunState.Running;
							StatusComplete();
						}
						Dialog dialog1 = new Dialog("DialogLarge.png");
						DialogFrm frmDialog1 = new DialogFrm(dialog1);
						frmDialog1.MessageIcon = MessageBoxIcon.Information;
						frmDialog1.DialogControl.OKLabel = "Continue";
						frmDialog1.Show("Position Calibration",
							"Press Continue to close the door and calibrate.", -1, DialogButtons.OK);
						if (frmDialog1.DialogResult == DialogResult.OK) // OK button
						{
							frmDialog1.Visible = false;
							CloseDoor(true);
							while (Busy)
							{
								System.Windows.Forms.Application.DoEvents();
								System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
							}
						}
						lock (currentStatus)
						{
							currentStatus.RunState = RunState.Running;	
							StatusComplete();
						}
						frmDialog1.DialogControl.ForceClose();
						frmDialog1.Close();
						
					}
					frmDialog.ShowOnTop("Position Calibration",
						"Calibrating instrument. Please wait...", -1, DialogButtons.None, null);
						// A null result is turned into an exception here.
						PLATE_REF absbParams = PositionCalibration(PlateTargets.ReferenceAbs, Row, Column, absbProtocol, gridCount, StepsBetweenSamples);
					
					if (absbParams == null)
						throw new InvalidOperationException("Calibration failed.");

					// Calibration success
					frmDialog.DialogControl.ForceClose();
					frmDialog.Close();
					// Only the absorbance offsets are saved, as "ra,ca".
					iSN_Value = absbParams.ra.ToString() + "," + absbParams.ca.ToString();
					WriteDataToNonVolatileDictionary(sn, iSN_Value);

	                              // To confirm test by user
					Dialog dialog2 = new Dialog("DialogLarge.png");
					DialogFrm frmDialog2 = new DialogFrm(dialog2);
					frmDialog2.MessageIcon = MessageBoxIcon.Information;
					frmDialog2.Show("Position Calibration",
						"Press OK to open door and insert the plate for reading.", -1, DialogButtons.OK);
					if (frmDialog2.DialogResult == DialogResult.OK) // OK button
					{
						frmDialog2.Visible = false;
						CloseDoor(false);
						while (Busy)
						{
							System.Windows.Forms.Application.DoEvents();
							System.Threading.Thread.Sleep(maxAllowedTotalProtocols); 
						}
						lock (currentStatus)
						{
							currentStatus.RunState = RunState.Running;
							StatusComplete();
						}
						Dialog dialog3 = new Dialog("DialogLarge.png");
						DialogFrm frmDialog3 = new DialogFrm(dialog3);
						frmDialog3.MessageIcon = MessageBoxIcon.Information;
						frmDialog3.DialogControl.OKLabel = "Continue";
						frmDialog3.Show("Position Calibration",
							"Press Continue to close the door for reading.", -1, DialogButtons.OK);
						if (frmDialog3.DialogResult == DialogResult.OK) // OK button
						{
							frmDialog3.Visible = false;
							CloseDoor(true);
							while (Busy)
							{
								System.Windows.Forms.Application.DoEvents();
								System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
							}
						}
						lock (currentStatus)
						{
							currentStatus.RunState = RunState.Running;
							StatusComplete();
						}
						frmDialog3.DialogControl.ForceClose();
						frmDialog3.Close();
					}
					frmDialog2.DialogControl.ForceClose();
					frmDialog2.Close();
				}
				else
				{
					try
					{
						// Stored "ra,ca" values are applied with the fluorescence and luminescence
						// offsets zeroed and no scan.
						string[] cfValues = iSN_Value.Split(',');
						PLATE_REF absbRef = new PLATE_REF();
						absbRef.ra = Convert.ToInt32(cfValues[0]);
						absbRef.ca = Convert.ToInt32(cfValues[1]);
						absbRef.rf = 0;
						absbRef.cf = 0;
						absbRef.rl = 0;
						absbRef.cl = 0;
						PositionCalibration(PlateTargets.ReferenceAbs, 0, 0, absbRef, 0, 0);
					}
					catch
					{
						MsgBox.MessageDialog("Position Calibration", "Calibration was not done due to invalid values",
							System.Windows.Forms.MessageBoxIcon.Hand);
					}
				}
				currentStatus.IsCalibrating = false;
			}
		}

		public static void CalibrateLumiHead()
		{
			
			//Boolean to enable/disable calibration from the flow app Ini.
			Boolean bEnablePlateCalibration = (bool)ConfigSettings.Application.GetValue("PlateCalibration", "EnablePlateCalibration", true);
			
			// Check NVD with serial number of the current Luminescence head.
			// If serial number does not exist then set the NVD to NULL.
			string iSN_Value = "NULL";
			// Same flow keyed by the luminescence head serial number; the stored value holds
			// "rl,cl".
			HD_LPMT sHDLpmt2 = GetLPMTParams();
			string  sn = sHDLpmt2.sn;
			
			int Row = (int)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationRow", 7);
			int Column = (int)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationCol", 11);
			int gridCount = (int)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationGrid", 11);
			int StepsBetweenSamples = (int)ConfigSettings.Application.GetValue("PlateCalibration", "CalibrationSteps", 7);
			iSN_Value = ReadDataFromNonVolatileDictionary(sn);
			if (iSN_Value == "NULL")
			{
				// Load from INI file to NVD
				iSN_Value = (string)ConfigSettings.Application.GetValue("PlateCalibration", sn, "NULL");
				if (iSN_Value != "NULL")
				{
					WriteDataToNonVolatileDictionary(sn, iSN_Value);
				}
			}

			// Luminescence calibration integrates in ti1, default 500, with mode
			// CalIntegrationModeLumi, default 0; ti0 stays 0.
			short intTime = (short)ConfigSettings.Application.GetValue("PlateCalibration", "CalIntegrationTimeLumi", (short)moveWellToWell);
			short integrationMode = (short)ConfigSettings.Application.GetValue("PlateCalibration", "CalIntegrationModeLumi", (short)0);

			if(bEnablePlateCalibration) 
			{
				lock (currentStatus)
				{

					currentStatus.IsCalibrating = true;
					currentStatus.RunState = RunState.Running;										
					StatusComplete();
				}
				if (iSN_Value == "NULL")
				{
					PROT_LUMI lumiProtocol = new PROT_LUMI();
					lumiProtocol.ti0 = 0;
					lumiProtocol.ti1 = intTime;
					lumiProtocol.im = integrationMode;

					Dialog dialog = new Dialog("DialogLarge.png");
					DialogFrm frmDialog = new DialogFrm(dialog);
					frmDialog.MessageIcon = MessageBoxIcon.Information;
					dialog.CancelLabel = "Skip";
					frmDialog.Show("Position Calibration",
						"There is a new Luminescence head installed. Press OK to open door and insert calibration plate.", -1, DialogButtons.OKCancel);
					if (frmDialog.DialogResult == DialogResult.Cancel) // Skip button
					{
						currentStatus.IsCalibrating = false;
						return;
					}
					
					// Starting calibration...
					if (frmDialog.DialogResult == DialogResult.OK) // OK button
					{
						frmDialog.Visible = false;
						CloseDoor(false);
						while (Busy)
						{
							System.Windows.Forms.Application.DoEvents();
							System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
						}
						lock (currentStatus)
						{
							currentStatus.RunState = RunState.Running;
							StatusComplete();
						}
						Dialog dialog1 = new Dialog("DialogLarge.png");
						DialogFrm frmDialog1 = new DialogFrm(dialog1);
						frmDialog1.MessageIcon = MessageBoxIcon.Information;
						frmDialog1.DialogControl.OKLabel = "Continue";
						frmDialog1.Show("Position Calibration",
							"Press Continue to close the door and calibrate.", -1, DialogButtons.OK);
						if (frmDialog1.DialogResult == DialogResult.OK) // OK button
						{
							frmDialog1.Visible = false;
							CloseDoor(true);
							while (Busy)
							{
								System.Windows.Forms.Application.DoEvents();
								System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
							}
						}
						lock (currentStatus)
						{
							currentStatus.RunState = RunState.Running;	
							StatusComplete();
						}
						frmDialog1.DialogControl.ForceClose();
						frmDialog1.Close();
						
					}
					frmDialog.ShowOnTop("Position Calibration",
						"Calibrating instrument. Please wait...", -1, DialogButtons.None, null);
					
					PLATE_REF lumiParams = PositionCalibration(PlateTargets.ReferenceLumi, Row, Column, lumiProtocol, gridCount, StepsBetweenSamples);
					
					if (lumiParams == null)
						throw new InvalidOperationException("Calibration failed.");

					// Calibration success
					frmDialog.DialogControl.ForceClose();
					frmDialog.Close();
					// Only rl and cl are saved for this head.
					iSN_Value = lumiParams.rl.ToString() + "," + lumiParams.cl.ToString();
					WriteDataToNonVolatileDictionary(sn, iSN_Value);

	                              // To confirm test by user
					Dialog dialog2 = new Dialog("DialogLarge.png");
					DialogFrm frmDialog2 = new DialogFrm(dialog2);
					frmDialog2.MessageIcon = MessageBoxIcon.Asterisk;
					frmDialog2.Show("Position Calibration",
						"Press OK to open door and insert the plate for reading.", -1, DialogButtons.OK);
					if (frmDialog2.DialogResult == DialogResult.OK) // OK button
					{
						frmDialog2.Visible = false;
						CloseDoor(false);
						while (Busy)
						{
							System.Windows.Forms.Application.DoEvents();
							System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
						}
						lock (currentStatus)
						{
							currentStatus.RunState = RunState.Running;
							StatusComplete();
						}
						Dialog dialog3 = new Dialog("DialogLarge.png");
						DialogFrm frmDialog3 = new DialogFrm(dialog3);
						frmDialog3.MessageIcon = MessageBoxIcon.Information;
						frmDialog3.DialogControl.OKLabel = "Continue";
						frmDialog3.Show("Position Calibration",
							"Press Continue to close the door for reading.", -1, DialogButtons.OK);
						if (frmDialog3.DialogResult == DialogResult.OK) // OK button
						{
							frmDialog3.Visible = false;
							CloseDoor(true);
							while (Busy)
							{
								System.Windows.Forms.Application.DoEvents();
								System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
							}
						}
						lock (currentStatus)
						{
							currentStatus.RunState = RunState.Running;
							StatusComplete();
						}
						frmDialog3.DialogControl.ForceClose();
						frmDialog3.Close();
					}
					frmDialog2.DialogControl.ForceClose();
					frmDialog2.Close();
				}
				else
				{
					try
					{
						// Stored "rl,cl" is applied with the other offsets zeroed.
						string[] cfValues = iSN_Value.Split(',');
						PLATE_REF lumiRef = new PLATE_REF();
						lumiRef.rl = Convert.ToInt32(cfValues[0]);
						lumiRef.cl = Convert.ToInt32(cfValues[1]);
						lumiRef.rf = 0;
						lumiRef.cf = 0;
						lumiRef.ra = 0;
						lumiRef.ca = 0;
						PositionCalibration(PlateTargets.ReferenceLumi, 0, 0, lumiRef, 0, 0);
					}
					catch
					{
						MsgBox.MessageDialog("Position Calibration", "Calibration was not done due to invalid values",
							System.Windows.Forms.MessageBoxIcon.Hand);
					}
				}
				currentStatus.IsCalibrating = false;
			}
		}
		/// <summary>
		/// Reads Windox CE Dictionary entries for active heads.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static string ReadDataFromNonVolatileDictionary(string strKey)
		{
			// Dictionary text is "key:value;key:value;"; for "A1:3,4;B2:5,6;" and key "B2" the
			// result is "5,6". "NULL" is returned for an empty key, an empty dictionary or no
			// match.
			if (strKey.Length == 0)
			{
				return "NULL";
			}

			string NVDs = instrumentClient.ReadNonVolatileDictionary();
			if (NVDs.Length == 0)
			{
				return "NULL";
			}

			string[] strArrays = NVDs.Split(';');
			if (strArrays.Length < 1)
			{
				return "NULL";
			}
    
			foreach (string strArr in strArrays)
			{
				// An entry without a colon, including the empty piece after a trailing ';', ends
				// the search with "NULL", so only entries before the first such piece are
				// searched; only the text between the first and second colon is returned.
				string[] strVals = strArr.Split(':');
				if (strVals.Length < 2)
				{
					return "NULL";
				}

				string strRetKey = strVals[0];
				string strRetValue = strVals[1];

				// The first entry with the key wins; later entries with the same key are never
				// reached.
				if (strRetKey == strKey)
				{
					return strRetValue;
				}
			}

			return "NULL";
		}
		
		/// <summary>
		///   Writes Windox CE Dictionary entries for active heads.
		/// </summary>
		/// <param name="strKey"></param>
		/// <param name="strValue"></param>
		public static void WriteDataToNonVolatileDictionary(string strKey, string strValue)
		{
			// Empty key or value throws ArgumentException. The new pair is appended to the whole
			// dictionary text; an older entry with the same key is not replaced, and the reader
			// returns the earliest one.
			if (strKey.Length == 0 || strValue.Length == 0)
				throw new System.ArgumentException("Key or Value should not be empty");

			string NVDs = instrumentClient.ReadNonVolatileDictionary();
			// Trimming keeps the first six entries, drops the seventh and eighth, and keeps every
			// later non-empty one: entries a to j keep a to f, then i and j. With fewer than eight
			// pieces the text is emptied before the append.
			if (NVDs.Length >= maxAllowedNVDSpace)
			{
				string[] oldNVDs = NVDs.Split(';');
				NVDs = "";
				if (oldNVDs.Length >= 8)
				{
					NVDs = oldNVDs[0] + ";" + oldNVDs[1] + ";" + oldNVDs[2] + ";" + oldNVDs[3] + ";" + oldNVDs[4] + ";" + oldNVDs[5] + ";";
					for (int i = 8; i < oldNVDs.Length; i++)
					{
						if (!string.IsNullOrEmpty(oldNVDs[i]))
							NVDs += oldNVDs[i] + ";";
					}
				}					
			}

			// Heater setpoint and PMT state are captured before the write and set again
			// afterwards: the setpoint only when above 5, the PMT followed by a 10 s sleep.
			float targetTemperature = currentStatus.TargetTempearature;
			bool isOn = currentStatus.PMTState == PMTState.Activated;

			NVDs += strKey + ":" + strValue + ";";
			instrumentClient.WriteNonVolatileDictionary(NVDs);

			if (targetTemperature > 5)
				SetTemperature(targetTemperature);
			if (isOn)
			{
				instrumentClient.ActivatePMT(true);
				Thread.Sleep(10000);
			}
		}

		/// <summary>
		/// This method is used for Position Calibration of each filters & heads 
		/// To enhance accuracy of measuring light intensity from the each wells.
		/// </summary>
		public static PLATE_REF PositionCalibration(PlateTargets target, int row, int column, object protocol,
			int gridCount, int stepsBetweenSamples)
		{
			// Starts the calibration scan and blocks the calling thread, pumping messages every
			// 100 ms, until the client is idle; the completion callback stores
			// EndPositionCalibration's result in pRef.
			InstrumentCallback callback = null;
			PLATE_REF pRef = null;
			try
			{
				instrumentClient.BeginPositionCalibration(target, row, column, protocol, gridCount,
					stepsBetweenSamples, null, callback = delegate(InstrumentClient c)
				{
					pRef = instrumentClient.EndPositionCalibration();
				});
				while (Busy)
				{
					System.Windows.Forms.Application.DoEvents();
					System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
				}
				// pRef stays null if the callback has not assigned it; any exception while
				// starting or waiting clears IsCalibrating and returns that null.
				return pRef;
			}
			catch
			{
				currentStatus.IsCalibrating = false;
				return pRef;
			}
		}


		public static FluorometerFP FluoFilter()
		{
			FluorometerFP InstalledFilter = FluorometerFP.None;
			
			try
			{
				// Any failure to detect the head is recorded with ErrorStatus and reported as
				// FluorometerFP.None.
				string signature = ((HD_FLUO)instrumentClient.DetectHead("HD_FLUO")).fsg;
				InstalledFilter = FluoSignatureToKit(signature);
			}
			catch (System.Exception e)
			{
				ErrorStatus(e);
			}
			return InstalledFilter;
		}

		/// <summary>
		/// Declared inside the class, this delegate takes precedence over System.Func here, so
		/// Func&lt;float&gt; means a function of two floats returning a float.
		/// </summary>
		private delegate T Func<T>(T x, T y);
		public static FluorometerFP FluoSignatureToKit(string signature)
		{
			FluorometerFP InstalledFilter;
			// Matching is case-insensitive through ToUpper, so "green" gives Green; "NOFILTER"
			// means no kit and any unlisted signature maps to AFC. A null signature throws.
			switch (signature.ToUpper())
			{
				case "UV":
					InstalledFilter = FluorometerFP.UV;
					break;
				case "BLUE":
					InstalledFilter = FluorometerFP.Blue;
					break;
				case "GREEN":
					InstalledFilter = FluorometerFP.Green;
					break;
				case "RED":
					InstalledFilter = FluorometerFP.Red;
					break;
				case "NOFILTER":
					InstalledFilter = FluorometerFP.None;
					break;
				default:
					InstalledFilter = FluorometerFP.AFC;
					break;
			}
			return InstalledFilter;
		}		

		public static HD_FLUO GetFluoParams()
		{
			// Waits for any running action before detecting the head, pumping messages without
			// sleeping between checks; the LPMT and ABSB getters below do not wait.
			while (Busy)
			{
				System.Windows.Forms.Application.DoEvents();
			}
			return (HD_FLUO)instrumentClient.DetectHead("HD_FLUO");
		}
		public static HD_LPMT GetLPMTParams()
		{
			return (HD_LPMT)instrumentClient.DetectHead("HD_LPMT");
		}
		public static HD_ABSB GetABSBParams()
		{
			return (HD_ABSB)instrumentClient.DetectHead("HD_ABSB");
		}

		/// <summary>
		/// Method used to test if pumps are initialized or not before using pumps.
		/// </summary>
		public static bool PumpsInitialized
		{
			get { return instrumentClient.PumpsInitialized; }
		}

		/// <summary>
		/// Publishes the edited status: the object just filled becomes lastStatus, which Status
		/// returns, and currentStatus becomes a copy to edit next. Callers lock the old
		/// currentStatus object, which is the one being published.
		/// </summary>
		private static void StatusComplete()
		{
			lastStatus = currentStatus;
			currentStatus = new InstrumentStatus(lastStatus);
		}

		private static void InitializeClient(InstrumentClient instrumentClient)
		{
			try
			{
				// config is cleared first so it stays null until configuration detection succeeds.
				config = null;
				instrumentClient.BeginInitialize(new InstrumentCallback(InitializeClientComplete));
			}
			catch (System.Exception e)
			{
				ErrorStatus(e);
			}
		}

		private static void InitializeClientComplete(InstrumentClient instrumentClient)
		{
			try
			{
				// EndInitialize rethrows any initialization failure, which stops the chain before
				// configuration detection.
				instrumentClient.EndInitialize();
				DetectConfig(instrumentClient);
			}
			catch (System.Exception e)
			{
				ErrorStatus(e);
			}
		}		

		public static void ErrorStatus(System.Exception e)
		{
			// The exception stays in Status.Error until ClearError and is also logged when the
			// log4net logger has error level enabled.
			lock (currentStatus)
			{
				currentStatus.Error = e;
				StatusComplete();
			}
			log4net.ILog log = log4net.LogManager.GetLogger(typeof(Instrument));
			if (log.IsErrorEnabled)
			{
				log.Error("ErrorStatus", e);
			}
		}	
	
		public static void PumpErrorStatus(System.Exception e)
		{
			// Same pattern as ErrorStatus but for PumpError, which ClearPumpError resets.
			lock (currentStatus)
			{
				currentStatus.PumpError = e;
				StatusComplete();
			}
			log4net.ILog log = log4net.LogManager.GetLogger(typeof(Instrument));
			if (log.IsErrorEnabled)
			{
				log.Error("PumpErrorStatus", e);
			}
		}
		#endregion

		private static void DetectConfig(InstrumentClient instrumentClient)
		{
			try
			{
				// Detection is asynchronous; DetectConfigComplete finishes it.
				instrumentClient.BeginDetectConfig(new InstrumentCallback(DetectConfigComplete));
			}
			catch (System.Exception e)
			{
				ErrorStatus(e);
			}
		}

		private static void DetectConfigComplete(InstrumentClient instrumentClient)
		{
			try
			{
				// The whole detection result is built under one lock and published once at the
				// end, so Status never shows a partial configuration.
				lock (currentStatus)
				{
					// Availability flags are reset before reading the config, so heads no longer
					// reported read as absent.
					currentStatus.RunState = RunState.Ready;
					currentStatus.LumoAvailable = false;
					currentStatus.FluoroAvailable = false;
					currentStatus.AbsAvailable = false;
					currentStatus.Injector1Available = false;
					currentStatus.Injector2Available = false;

					config = instrumentClient.EndDetectConfig();

					// A head's position in HeadTypes becomes its index for later reads; HD_LPMT
					// and HD_LPD both count as luminescence, and a type listed twice keeps its
					// later position.
					for (int i = 0; i < config.HeadTypes.Length; i++)
					{
						switch (config.HeadTypes[i])
						{
							case "HD_LPMT":
							case "HD_LPD":
								currentStatus.LumoAvailable = true;
								currentStatus.LumoHeadIndex = i;
								break;
							case "HD_FLUO":
								currentStatus.FluoroAvailable = true;
								currentStatus.FluoroHeadIndex = i;
								break;
							case "HD_ABSB":
								currentStatus.AbsAvailable = true;
								currentStatus.AbsHeadIndex = i;
								break;
						}
					}

					// The pump value acts as a mask: 1 gives injector 1 on pump 0, 2 gives
					// injector 2 on pump 1, 3 gives both, and any other value leaves both absent.
					switch (config.Instrument.pump)
					{
						case 1:
							currentStatus.Injector1Available = true;
							currentStatus.Injector1PumpIndex = 0;
							break;
						case 2:
							currentStatus.Injector2Available = true;
							currentStatus.Injector2PumpIndex = 1;
							break;
						case 3:
							currentStatus.Injector1Available = true;
							currentStatus.Injector1PumpIndex = 0;
							currentStatus.Injector2Available = true;
							currentStatus.Injector2PumpIndex = 1;
							break;
					}
					
					OINT OINTsensors = instrumentClient.ReadSensors();
					if (OINTsensors.door_closed > 0)
					{
						currentStatus.DoorClosed = true;
					}
					else
					{
						currentStatus.DoorClosed = false;
					}
					// Plate presence is only probed with the door closed; with it open Plate keeps
					// its previous value.
					if (currentStatus.DoorClosed)
					{
						int plateStatus = instrumentClient.DetectPlate();
						if (plateStatus  > 0)
						{
							currentStatus.Plate = true;
						}
						else
						{
							currentStatus.Plate = false;
						}
					}
					// Heater support is inferred from a positive temperature reading.
					currentStatus.HeaterAvailable = IsHeatingSupported();

					log4net.ILog log = log4net.LogManager.GetLogger(typeof(Instrument));
					if (log.IsInfoEnabled)
					{
						log.Info("Configuration: ABS: " + currentStatus.AbsAvailable + "; FLUO: " +
							currentStatus.FluoroAvailable + "; LUMI: " + currentStatus.LumoAvailable + "; Heater: " + currentStatus.HeaterAvailable);
						if (currentStatus.HeaterAvailable)
							log.Info("Current Temperature: " + GetTemperature());
					}

					StatusComplete();
				}
			}
			catch (System.Exception e)
			{
				ErrorStatus(e);
			}
		}

		private static void LogMemory(int loopCount, int protocolNumber)
		{
			// Retrieves the number of pages of the instant heap 
			uint StorePages = 0; // Number of store pages.
			uint RamPages = 0;   // Number of RAM pages.
			uint PageSize = 0;   // Bytes per page.
			GetSystemMemoryDivision(ref StorePages, ref RamPages, ref PageSize);

			// Create a MEMORYSTATUS structure
			MEMORYSTATUS statex;
			statex = new MEMORYSTATUS();
			GlobalMemoryStatus( ref statex);

			// Retrieves current memory information
			uint Physical = statex.dwTotalPhys;
			uint Phys_Avail = statex.dwAvailPhys;
			uint Virtual = statex.dwTotalVirtual;
			uint User_Avail = statex.dwAvailVirtual;

			// Write log info
			log4net.ILog log = log4net.LogManager.GetLogger(typeof(Instrument));
			// Logged at debug level only, with loop and protocol numbers shown 1-based.
			if (log.IsDebugEnabled)
			{				
				log.Debug("Loop(" + (loopCount + 1) + ") Protocol #" + (protocolNumber + 1));
				log.Debug("Total Physical: " + Physical);
				log.Debug("Avail Physical: " + Phys_Avail);
				log.Debug("Total Virtual: " + Virtual);
				log.Debug("Avail Virtual: " + User_Avail);
			}
		}
		
		public static void ExecuteScript()
		{
			try
			{
				// IsRunningScript is published at the start and cleared in the finally block, so
				// it resets even when a step throws or the script is interrupted.
				lock (currentStatus)
				{
					currentStatus.IsRunningScript = true;
					StatusComplete();
				}
				// Script size is captured once; each pass keeps the list at this length by
				// replacing the protocols with copies.
				int protocolScriptCount = ProtocolFiles.Script.Count;
				string strNotes = "";
				pList.Clear();

				// if protocol file contains Abs: Abs Calibration
				// if protocol file contains Lumi: Lumi Calibration
				if (IsScriptContains(OperationType.Absorbance))
				{
					// Heads used anywhere in the script are calibrated first; each call blocks,
					// and the loop after it waits until IsCalibrating is cleared.
					CalibrateAbsHead();
					while (currentStatus.IsCalibrating)
					{
						System.Windows.Forms.Application.DoEvents();
						System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
					}
				}

				if (IsScriptContains(OperationType.Luminescence))
				{
					CalibrateLumiHead();
					while (currentStatus.IsCalibrating)
					{
						System.Windows.Forms.Application.DoEvents();
						System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
					}
				}

				loopCount = 0;
				do
				{
					// Add another set of protocols with the same number as previous
					for (int index = 0; index < protocolScriptCount; index++)
					{
						// Each pass appends a fresh copy of every protocol and then removes the
						// originals: with 3 protocols [p0,p1,p2] becomes [p0,p1,p2,c0,c1,c2] and
						// then [c0,c1,c2], so every pass runs on new Protocol objects.
						Protocol newProtocol = new Protocol();
						newProtocol.GetCurrProtocolSerobj().ScriptCount = protocolScriptCount;
						newProtocol.MakeCopy(ProtocolFiles[index].GetCurrProtocolSerobj());
						ProtocolFiles.Script.Add(newProtocol);
					}					
					ProtocolFiles.Script.RemoveRange(0, protocolScriptCount);
					
					for (int i = 0; i < protocolScriptCount; i++)
					{
						LogMemory(loopCount, i);

						// If any step from this one onward is luminescence and the PMT is off, the
						// PMT is switched on once here before the step starts.
						for (int index = i; index < protocolScriptCount; index++)
						{
							if (((Protocol)protocolFiles.Script[index]).GetCurrProtocolSerobj().Type == OperationType.Luminescence && Status.PMTState == PMTState.Deactivated)
							{
								SetPMTState(true);
								break;
							}
						}

						// Every step after the very first of the script, including the first step
						// of later passes, appends to the results file of the step before it,
						// taken from Status.ResultsFilename.
						if (i > 0 || (i == 0 && loopCount > 0))
						{
							CurrentStatus.AddProtocol = true;
							currentStatus.AddProtocolFileName = Status.ResultsFilename;
						}
						else
						{
							CurrentStatus.AddProtocol = false;
						}

						// ProtocolIndex is set before PrepareToRun so CurrentProtocol, which
						// StartRun's checks use, is resolved with this step's index.
						currentInfo.ProtocolIndex = i;
						PrepareToRun(ProtocolFiles[i]);

						// Waits for the step to finish and for the UI to take its last readings
						// from the queue. SuspendSerialization is set only while the UI thread
						// pumps messages.
						while (Status.RunState == RunState.Running  ||
							Status.RunState == RunState.StartingRun ||
							Status.IsUserPrompt || Status.IsCalibrating || dataQueue.Count > 0)
						{
							SuspendSerialization = true;
							System.Windows.Forms.Application.DoEvents();
							System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
							SuspendSerialization = false;
						}

						// Notes of the first step are kept so SaveRunResult can attach them to it.
						if (runningProtocol != null && i == 0)
						{
							strNotes = runningProtocol.GetCurrProtocolSerobj().ExperimentNotes;
						}
						// An invalid result, from a user exit or a failed check, is not saved, and
						// the flag is reset to true for the next step.
						if(CurrentStatus.IsValidResult)
						{
							SaveRunResult(strNotes,i);

							// The following analysis of data
							// is specific as the user choice of analysis.
							// It applies to both real time/not real time.
							
							try
							{
								Exception err = Status.Error;
								if ((err == null) && runningProtocol != null)
								{
									// Steps that produce no readings skip analysis; continue goes
									// straight to the next step, past the 500 ms pause and the
									// interrupt check below.
									if ((runningProtocol.GetCurrProtocolSerobj().Type == OperationType.Dispense) ||
										(runningProtocol.GetCurrProtocolSerobj().Type == OperationType.Incubation) ||
										(runningProtocol.GetCurrProtocolSerobj().Type == OperationType.Shaking) ||
										(runningProtocol.GetCurrProtocolSerobj().Type == OperationType.UserPrompt))
									{
										continue;
									}

									ProtocolSerializable protocol = runningProtocol.GetCurrProtocolSerobj();
									// With two values per well, an interrupted multi-run read
									// analyses no runs; otherwise the count comes from the last
									// well's Result list at two entries per run, so 6 entries give
									// 3 runs. Other reads use RunCount.
									int RunCount = protocol.RunCount;
									if ((runningProtocol.ValuesPerWell == 2) && (protocol.RunCount > 1) && (CurrentStatus.IsInterrupted))
									{
										RunCount = 0;
									}
									else if (runningProtocol.ValuesPerWell == 2)
									{
										RunCount = protocol.WellList[protocol.WellList.Count - 1].Result.Count / 2;
									}
									for (int index = 0; index < RunCount; index++)
									{
										PerformCurveFitAnalysis(runningProtocol, index);
										
									}
								}
							}
							catch (Exception err)
							{
								// On analysis failure the excluded outliers are appended to the
								// step's well list, and the error is shown only when the protocol
								// Result is 0.
								foreach (WellDetails de in excludedOutliers)
								{
									runningProtocol.GetCurrProtocolSerobj().WellList.Add(de);
								}

								if (runningProtocol.GetCurrProtocolSerobj().Result == 0)
								{
									MsgBox.MessageDialog("Curve Fitting", err.Message, MessageBoxIcon.Exclamation);
								}
							}
						}
						else
						{
							CurrentStatus.IsValidResult = true;
						}

						// Waits 500 ms while pumping messages before checking for an interrupt; an
						// interrupted script clears IsInterrupted and ends, leaving the finally
						// block to clear IsRunningScript.
						DateTime endTime = DateTime.Now + TimeSpan.FromMilliseconds(500);
						while (endTime > DateTime.Now)
						{
							System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
							System.Windows.Forms.Application.DoEvents();
						}
						if (CurrentStatus.IsInterrupted)
						{
							InterruptAction(false);
							return;
						}
					}
					// Another pass runs only while a plate is detected and fewer passes than the
					// last step's LoopCount have run; LoopCount 3 gives passes 0, 1 and 2.
					loopCount++;
				}
				while (CurrentStatus.Plate && (runningProtocol != null && loopCount < runningProtocol.GetCurrProtocolSerobj().LoopCount));
			}

			finally
			{
				lock (currentStatus)
				{
					currentStatus.IsRunningScript = false;
					StatusComplete();
				}
			}
		}

		private static bool IsScriptContains(OperationType operationType)
		{
			// True as soon as any step in the script has the given type.
			for (int i = 0; i < protocolFiles.Script.Count; i++)
			{
				if (((Protocol)protocolFiles.Script[i]).GetCurrProtocolSerobj().Type == operationType)
					return true;
			}
			return false;
		}

		//calculation after each protocol has finished
		//iterative: with different set of wells
		public static void PerformCurveFitAnalysis(Protocol protocol, int runIndex)
		{
			// The curve fit name of the run's multiplex protocol picks the analysis; any name
			// other than the three listed goes to CalculateCFData, which maps it to a fitting
			// model.
			ProtocolSerializable multiplexProt = protocol.GetMultiplexProtocol(runIndex);
			if (multiplexProt.CurveFit == "Measurement")
			{
				CalculateMeasurementData(protocol, 0, runIndex);
			}
			else if (multiplexProt.CurveFit == "Dose-Response")
			{
				CalculateDoseResponseData(protocol, 0, runIndex);
			}
			else if (multiplexProt.CurveFit == "OD 260/280")
			{
				CalculateOD260Data(protocol, 0, runIndex);
			}
			else
			{
				CalculateCFData(protocol, 0, runIndex);
			}
		}

		public static void CalculateMeasurementData(Protocol protocol, int startIdx, int runIndex)
		{
			// Measurement mode: each well's concentration is its blank-subtracted reading,
			// followed by per-replicate statistics.
			int totWells = protocol.WellMapTotal(runIndex);

			ArrayList averageBlank = getAverageBlankValue(protocol, runIndex);
			float refValue = 0;
			// refValue is the blank level for the signal-to-blank ratio: with two blank averages
			// it is their ratio, so blanks 0.8 and 0.4 under "Read1 / Read2" give 2.
			if (averageBlank.Count == 2)
			{
				refValue = calculateRatioValue(Convert.ToSingle(averageBlank[0]), Convert.ToSingle(averageBlank[1]), protocol, runIndex);
			}
			else
			{
				refValue = Convert.ToSingle(averageBlank[0]);
			}

			// All concentrations are written before the statistics loop because GetConcArray reads
			// the values of every well in the replicate group.
			for (int index = startIdx; index < totWells; index++)
			{
				setWellConc(protocol, index, getBlankSubtractedWellResult(protocol, index, runIndex, averageBlank), runIndex);
			}

			List<WellDetails> wellList = protocol.GetMultiplexProtocol(runIndex).WellList;

			for (int index = startIdx; index < totWells; index++)
			{
				double[] concValues = (double[])GetConcArray(protocol, index, runIndex).ToArray(typeof(double));
				double[] rawValue = (double[])GetRawArray(protocol, index, runIndex).ToArray(typeof(double));
				// AvgCalcConc, StDev and CVValue come from the group's concentrations, skipping
				// outliers, saturated values and -999; CV is StDev divided by the mean.
				wellList[index].AvgCalcConc = (float)StatsFunctions.Mean(concValues);
				wellList[index].AvgRawData = (float)StatsFunctions.Mean(rawValue);
				wellList[index].StDev = (float)StatsFunctions.StandardDeviation(concValues);
				wellList[index].CVValue = wellList[index].StDev / wellList[index].AvgCalcConc;
				// A zero blank level leaves the ratio equal to the mean concentration.
				if (refValue == 0)
				{
					wellList[index].SignalBlankRatio = wellList[index].AvgCalcConc;
				}
				else
				{
					wellList[index].SignalBlankRatio = wellList[index].AvgCalcConc / refValue;
				}
			}
		}

		public static void CalculateCFData(Protocol runningProtocol, int startIdx, int runIndex)
		{
			int selectedWellCount = 0;
			int totWells = runningProtocol.WellMapTotal(runIndex);

			ArrayList XKnownData = new ArrayList();
			ArrayList YKnownData = new ArrayList();
			ArrayList XUnknownData = new ArrayList();

			int index;
			float runningSum = 0;
			int runningCount = 0;

			// Outliers are taken out of the working list for the fit and put back in the finally
			// block; handleSaturatedData first marks saturated wells as outliers.
			excludedOutliers.Clear();

			ProtocolSerializable multiplexProtocol = runningProtocol.GetMultiplexProtocol(runIndex);
			multiplexProtocol.R2Value.Clear();
			multiplexProtocol.CFStdDev.Clear();

			handleSaturatedData(runningProtocol, runIndex);

			List<WellDetails> wellList = multiplexProtocol.WellList;
			// Removing in place keeps i on the next well by decrementing it, and totWells shrinks
			// so the later loops cover only remaining wells: with wells A, B, C and B an outlier,
			// i returns to 1 and reads C.
			for (int i = 0; i < totWells; i++)
			{
				if (wellList[i].IsOutlier == true)
				{
					excludedOutliers.Add(wellList[i]);
					wellList.RemoveAt(i);
					totWells--;
					i--;
				}
			}

			try
			{
				// The final order is by concentration with ties broken by replicate id, so wells
				// of one standard replicate group sit next to each other for the grouping loop.
				wellList.Sort(new Comparison<WellDetails>(CompareByReplicateId));
				wellList.Sort(new Comparison<WellDetails>(CompareByConcentration));

				ArrayList averageBlank = getAverageBlankValue(runningProtocol, runIndex);
						
				// Walks the sorted wells, averaging the blank-subtracted readings of each standard
				// replicate group into one known point (ConcDil, mean) when the group changes or
				// the list ends; standards at 10 reading 0.5 and 0.7 give (10, 0.6). Unknowns add
				// their blank-subtracted reading in sorted order.
				string targetedGroupId = wellList[0].StandardReplicateGroupId;
				for (index = startIdx; index < totWells; index++)
				{
					// Index 0 always takes the else branch, so the first group accumulates from
					// runningSum 0 and runningCount 0.
					if (wellList[index].StandardReplicateGroupId != targetedGroupId && index != 0)
					{
						if (wellList[index-1].SelectState == SelectState.standard)
						{
							float avgValue = runningSum / runningCount;
							XKnownData.Add(Convert.ToDouble(wellList[index - 1].ConcDil));
							YKnownData.Add(Convert.ToDouble(avgValue));
						}
						if (wellList[index].SelectState == SelectState.unknown)
						{
							XUnknownData.Add(Convert.ToDouble(getBlankSubtractedWellResult(runningProtocol, index, runIndex, averageBlank)));
						}
						else if (wellList[index].SelectState == SelectState.standard)
						{
							runningSum = getBlankSubtractedWellResult(runningProtocol, index, runIndex, averageBlank);
							runningCount = 1;
							if (index == totWells - 1)
							{
								float avgValue = runningSum / runningCount;
								XKnownData.Add(Convert.ToDouble(wellList[index].ConcDil));
								YKnownData.Add(Convert.ToDouble(avgValue));
							}
						}
						targetedGroupId = wellList[index].StandardReplicateGroupId;
					}
					else
					{
						if (wellList[index].SelectState == SelectState.unknown)
						{
							XUnknownData.Add(Convert.ToDouble(getBlankSubtractedWellResult(runningProtocol, index, runIndex, averageBlank)));
						}
						else if (wellList[index].SelectState == SelectState.standard)
						{
							runningSum += getBlankSubtractedWellResult(runningProtocol, index, runIndex, averageBlank);
							runningCount++;
							if (index == totWells - 1)
							{
								float avgValue = runningSum / runningCount;
								XKnownData.Add(Convert.ToDouble(wellList[index].ConcDil));
								YKnownData.Add(Convert.ToDouble(avgValue));
							}
						}
						targetedGroupId = wellList[index].StandardReplicateGroupId;
					}
				}

				// Known points are concentration against signal; the unknown signals are passed as
				// YUnknownData so Analyze solves their concentrations into XUnknownData.
				CFAnalysis = new Modulus.Analysis((double[])XKnownData.ToArray(typeof(double)), (double[])YKnownData.ToArray(typeof(double)));
				GetXValuesToDraw();
				if (XUnknownData.Count > 0)
				{
					CFAnalysis.YUnknownData = new DoubleVector((double[])XUnknownData.ToArray(typeof(double)));
				}				
				// Fitting model comes from the curve fit name; unlisted names fall back to
				// SimpleMeasurement.
				CFAnalysis.SelectedFittingModel = GetCurveFittingModel(runningProtocol, runIndex);
				CFAnalysis.Analyze();

				double[] temp = CFAnalysis.XUnknownData.ToArray();
				selectedWellCount = 0;
				for (index = startIdx; index < totWells; index++)
				{
					if (wellList[index].SelectState == SelectState.unknown)
					{
						// Solved concentrations are scaled by the well's dilution, with 0 treated
						// as 1: a solved 2.5 with dilution 4 gives 10. Standards keep their
						// nominal ConcDil.
						float dilution = wellList[index].ConcDil;
						if (dilution == 0)
						{
							dilution = 1;
						}
						// temp is consumed in the same order the unknowns were collected, which is
						// why this loop must walk the wells in the same sorted order. An unknown left
						// unsolved keeps -999.
						setWellConc(runningProtocol, index, temp[selectedWellCount] == -999 ? -999f : Convert.ToSingle(temp[selectedWellCount] * dilution), runIndex);
						selectedWellCount++;
					}
					else if (wellList[index].SelectState == SelectState.standard)
					{
						setWellConc(runningProtocol, index, wellList[index].ConcDil, runIndex);
					}
				}

				// To calculate following values,
				// update runningProtocol.WellList[index].AvgCalcConc, AvgRawData, StDev, CVValue, SignalBlankRatio
				// All calculation is done in the range index: startIdx -> totWells
				for (index = startIdx; index < totWells; index++)
				{
					
					double[] concValues = (double[])GetConcArray(runningProtocol, index, runIndex).ToArray(typeof(double));
					double[] rawValue = (double[])GetRawArray(runningProtocol, index, runIndex).ToArray(typeof(double));
					float refValue = 0;
					// Blank level for the signal-to-blank ratio: the ratio of the two blank
					// averages when both are non-zero, otherwise the first average.
					if (averageBlank.Count == 2 && Convert.ToSingle(averageBlank[0]) != 0 && Convert.ToSingle(averageBlank[1]) != 0)
					{
						refValue = calculateRatioValue(Convert.ToSingle(averageBlank[0]), Convert.ToSingle(averageBlank[1]), runningProtocol, runIndex);
					}
					else
					{
						refValue = Convert.ToSingle(averageBlank[0]);
					}
					// Unlike CalculateMeasurementData, SignalBlankRatio here divides the mean raw
					// reading, not the mean concentration.
					wellList[index].AvgCalcConc = (float)StatsFunctions.Mean(concValues);
					wellList[index].AvgRawData = (float)StatsFunctions.Mean(rawValue);
					wellList[index].StDev = (float)StatsFunctions.StandardDeviation(concValues);
					wellList[index].CVValue = wellList[index].StDev / wellList[index].AvgCalcConc;
					if (refValue == 0)
					{
						wellList[index].SignalBlankRatio = wellList[index].AvgRawData;
					}
					else
					{
						wellList[index].SignalBlankRatio = wellList[index].AvgRawData / refValue;
					}
					// For kinetic reads MaxMinDiff holds the well's maximum minus minimum over its
					// readings.
					if (multiplexProtocol.Kinetics)
					{
						wellList[index].MaxMinDiff = Convert.ToSingle(GetWellResult(runningProtocol, index, runIndex)[0]);
					}
				}

			}
			finally
			{
				// Outliers are appended back and the list re-sorted by well label, so callers see
				// wells in label order whether or not the fit succeeded.
				foreach (WellDetails de in excludedOutliers)
				{
					wellList.Add(de);
					totWells++;
				}
								
				cfRunIndex = runIndex;
				wellList.Sort(new Comparison<WellDetails>(runningProtocol.CompareWellLabel));
			}
			// Coefficients, R2 and standard deviation are stored after the finally block, so they
			// are written only when the fit completed without an exception.
			multiplexProtocol.CFCoeff = CFAnalysis.SolutionVector;
			multiplexProtocol.R2Value.Add(CFAnalysis.R2);
			multiplexProtocol.CFStdDev.Add(CFAnalysis.StandardDeviationValue);
		}

		public static void CalculateDoseResponseData(Protocol protocol, int startIdx, int runIndex)
		{
			System.Drawing.Graphics g = null;
			// Wells are grouped by sample group and, inside it, by replicate group; each replicate
			// group gives one point, and each sample group gets its own fit whose EC50 is stored
			// on all its wells.
			int totWells = protocol.WellMapTotal(runIndex);

			ArrayList XKnownData = new ArrayList();
			ArrayList YKnownData = new ArrayList();
			EC50XValues = new ArrayList();
			EC50YValues = new ArrayList();

			int index;
			float runningSum = 0;
			int runningCount = 0;

			int startPoint = 0;

			// The per-group lists and the outliers are reset so they hold only this analysis.
			DoseResponseCoeff.Clear();
			DoseResponseR2.Clear();
			DoseResponseStdev.Clear();

			excludedOutliers.Clear();

			handleSaturatedData(protocol, runIndex);

			ProtocolSerializable multiplexProtocol = protocol.GetMultiplexProtocol(runIndex);
			List<WellDetails> wellList = multiplexProtocol.WellList;
			for (int i = 0; i < totWells; i++)
			{
				if (wellList[i].IsOutlier)
				{
					excludedOutliers.Add(wellList[i]);
					wellList.RemoveAt(i);
					totWells--;
					i--;
				}
			}

			try
			{
				//After exclude the outliers
				SortWellListForDoseResponse(protocol, runIndex);

				// The well list must not be empty, since the first sorted well's groups are read
				// here.
				string sampleGroupId = wellList[0].SampleGroupId;
				string replicateGroupId = wellList[0].StandardReplicateGroupId;

				ArrayList averageBlank = getAverageBlankValue(protocol, runIndex);
				float refValue = 0;
				if (averageBlank.Count == 2 && Convert.ToSingle(averageBlank[0]) != 0 && Convert.ToSingle(averageBlank[1]) != 0)
				{
					refValue = calculateRatioValue(Convert.ToSingle(averageBlank[0]), Convert.ToSingle(averageBlank[1]), protocol, runIndex);
				}
				else
				{
					refValue = Convert.ToSingle(averageBlank[0]);
				}

				for (index = startIdx; index < totWells; index++)
				{
					// Reference wells are skipped entirely and do not change the tracked groups.
					if (wellList[index].IsReference == false)
					{
						// A change of sample or replicate group closes the previous replicate
						// group as a point; a change of sample group also fits the collected
						// points, stores the EC50 on wells from startPoint to the previous well
						// and starts a new point set. An empty sample group id never closes a
						// group.
						if ((wellList[index].SampleGroupId != sampleGroupId ||
							wellList[index].StandardReplicateGroupId != replicateGroupId) &&
							index != 0 && sampleGroupId != "")
						{
							if (wellList[index].SampleGroupId != sampleGroupId)
							{
								// For sample S1 with replicates at 1 and 10 averaging 0.2 and 0.9,
								// reaching S2 fits the points (1, 0.2) and (10, 0.9).
								float averageValue = runningSum / runningCount;
								XKnownData.Add(Convert.ToDouble(wellList[index - 1].ConcDil));
								YKnownData.Add(Convert.ToDouble(averageValue));
								float ec50Value = CalculateEC50Value(protocol, XKnownData, YKnownData, runIndex);

								multiplexProtocol.DoseResponseGroupID.Add(wellList[index - 1].SampleGroupId);
								for (int loop = startPoint; loop < index; loop++)
								{
									wellList[loop].EC50Value = ec50Value;
								}
								startPoint = index;
								XKnownData = new ArrayList();
								YKnownData = new ArrayList();

							}
							else
							{
								float averageValue = runningSum / runningCount;
								XKnownData.Add(Convert.ToDouble(wellList[index - 1].ConcDil));
								YKnownData.Add(Convert.ToDouble(averageValue));
							}
							runningSum = getBlankSubtractedWellResult(protocol, index, runIndex, averageBlank);
							runningCount = 1;
						}
						else
						{
							runningSum += getBlankSubtractedWellResult(protocol, index, runIndex, averageBlank);
							runningCount++;
						}

						// The last well closes its replicate and sample group, fits them and
						// assigns the EC50 up to and including itself.
						if (index == totWells - 1)
						{
							float averageValue = runningSum / runningCount;
							XKnownData.Add(Convert.ToDouble(wellList[index].ConcDil));
							YKnownData.Add(Convert.ToDouble(averageValue));
							float ec50Value = CalculateEC50Value(protocol, XKnownData, YKnownData, runIndex);

							multiplexProtocol.DoseResponseGroupID.Add(wellList[index].SampleGroupId);
							for (int loop = startPoint; loop <= index; loop++)
							{
								wellList[loop].EC50Value = ec50Value;
							}
						}
						sampleGroupId = wellList[index].SampleGroupId;
						replicateGroupId = wellList[index].StandardReplicateGroupId;
					}
				}
				for (index = startIdx; index < totWells; index++)
				{
					
					double[] concValues = (double[])GetConcArray(protocol, index, runIndex).ToArray(typeof(double));
					double[] rawValue = (double[])GetRawArray(protocol, index, runIndex).ToArray(typeof(double));
					wellList[index].AvgCalcConc = (float)StatsFunctions.Mean(concValues);
					wellList[index].AvgRawData = (float)StatsFunctions.Mean(rawValue);
					// Dose-response StDev and CV use the raw readings rather than the
					// concentrations.
					wellList[index].StDev = (float)StatsFunctions.StandardDeviation(rawValue);
					wellList[index].CVValue = wellList[index].StDev / wellList[index].AvgRawData;
					if (refValue == 0)
					{
						wellList[index].SignalBlankRatio = wellList[index].AvgRawData;
					}
					else
					{
						wellList[index].SignalBlankRatio = wellList[index].AvgRawData / refValue;
					}
					if (multiplexProtocol.Kinetics)
					{
						wellList[index].MaxMinDiff = Convert.ToSingle(GetWellResult(protocol, index, runIndex)[0]);
					}
				}
			}
			finally
			{
				foreach (WellDetails de in excludedOutliers)
				{
					wellList.Add(de);
					totWells++;
				}
				cfRunIndex = runIndex;
				wellList.Sort(new Comparison<WellDetails>(protocol.CompareWellLabel));
			}
			if (g != null)
				g.Dispose();
		}

		/// <summary>
		/// Sorts the well list first by sample group id, then within the sample groups, by replicate group id
		/// </summary>
		/// <param name="protocol">The protocol to sort the well list for</param>
		/// <param name="runIndex">the current run index</param>
		private static void SortWellListForDoseResponse(Protocol protocol, int runIndex)
		{
			// Sort the Compound/Dilution group
			List<WellDetails> wellList = protocol.GetMultiplexProtocol(runIndex).WellList;
			// Sorts by sample group id, then sorts each run of equal sample ids by replicate id:
			// for [S1,S1,S2] the range 0..1 is sorted when index 2 differs, then the single S2
			// range at the end. A one-well list is left as it is.
			wellList.Sort(new Comparison<WellDetails>(CompareBySampleGroupId));
			// Sort by Replicate in the group
			string sampleGroupId = wellList[0].SampleGroupId;
			int startPoint = 0;
			for (int index = 1; index < wellList.Count; index++)
			{
				if (wellList[index].SampleGroupId != sampleGroupId)
				{
					wellList.Sort(startPoint, index - startPoint, new ReplicateGroupIdComparer());
					startPoint = index;
				}
				sampleGroupId = wellList[index].SampleGroupId;
				if (index == wellList.Count - 1)
				{
					wellList.Sort(startPoint, index - startPoint + 1, new ReplicateGroupIdComparer());
				}
			}
		}

		private static float CalculateEC50Value(Protocol protocol, ArrayList XKnownData, ArrayList YKnownData, int runIndex)
		{
			// Fits the points of one sample group with the protocol's model, records the drawn
			// curve and the fit figures in the shared lists, and returns the third solution
			// coefficient as the EC50.
			CFAnalysis = new Modulus.Analysis((double[])XKnownData.ToArray(typeof(double)), (double[])YKnownData.ToArray(typeof(double)));
			CFAnalysis.SelectedFittingModel = GetCurveFittingModel(protocol, runIndex);
			GetXValuesToDraw();
			CFAnalysis.Analyze();

			//displaying the plot for dose-response
			EC50XValues.Add(CFAnalysis.XValuesToEvaluate.ToArray());
			EC50YValues.Add((double[])CFAnalysis.YValuesAfterEvaluate.ToArray(typeof(double)));
			ArrayList solVector = CFAnalysis.SolutionVector;

			DoseResponseCoeff.Add(solVector);
			DoseResponseR2.Add(CFAnalysis.R2);
			DoseResponseStdev.Add(CFAnalysis.StandardDeviationValue);

			ProtocolSerializable multiplexProtocol = protocol.GetMultiplexProtocol(runIndex);
			// The protocol holds references to the same ArrayList objects, so groups appended
			// later also appear on the protocol.
			multiplexProtocol.CFCoeff = DoseResponseCoeff;
			multiplexProtocol.R2Value = DoseResponseR2;
			multiplexProtocol.CFStdDev = DoseResponseStdev;

			return Convert.ToSingle(solVector[2]);
		}

		public static void CalculateOD260Data(Protocol protocol, int startIdx, int runIndex)
		{
			// Saturated wells are marked as outliers but stay in the list; unknowns get a computed
			// concentration, references get 0, and standards keep their stored values.
			handleSaturatedData(protocol, runIndex);
			ArrayList averageBlank = getAverageBlankValue(protocol, runIndex);
			int index;
			ProtocolSerializable multiplexProtocol = protocol.GetMultiplexProtocol(runIndex);
			List<WellDetails> wellList = multiplexProtocol.WellList;
			int totalWells = wellList.Count;
			for (index = startIdx; index < totalWells; index++)
			{
				if (wellList[index].SelectState == SelectState.unknown)
				{
					calculateOD260Value(protocol, index, runIndex, averageBlank);
				}
				else if (wellList[index].SelectState == SelectState.reference)
				{
					setWellConc(protocol, index, 0, runIndex);
				}
			}

			for (index = startIdx; index < totalWells; index++)
			{
				double[] concValues = (double[])GetConcArray(protocol, index, runIndex).ToArray(typeof(double));
				double[] rawValue = (double[])GetRawArray(protocol, index, runIndex).ToArray(typeof(double));
				float refValue = Convert.ToSingle(averageBlank[0]);
				wellList[index].AvgCalcConc = (float)StatsFunctions.Mean(concValues);
				wellList[index].AvgRawData = (float)StatsFunctions.Mean(rawValue);
				wellList[index].StDev = (float)StatsFunctions.StandardDeviation(concValues);
				wellList[index].CVValue = wellList[index].StDev / wellList[index].AvgCalcConc;
				if (refValue == 0)
				{
					wellList[index].SignalBlankRatio = wellList[index].AvgRawData;
				}
				else
				{
					wellList[index].SignalBlankRatio = wellList[index].AvgRawData / refValue;
				}
				if (multiplexProtocol.Kinetics)
				{
					wellList[index].MaxMinDiff = Convert.ToSingle(GetWellResult(protocol, index, runIndex)[0]);
				}
			}
		}

		private static float calculateOD260Value(Protocol protocol, int wellIdx, int runIndex, ArrayList averageBlankValue)
		{
			List<WellDetails> WellList = protocol.GetMultiplexProtocol(runIndex).WellList;
			float dilution = WellList[wellIdx].ConcDil;
			if (dilution == 0)
			{
				dilution = 1;
			}
			float difference = getBlankSubtractedWellResult(protocol, wellIdx, runIndex, averageBlankValue);
			// Concentration is the blank-subtracted reading divided by extinction coefficient
			// times volume, times dilution with 0 treated as 1: reading 0.5, dsDNA 0.02 and volume
			// 2 give 0.5 / 0.04 = 12.5.
			float ODValue = difference / (GetExtCoeffValue(protocol, wellIdx, runIndex) * WellList[wellIdx].Volume) * dilution;			setWellConc(protocol, wellIdx, ODValue, runIndex);
			return ODValue;
		}

		private static float GetExtCoeffValue(Protocol protocol, int wellIdx, int runIndex)
		{
			List<WellDetails> WellList = protocol.GetMultiplexProtocol(runIndex).WellList;
			float value = 0.0f;
			// A manual coefficient is the stored text with '.' replaced by the regional decimal
			// separator before conversion.
			if (WellList[wellIdx].ExtCoeffManual)
			{
				return Convert.ToSingle(WellList[wellIdx].ExtCoeff.Replace(".", RegionalSettings.DecimalSeperator));
			}
			// Names other than the four listed give 0.
			switch (WellList[wellIdx].ExtCoeff)
			{
				case "dsDNA":
					value = 0.02f;
					break;
				case "RNA":
					value = 0.025f;
					break;
				case "ssDNA":
					value = 0.027f;
							   break;
				case "Protein":
					value = 1.00f;
					break;
			}
			return value;
		}

		private static void handleSaturatedData(Protocol runningProtocol, int runIndex)
		{
			List<WellDetails> WellList = runningProtocol.GetMultiplexProtocol(runIndex).WellList;
			for (int index = 0; index < WellList.Count; index++)
			{
				// Two-value wells are combined with the protocol's ratio before the saturation
				// test.
				ArrayList result = GetWellResult(runningProtocol, index, runIndex);
				float valueRead = Convert.ToSingle(result[0]);
				if (result.Count == 2)
				{
					valueRead = calculateRatioValue(Convert.ToSingle(result[0]), Convert.ToSingle(result[1]), runningProtocol, runIndex);
				}
				// Values at or above 100000000 for fluorescence and absorbance, or 1e26 for
				// luminescence, mark the well as an outlier; flags are only set here, never
				// cleared.
				if ((runningProtocol.getMultiplexOperationType(runIndex) == OperationType.Fluorescence && (valueRead >= 100000000)) ||
					(runningProtocol.getMultiplexOperationType(runIndex) == OperationType.Luminescence && valueRead >= 1e26) ||
					(runningProtocol.getMultiplexOperationType(runIndex) == OperationType.Absorbance && (valueRead >= 100000000)))
				{
					WellList[index].IsOutlier = true;
				}
			}
		}

		public static float getWellConc(Protocol runningProtocol, int idx, int runIndex)
		{
			float wellConc = 0;
			ProtocolSerializable multiplexProtocol = runningProtocol.GetMultiplexProtocol(runIndex);
			// AnalyzedValue holds one entry per run; a single-run protocol uses entry 0.
			ArrayList analyzedValue = multiplexProtocol.WellList[idx].AnalyzedValue;

			if (multiplexProtocol.RunCount == 1)
			{
				wellConc = Convert.ToSingle(analyzedValue[0]);
			}
			else
			{
				// With several protocols multiplexed, runIndex counts runs across all of them.
				// protocolIndex finds which protocol owns the run, and subtracting the run counts of
				// earlier protocols gives the local index. Example: run counts 3 and 2 with
				// runIndex 4 give protocol 1, local run 1.
				int protocolIndex = 0;
				if (runIndex < runningProtocol.GetMultiplexProtocol(0).RunCount)
				{
					protocolIndex = 0;
				}
				else
				{
					for (int i = 1; i < runningProtocol.GetCurrProtocolSerobj().NumberOfProtocols; i++)
					{
						if (runIndex >= runningProtocol.GetToatalRunTill(i - 1) && runIndex < runningProtocol.GetToatalRunTill(i))
						{
							protocolIndex = i;
						}
					}
				}
				int localRunIndex = runIndex;
				for (int i = 0; i < protocolIndex; i++)
				{
					localRunIndex -= runningProtocol.ProtocolList[i].RunCount;
				}
				wellConc = Convert.ToSingle(analyzedValue[localRunIndex]);
			}
			return wellConc;
		}

		private static void setWellConc(Protocol runningProtocol, int idx, float value, int runIndex)
		{
			// Writes to the same AnalyzedValue slot getWellConc reads, using the same run-to-local
			// index mapping.
			ProtocolSerializable multiplexProtocol = runningProtocol.GetMultiplexProtocol(runIndex);
			if (multiplexProtocol.RunCount == 1)
			{
				multiplexProtocol.WellList[idx].AnalyzedValue[0] = value;
			}
			else
			{
				int protocolIndex = 0;
				if (runIndex < runningProtocol.GetMultiplexProtocol(0).RunCount)
				{
					protocolIndex = 0;
				}
				else
				{
					for (int i = 1; i < runningProtocol.GetCurrProtocolSerobj().NumberOfProtocols; i++)
					{
						if (runIndex >= runningProtocol.GetToatalRunTill(i - 1) && runIndex < runningProtocol.GetToatalRunTill(i))
						{
							protocolIndex = i;
						}
					}
				}
				int localRunIndex = runIndex;
				for (int i = 0; i < protocolIndex; i++)
				{
					localRunIndex -= runningProtocol.ProtocolList[i].RunCount;
				}
				multiplexProtocol.WellList[idx].AnalyzedValue[localRunIndex] = value;
			}
		}

		private static ArrayList GetConcArray(Protocol runningProtocol, int wellIndex, int runIndex)
		{
			ArrayList concArray = new ArrayList();
			ProtocolSerializable multiplexProtocol = runningProtocol.GetMultiplexProtocol(runIndex);
			// Collects analyzed values of wells sharing this well's replicate group, and outside
			// Measurement mode also its sample group, skipping outliers, saturated values and -999
			// placeholders; the result feeds the mean and standard deviation.
			WellDetails wellInfo = multiplexProtocol.WellList[wellIndex];
			string replicateGroupId = wellInfo.StandardReplicateGroupId;
			string sampleGroupId = wellInfo.SampleGroupId;
			// wellIndexHelper tracks the list position of the current well because getWellConc
			// takes an index.
			int wellIndexHelper = 0;
			foreach (WellDetails tempWellInfo in multiplexProtocol.WellList)
			{
				if (tempWellInfo.StandardReplicateGroupId == replicateGroupId && tempWellInfo.IsOutlier == false)
				{
					if (multiplexProtocol.CurveFit == "Measurement")
					{
						float valueConc = getWellConc(runningProtocol, wellIndexHelper, runIndex);
						if (!isDataSaturated(runningProtocol, valueConc, runIndex) && valueConc != -999)
						{
							concArray.Add(Convert.ToDouble(valueConc));
						}
					}
					else if (tempWellInfo.SampleGroupId == sampleGroupId)
					{
						float valueConcRatio = getWellConc(runningProtocol, wellIndexHelper, runIndex);
						if (!isDataSaturated(runningProtocol, valueConcRatio, runIndex) && valueConcRatio != -999)
						{
							concArray.Add(Convert.ToDouble(valueConcRatio));
						}
					}
				}
				wellIndexHelper++;
			}
			return concArray;
		}

		private static ArrayList GetRawArray(Protocol runningProtocol, int wellIndex, int runIndex)
		{
			ArrayList rawArray = new ArrayList();
			ProtocolSerializable multiplexProtocol = runningProtocol.GetMultiplexProtocol(runIndex);
			List<WellDetails> wellList = multiplexProtocol.WellList;
			// Collects raw readings of non-outlier wells with the same replicate and sample group;
			// two-value wells are reduced with the ratio function, built once on first use.
			string replicateGroupId = wellList[wellIndex].StandardReplicateGroupId;
			string sampleGroupId = wellList[wellIndex].SampleGroupId;
			Func<float> ratioFunc = null;
			for (int i = 0; i < wellList.Count; i++)
			{
				if (wellList[i].StandardReplicateGroupId == replicateGroupId && wellList[i].SampleGroupId == sampleGroupId && wellList[i].IsOutlier == false)
				{
					ArrayList tempValue = GetWellResult(runningProtocol, i, runIndex);
					if (tempValue.Count == 2)
					{
						if (ratioFunc == null)
							ratioFunc = GetRatioFunction(multiplexProtocol.Ratio);
						rawArray.Add(Convert.ToDouble(ratioFunc(Convert.ToSingle(tempValue[0]), Convert.ToSingle(tempValue[1]))));
					}
					else
					{
						rawArray.Add(Convert.ToDouble(tempValue[0]));
					}
				}
			}
			return rawArray;
		}

		private static ArrayList GetWellResult(Protocol runningProtocol, int idx, int runIndex)
		{
			// Returns the reading or readings to analyse for one well and run: one value, or two
			// when a ratio still has to be taken. Absorbance uses the OD list instead of Result.
			ArrayList result = new ArrayList();
			ProtocolSerializable multiplexProtocol = runningProtocol.GetMultiplexProtocol(runIndex);
			List<WellDetails> wellList = multiplexProtocol.WellList;
			ArrayList wellInfo = wellList[idx].Result;
			if (multiplexProtocol.Type == OperationType.Absorbance)
			{
				wellInfo = wellList[idx].OD;
			}
			if (multiplexProtocol.Kinetics)
			{
				// Kinetic reads reduce to maximum minus minimum over all readings; 1.2, 3.4 and
				// 2.0 give 2.2.
				float maxValue = GetMaxValue(wellInfo), minValue = GetMinValue(wellInfo);
				result.Add(maxValue - minValue);
			}
			else
			{
				// for multi reads per well, take the average over the raw data
				if (multiplexProtocol.MultiReadsPerWell)
				{
					// Multi-read wells average all their readings.
					float totalRawData = 0;
					foreach (object o in wellInfo)
					{
						totalRawData += Convert.ToSingle(o);
					}
					totalRawData = totalRawData / (wellInfo.Count);
					result.Add(totalRawData);
				}
				else
				{
					// Single run with one value per well: the first reading.
					if (multiplexProtocol.RunCount == 1 && getValuesPerWell(runningProtocol, runIndex) == 1)
					{
						result.Add(wellInfo[0]);
					}
					else if (multiplexProtocol.RunCount == 1 && getValuesPerWell(runningProtocol, runIndex) == 2)
					{
						// Single run with two values: OD 260/280 picks the second reading for
						// protein wells and the first for the others; other fits return both.
						if (multiplexProtocol.CurveFit == "OD 260/280")
						{
							if (wellList[idx].ExtCoeff == "Protein")
							{
								result.Add(wellInfo[1]);
							}
							else
							{
								result.Add(wellInfo[0]);
							}
						}
						else
						{
							result.Add(wellInfo[0]);
							result.Add(wellInfo[1]);
						}
					}
					else if (multiplexProtocol.RunCount > 1 && getValuesPerWell(runningProtocol, runIndex) == 1)
					{
						// Several runs with one value per well: the reading at the run's local
						// index, found with the same mapping as getWellConc.
						int protocolIndex = 0;
						if (runIndex < runningProtocol.GetMultiplexProtocol(0).RunCount)
						{
							protocolIndex = 0;
						}
						else
						{
							for (int i = 1; i < runningProtocol.GetCurrProtocolSerobj().NumberOfProtocols; i++)
							{
								if (runIndex >= runningProtocol.GetToatalRunTill(i - 1) && runIndex < runningProtocol.GetToatalRunTill(i))
								{
									protocolIndex = i;
								}
							}
						}
						int localRunIndex = runIndex;
						for (int i = 0; i < protocolIndex; i++)
						{
							localRunIndex -= runningProtocol.ProtocolList[i].RunCount;
						}
						result.Add(wellInfo[localRunIndex]);
					}
					else
					{
						int protocolIndex = 0;
						if (runIndex < runningProtocol.GetMultiplexProtocol(0).RunCount)
						{
							protocolIndex = 0;
						}
						else
						{
							for (int i = 1; i < runningProtocol.GetCurrProtocolSerobj().NumberOfProtocols; i++)
							{
								if (runIndex >= runningProtocol.GetToatalRunTill(i - 1) && runIndex < runningProtocol.GetToatalRunTill(i))
								{
									protocolIndex = i;
								}
							}
						}
						int localRunIndex = runIndex;
						for (int i = 0; i < protocolIndex; i++)
						{
							localRunIndex -= runningProtocol.ProtocolList[i].RunCount;
						}
						// With two readings and several runs, absorbance keeps the first readings of
						// all runs in the front half and the second ones in the back half; the other
						// reads keep each run's two readings side by side.
						if (multiplexProtocol.Type == OperationType.Absorbance)
						{
							// For example, 3 runs with 6 absorbance readings and local run 1 take
							// entries 1 and 4; other reads take entries 2 and 3.
							result.Add(wellInfo[localRunIndex]);
							result.Add(wellInfo[localRunIndex + wellInfo.Count / 2]);
						}
						else
						{
							result.Add(wellInfo[2 * localRunIndex]);
							result.Add(wellInfo[2 * localRunIndex + 1]);
						}
					}
				}
			}
			return result;
		}

		private static float getBlankSubtractedWellResult(Protocol protocol, int idx, int runIndex, ArrayList averageBlankValue)
		{
			float blankSubtractedWellValue = 0;
			ArrayList wellResult = GetWellResult(protocol, idx, runIndex);
			ProtocolSerializable multiplexProtocol = protocol.GetMultiplexProtocol(runIndex);
			if (wellResult.Count == 1)
			{
				// Protein wells in OD 260/280 are corrected with the second blank average, which
				// matches the reading GetWellResult picked: a protein well's only entry is its
				// second reading.
				if (multiplexProtocol.CurveFit == "OD 260/280" && getValuesPerWell(protocol, runIndex) == 2)
				{
					if (multiplexProtocol.WellList[idx].ExtCoeff == "Protein")
					{
						blankSubtractedWellValue = Convert.ToSingle(wellResult[0]) - Convert.ToSingle(averageBlankValue[1]);
					}
					else
					{
						blankSubtractedWellValue = Convert.ToSingle(wellResult[0]) - Convert.ToSingle(averageBlankValue[0]);
					}
				}
				else
				{
					blankSubtractedWellValue = Convert.ToSingle(wellResult[0]) - Convert.ToSingle(averageBlankValue[0]);
				}
			}
			else
			{
				// Two readings: each is blank-subtracted with its own blank average, then combined
				// with the ratio; readings 10 and 4 with blanks 2 and 2 under "Read1 / Read2" give
				// 8 / 2 = 4.
				blankSubtractedWellValue = calculateRatioValue(Convert.ToSingle(wellResult[0]) - Convert.ToSingle(averageBlankValue[0]), Convert.ToSingle(wellResult[1]) - Convert.ToSingle(averageBlankValue[1]), protocol, runIndex);
			}
			return blankSubtractedWellValue;
		}

		//--------------------------------------------------
		// Delegate to calculate Func with different operators
		//---------------------------------------------------
		private static Func<float> GetRatioFunction(string ratioType)
		{
			// Same four combinations as calculateRatioValue; any other ratio text yields a
			// function returning 0.
			if (ratioType == "Read1 - Read2")
				return delegate(float x, float y) { return x - y; };
			if (ratioType == "Read2 - Read1")
				return delegate(float x, float y) { return y - x; };
			if (ratioType == "Read1 / Read2")
				return delegate(float x, float y) { return x / y; };
			if (ratioType == "Read2 / Read1")
				return delegate(float x, float y) { return y / x; };

			return delegate(float x, float y) { return 0; };
		}

		private static float calculateRatioValue(float result1, float result2, Protocol protocol, int runIndex)
		{
			// Combines two readings by the run's Ratio text; an unrecognised text returns 0.
			float ratioValue = 0;
			string ratioType = protocol.GetMultiplexProtocol(runIndex).Ratio;
			if (ratioType == "Read1 - Read2")
			{
				ratioValue = result1 - result2;
			}
			else if (ratioType == "Read2 - Read1")
			{
				ratioValue = result2 - result1;
			}
			else if (ratioType == "Read1 / Read2")
			{
				ratioValue = result1 / result2;
			}
			else if (ratioType == "Read2 / Read1")
			{
				ratioValue = result2 / result1;
			}
			return ratioValue;
		}	

		// This method is called by ArrayList.Sort() when sorting the Replicate Group Id
		private static int CompareByReplicateId(object info1, object info2)
		{
			// string.Compare here is culture-sensitive, and a null id sorts before any other.
			return string.Compare(((WellDetails)info1).StandardReplicateGroupId, ((WellDetails)info2).StandardReplicateGroupId);
		}

		// This method is called by ArrayList.Sort() when sorting the SampleGroupId
		private static int CompareBySampleGroupId(object info1, object info2)
		{
			return string.Compare(((WellDetails)info1).SampleGroupId, ((WellDetails)info2).SampleGroupId);
		}

		// This method is called by ArrayList.Sort() when sorting the concentration
		private static int CompareByConcentration(WellDetails info1, WellDetails info2)
		{
			// Orders by ascending ConcDil, ties broken by replicate id.
			if (info1.ConcDil > info2.ConcDil)
			{
				return 1;
			}
			else if (info1.ConcDil < info2.ConcDil)
			{
				return -1;
			}
			else
			{
				return CompareByReplicateId(info1, info2);
			}
		}

		private static int getValuesPerWell(Protocol protocol, int runIndex)
		{
			int Ret;
			// Without multiplexing the protocol's ValuesPerWell applies; otherwise the multiplex
			// list entry at this run index, so the list needs an entry for every run index used.
			if (protocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count == 0)
			{
				Ret = protocol.ValuesPerWell;
			}
			else
			{
				Ret = ((MultiplexProtocol)protocol.GetCurrProtocolSerobj().MultiplexProtocolList[runIndex]).valuesPerWell;
			}
			return Ret;
		}

		public static ArrayList getAverageBlankValue(Protocol runningProtocol, int runIndex)
		{
			// Averages the non-outlier reference wells: entry 0 is the mean first reading, entry
			// 1, added only with two values per well, the mean second reading. References at 0.1
			// and 0.3 give 0.2; with no reference wells the sums stay 0, so the average is 0.
			ArrayList averageBlankValue = new ArrayList();
			float resultValue1 = 0;
			float resultValue2 = 0;
			int count1 = 0;
			int count2 = 0;
			ProtocolSerializable multiplexProtocol = runningProtocol.GetMultiplexProtocol(runIndex);
			int totalWells = multiplexProtocol.WellList.Count;
			for (int index = 0; index < totalWells; index++)
			{
				if (multiplexProtocol.WellList[index].SelectState == SelectState.reference && multiplexProtocol.WellList[index].IsOutlier == false)
				{
					ArrayList result = GetWellResult(runningProtocol, index, runIndex);
					resultValue1 += Convert.ToSingle(result[0]);
					count1++;
					if (result.Count == 2)
					{
						resultValue2 += Convert.ToSingle(result[1]);
						count2++;
					}
				}
			}

			if (count1 == 0)
			{
				averageBlankValue.Add(resultValue1);
			}
			else
			{
				averageBlankValue.Add(resultValue1 / count1);
			}
			if (getValuesPerWell(runningProtocol, runIndex) == 2)
			{
				if (count2 == 0)
				{
					averageBlankValue.Add(resultValue2);
				}
				else
				{
					averageBlankValue.Add(resultValue2 / count2);
				}
			}
			return averageBlankValue;
		}

		private static void GetXValuesToDraw()
		{
			double[] xValues = CFAnalysis.XData.ToArray();
			double[] yValues = CFAnalysis.YData.ToArray();
			// Appends 31 evenly spaced x values in 30 equal steps from the smallest to the largest
			// known concentration: min 0 and max 30 give 0, 1, ..., 30. With a single known point
			// every value equals it.
			double min = xValues[0];
			foreach (double i in xValues)
			{
				min = Math.Min(min, i);
			}
			double max = xValues[0];
			foreach (double i in xValues)
			{
				max = Math.Max(max, i);
			}
			double difference = (max - min) / 30;
			for (int i = 0; i <= 30; i++)
			{
				CFAnalysis.XValuesToEvaluate.Append(min + i * difference);
			}
		}

		private static Modulus.Analysis.FittingModels GetCurveFittingModel(Protocol runningProtocol, int runIndex)
		{
			// Maps curve fit names to models; "Dose-Response" uses the four-parameter model,
			// "Point to Point" the linear spline, and unlisted names SimpleMeasurement.
			Modulus.Analysis.FittingModels runningModal = Modulus.Analysis.FittingModels.SimpleMeasurement;
			switch (runningProtocol.GetMultiplexProtocol(runIndex).CurveFit)
			{
				case "Linear Fit":
					runningModal = Modulus.Analysis.FittingModels.LinearFit;
					break;
				case "Quadratic Fit":
					runningModal = Modulus.Analysis.FittingModels.QuadraticFit;
					break;
				case "Cubic Fit":
					runningModal = Modulus.Analysis.FittingModels.CubicFit;
					break;
				case "2 Parameters":
					runningModal = Modulus.Analysis.FittingModels.TwoParameter;
					break;
				case "4 Parameters":
					runningModal = Modulus.Analysis.FittingModels.FourParameter;
					break;
				case "Dose-Response":
					runningModal = Modulus.Analysis.FittingModels.FourParameter;
					break;
				case "Cubic Spline":
					runningModal = Modulus.Analysis.FittingModels.CubicSpline;
					break;
				case "Point to Point":
					runningModal = Modulus.Analysis.FittingModels.LinearSpline;
					break;
			}
			return runningModal;
		}

		// GetXSymbolPoints:is used by Plot method of the HTMLFile class
		public static ArrayList GetXSymbolPoints(Protocol runningProtocol, int runIndex)
		{
			// Concentrations of non-outlier standard wells in list order; GetYSymbolPoints returns
			// their signals in the same order, so the two lists pair up.
			ArrayList result = new ArrayList();
			foreach (WellDetails wi in runningProtocol.GetMultiplexProtocol(runIndex).WellList)
			{
				if (wi.SelectState == SelectState.standard && wi.IsOutlier == false)
				{
					result.Add(wi.ConcDil);
				}
			}
			return result;
		}

		private static float GetMaxValue(ArrayList Results)
		{
			// Starts from the first element, so the list must not be empty; Results[0] throws on
			// an empty ArrayList.
			float maxValue = Convert.ToSingle(Results[0]);
			for (int index = 0; index < Results.Count; index++)
			{
				maxValue = Math.Max(maxValue, Convert.ToSingle(Results[index]));
			}
			return maxValue;
		}

		private static float GetMinValue(ArrayList Results)
		{
			float minValue = Convert.ToSingle(Results[0]);
			for (int index = 0; index < Results.Count; index ++)
			{
				minValue = Math.Min(minValue, Convert.ToSingle(Results[index]));
			}
			return minValue;
		}

		// GetYSymbolPoints:is used by Plot method of the HTMLFile class
		public static ArrayList GetYSymbolPoints(Protocol runningProtocol, int runIndex)
		{
			ArrayList result = new ArrayList();
			// index counts every well, not only standards, because getBlankSubtractedWellResult
			// takes the list position.
			int index = 0;

			ArrayList averageBlankValue = getAverageBlankValue(runningProtocol, runIndex);

			foreach (WellDetails wi in runningProtocol.GetMultiplexProtocol(runIndex).WellList)
			{
				if (wi.SelectState == SelectState.standard && wi.IsOutlier == false)
				{
					result.Add(getBlankSubtractedWellResult(runningProtocol, index, runIndex, averageBlankValue));
				}
				index++;
			}
			return result;
		}

		private static bool isDataSaturated(Protocol runningProtocol, float valueRead, int runIndex)
		{
			// Same thresholds as handleSaturatedData, applied to a single value.
			if ((runningProtocol.getMultiplexOperationType(runIndex) == OperationType.Absorbance && valueRead >= 100000000) ||
				(runningProtocol.getMultiplexOperationType(runIndex) == OperationType.Luminescence && valueRead >= 1e26) ||
				(runningProtocol.getMultiplexOperationType(runIndex) == OperationType.Fluorescence && valueRead >= 100000000))
			{
				return true;
			}
			return false;
		}

		public static bool CheckConfiguration()
		{
			// Validates every script step before a run and stops at the first problem with a
			// message; it also sets currentInfo.ProtocolIndex to each checked step, leaving it at
			// the last one checked.
			int numberOfProtocol = ProtocolFiles.Script.Count;
			for (int index = 0; index < numberOfProtocol; index++)
			{
				currentInfo.ProtocolIndex = index;
				Protocol protocol = ProtocolFiles[index];
				if (protocol.GetCurrProtocolSerobj().Type == OperationType.Absorbance)
				{
					if (Status.AbsAvailable == false)
					{
						MsgBox.MessageDialog("Instrument Problem", "Absorbance reader not installed", System.Windows.Forms.MessageBoxIcon.Hand, 19);
						return false;
					}
				}
				if (protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence)
				{
					if (Status.LumoAvailable == false)
					{
						MsgBox.MessageDialog("Instrument Problem", "Luminometer not installed", System.Windows.Forms.MessageBoxIcon.Hand, 18);
						return false;
					}
				}
				if (!CheckInjectorPresence(protocol))
					return false;

				// A luminescence step needs the PMT already on; this check reads currentStatus
				// rather than the published Status.
				if (protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence && currentStatus.PMTState == PMTState.Deactivated)
				{					
					MsgBox.MessageDialog("PMT Activation", "Select Luminescence protocol and activate PMT before running the script.",
						MessageBoxIcon.Hand);

					return false;
				}
				// Steps that inject or dispense need initialized pumps.
				if (protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left) || protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right) || protocol.GetCurrProtocolSerobj().Type == OperationType.Dispense)
				{
					if (PumpsInitialized == false)
					{
						MsgBox.MessageDialog("Start Problem", "Injector not initialized. Use the Setup button to prepare the injector.", System.Windows.Forms.MessageBoxIcon.Hand);
						return false;
					}
				}
			}
			return true;
		}

		public static bool CheckWellMap()
		{
			int numberOfProtocol = ProtocolFiles.Script.Count;
			for (int index = 0; index < numberOfProtocol; index++)
			{
				currentInfo.ProtocolIndex = index;
				Protocol protocol = ProtocolFiles[index];
				if (protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence ||
					protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence ||
					protocol.GetCurrProtocolSerobj().Type == OperationType.Absorbance ||
					protocol.GetCurrProtocolSerobj().Type == OperationType.Dispense)
				{
					// Read and dispense steps must select at least one well in their first map;
					// other types are not checked.
					if (protocol.WellMapTotal(0) == 0)
					{
						MsgBox.MessageDialog("Well Selection", "One or more protocols has no wells selected to be read. Select wells to be read before pressing Start", System.Windows.Forms.MessageBoxIcon.Hand);
						return false;
					}
				}
			}
			return true;
		}

		public static bool CheckTotalDispenseVolume()
		{
			int numberOfProtocol = ProtocolFiles.Script.Count;
			// Injected volumes of dispense, fluorescence and luminescence steps accumulate across
			// the script, skipping 24-column plates. After each step the priming volume plus the
			// total so far times that step's LoopCount is compared with the plate limit: 25 + 200
			// × 3 = 625.
			int InitVolume = (short)ConfigSettings.Application.GetValue("Pump", "InitialVolume", (short)25);
            int TotVolume = 0;
			for (int index = 0; index < numberOfProtocol; index++)
			{
				currentInfo.ProtocolIndex = index;
				Protocol protocol = ProtocolFiles[index];
				if ((protocol.GetCurrProtocolSerobj().Type == OperationType.Dispense) ||
					(protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence) ||
					(protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence))
				{
					if (protocol.GetCurrProtocolSerobj().PlateColumns != 24)
					{                    
						if (protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left))
					{
						TotVolume += protocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Left);
					}
					if (protocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right))
					{
						TotVolume += protocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Right);
					}
					if (InitVolume + TotVolume * protocol.GetCurrProtocolSerobj().LoopCount > GetMaxAllowedVolume())
					{
							Dialog dialog = new Dialog("DialogLarge.png");
						DialogFrm frmDialog = new DialogFrm(dialog);
						frmDialog.DialogControl.YesLabel = "Continue";
						frmDialog.DialogControl.NoLabel = "Exit";
						frmDialog.MessageIcon = MessageBoxIcon.Question;
						frmDialog.Show("Incubation", "Total dispense volume is more than suggested volume. "
							+ "Do you want to continue anyway?", -1, DialogButtons.YesNo);                            
						// The first step over the limit decides: Continue returns true at once
						// without checking the remaining steps, Exit returns false.
						if (frmDialog.DialogResult == DialogResult.Yes) return true;
						else return false;
					}
				}
			}
			}
			return true;
		}

		public static bool CheckTotalProtocolCount()
		{
			int numberOfProtocol = ProtocolFiles.Script.Count;
			// Sums RunCount over all steps and, at the last step only, multiplies by that step's
			// LoopCount: run counts 40 and 30 with LoopCount 2 give 140, over the limit of 100,
			// and the script is refused.
			int totTest = 0;
			for (int index = 0; index < numberOfProtocol; index++)
			{
				currentInfo.ProtocolIndex = index;
				Protocol protocol = ProtocolFiles[index];
				totTest += protocol.GetCurrProtocolSerobj().RunCount;
                int totProt = totTest * protocol.GetCurrProtocolSerobj().LoopCount;
                if (index + 1 == numberOfProtocol && totProt > maxAllowedTotalProtocols)
				{
					Dialog dialog = new Dialog("DialogLarge.png");
					DialogFrm frmDialog = new DialogFrm(dialog);
					dialog.MessageFont = new Font("Tahoma", 12, FontStyle.Regular);
					frmDialog.Show("Loop Limitation", "This protocol contains " + totProt +
						" steps which is more than the limit (100 steps) and will generate too much data for the on board " +
						"computer to process. Connect the instrument to a PC to run this protocol", -1, DialogButtons.OK);
					return false;
				}
			}
			return true;
		}

		private static int GetMaxAllowedVolume()
		{
			int MaximumAllowedVolume;
			// Uses the first step that is not on a 24-column plate and picks the limit by the
			// length of its WellMap text: 2, 3, 8, 12 and 24 give 4000, 3500, 3000, 1000 and 250;
			// any other length throws InvalidOperationException.
			int index = 0;

			while (ProtocolFiles[index].GetCurrProtocolSerobj().PlateColumns == 24 && index < ProtocolFiles.Script.Count) index++;

			int wellMapLength = ProtocolFiles[index].GetCurrProtocolSerobj().WellMap.Length;
			switch (wellMapLength)
			{
				case 2:
					MaximumAllowedVolume = 4000;
					break;
				case 3:
					MaximumAllowedVolume = 3500;
					break;
				case 8:
					MaximumAllowedVolume = 3000;
					break;
				case 12:
					// dispenseTime supplies the value 1000 here.
					MaximumAllowedVolume = dispenseTime;
					break;
				case 24:
					MaximumAllowedVolume = 250;
					break;
				default:
					throw new System.InvalidOperationException("Invalid plate format");
			}
			return MaximumAllowedVolume;
		}

		// Download Information; to start new run
		public static void PrepareToRun(Protocol protocol)
		{
			// Results are set up from the protocol before the busy check, so a busy instrument
			// still gets the new data set but only records an error and starts nothing.
			Results.CopyDataSet(protocol);
			Results.Prefix = CurrentStatus.Prefix;
			if (instrumentClient.ActionRunning)
			{
				ErrorStatus(new InvalidOperationException("Instrument Busy"));
				return;
			}
			instrumentRun.RepeatRunIndex = 1;
			lock (currentStatus)
			{
				currentStatus.DelayedRunStartTime = DateTime.MinValue;
				currentStatus.OperationType = protocol.GetCurrProtocolSerobj().Type;
				currentStatus.RunState = RunState.StartingRun;
				// Kinetic luminescence or fluorescence steps with a PreRunDelay start from a
				// one-shot timer: a delay of 2 minutes fires after 120000 ms, and period -1 keeps
				// it from repeating.
				if (protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence ||
					protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence)
				{
					if (protocol.GetCurrProtocolSerobj().PreRunDelay > 0 && protocol.GetCurrProtocolSerobj().Kinetics)
					{
						currentStatus.DelayedRunStartTime = DateTime.Now.AddMinutes(protocol.GetCurrProtocolSerobj().PreRunDelay);
						delayedRunTimer = new System.Threading.Timer(onDelayedStart, null,
							protocol.GetCurrProtocolSerobj().PreRunDelay * 60000, -1);
					}
				}
				StatusComplete();
			}
			// The run starts from DoorClosed_Handler once the door has closed, unless a delayed
			// start is pending.
			CloseDoor(true, new System.EventHandler(DoorClosed_Handler));
		}

		// PrepareToRun will allow DoorClosed_Handler() to execute this event
		private static void onDelayedStart(object state)
		{
			// Runs on a timer thread; it starts the run only if StopAction has not already moved
			// the state off StartingRun.
			delayedRunTimer = null;
			if (currentStatus.RunState == RunState.StartingRun)
				StartRun(Results.ResultsProtocol);
		}

		private static void DoorClosed_Handler(object sender, System.EventArgs eArgs)
		{
			// Without a plate the state returns to Ready and the throw is caught in
			// CloseDoorComplete, which recognises noPlateMessage.
			if (!currentStatus.Plate)
			{
				lock (currentStatus)
				{
					currentStatus.RunState = RunState.Ready;
					StatusComplete();
				}
				instrumentRun.RepeatRunIndex = 2;
				throw new InvalidOperationException(noPlateMessage);
			}

			Protocol resultsProtocol = Results.ResultsProtocol;

			// A luminescence run waits for the PMT; PMTStatus starts it when activation is
			// reported.
			if (resultsProtocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence &&
			   currentStatus.PMTState != PMTState.Activated)
			{
					return;
			}

			// With a delayed start pending, onDelayedStart starts the run instead.
			if (delayedRunTimer == null)
				StartRun(resultsProtocol);
		}
		
		public static void ChangeHeaterState(HeaterState state)
		{
			lock (currentStatus)
			{
				currentStatus.HeaterState = state;
				StatusComplete();
			}
		}

		/// <summary>
		/// sets the PMT state; on if already on, off if on.
		/// </summary>
		/// <param name="state">the new state</param>
		/// <returns>True if successful, false otherwise</returns>
		public static bool ActivatePMT(bool state)
		{
			// Refuses while busy and records an error; switching on first closes the door and
			// activates in the door callback, switching off acts at once.
			if (Instrument.Busy)
			{
				lock (currentStatus)
				{
					currentStatus.Error = new InvalidOperationException("Instrument Busy");
					StatusComplete();
				}
				return false;
			}
			
			if (state)
				CloseDoor(true, new System.EventHandler(PMTDoorClosed_Handler));
			else
				SetPMTState(false);
			
			return true;
		}
		
		/// <summary>
		/// sets the desired temperature for activating the heater
		/// </summary>
		/// <param name="temp">The desired temp.</param>
		public static void SetTemperature(float temp)
		{
			// The setpoint is kept in currentStatus so WriteDataToNonVolatileDictionary can set it
			// again.
			currentStatus.TargetTempearature = temp;
			instrumentClient.ActivateHeater(temp);
		}

		/// <summary>
		/// Gets the current temperature
		/// </summary>
		/// <returns></returns>
		public static float GetTemperature()
		{
			return instrumentClient.ReadTemperature();
		}

		/// <summary>
		/// Checks to see if the heater is supported by the current instrument.
		/// </summary>
		/// <returns></returns>
		public static bool IsHeatingSupported()
		{
			try
			{
				// Any exception from the reading means unsupported.
				return GetTemperature() > 0;
			}
			catch
			{
				return false;
			}
		}

		private static void PMTDoorClosed_Handler(object sender, System.EventArgs eArgs)
		{
			SetPMTState(true);
		}

		private static void SetPMTState(bool state)
		{
			try
			{
				lock (currentStatus)
				{
					// The PMT helper updates currentStatus by reference; errors go to ErrorStatus.
					instrumentPMT.Activate(state, ref currentStatus);
					StatusComplete();
				}
			}
			catch (System.Exception e)
			{
				ErrorStatus(e);
			}
		}

		public static TimeSpan ActivationSpan
		{
			get { return instrumentPMT.ActivationSpan; }
		}

		public static void PMTStatus(PMTState state)
		{
			// A reported activation starts a luminescence run left pending by DoorClosed_Handler,
			// only when no delayed start is waiting; the new state is recorded after that, outside
			// the start.
			if (state == PMTState.Activated &&
				currentStatus.OperationType == OperationType.Luminescence &&
				currentStatus.RunState == RunState.StartingRun &&
				delayedRunTimer == null)
				StartRun(Results.ResultsProtocol);

			lock (currentStatus)
			{
				currentStatus.PMTState = state;
				StatusComplete();
			}
		}		

		/// <summary>
		/// Starts a run using the specified protocol.
		/// </summary>
		/// <param name="protocol">
		/// The run protocol.
		/// </param>
		public static void StartRun(Protocol protocol)
		{
			try
			{
				// Configuration and temperature checks come first, then the injector check; a
				// failed check stops the step and marks it interrupted and invalid.
				if (TestConfiguration() && TestCurrentTemperature())
				{
					// This check reads CurrentProtocol, not the protocol argument.
					if ((CurrentProtocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left) ||
						CurrentProtocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right) ||
						CurrentProtocol.GetCurrProtocolSerobj().Type == OperationType.Dispense) && !PumpsInitialized)
					{
						MsgBox.MessageDialog("Start Problem", "Injector not initialized. Use the Setup button to prepare the injector.", System.Windows.Forms.MessageBoxIcon.Hand);
						return;
					}
				}
				else
				{
					CurrentStatus.IsValidResult = false;
					StopAction();
					InterruptAction(true);
					return;
				}
			}
			catch (InvalidOperationException)
			{
				// An InvalidOperationException from the checks is reported as busy and the start
				// goes on.
				MsgBox.MessageDialog("Start Problem", "Instrument Busy", System.Windows.Forms.MessageBoxIcon.Hand);
			}
			// runningProtocol is set before the type-specific start because the completion
			// callbacks and the analysis read it.
			runningProtocol = protocol;

			if (protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence)
			{	
				// Loops until the kit matches or the user exits; an exit sets IsInterrupted, which
				// is handled just below.
				while (!TestFluorFilter(protocol, false))
				{
					System.Windows.Forms.Application.DoEvents();	
				}
				if (CurrentStatus.IsInterrupted)
				{
					CurrentStatus.IsValidResult = false;	// set IsValidResult to false when the run is aborted
					StopAction();
					InterruptAction(true);
					return;
				}
			}

			instrumentRun.Initialize(protocol);
			runningProtocol.GetCurrProtocolSerobj().NumberOfProtocols = 0;
			runningProtocol.GetCurrProtocolSerobj().Ratio = "Read1 / Read2";

			// Steps after the first write into the results file of the previous step; otherwise
			// instrumentRun supplies a new name.
			if (currentStatus.AddProtocol)
			{
				runningProtocol.GetCurrProtocolSerobj().Filename = currentStatus.AddProtocolFileName;
			}
			else
			{
				runningProtocol.GetCurrProtocolSerobj().Filename = instrumentRun.GetFileName;
			}
			runningProtocol.GetCurrProtocolSerobj().StartTimes.Clear();
			// Read steps record their start time inside StartRead; the other types record it here.
			if (protocol.GetCurrProtocolSerobj().Type == OperationType.Dispense)
			{
				runningProtocol.AddStartTime(DateTime.Now);
				DoDispense(protocol);
			}
			else if (protocol.GetCurrProtocolSerobj().Type == OperationType.Incubation)
			{
				runningProtocol.AddStartTime(DateTime.Now);
				DoIncubate(protocol);
			}
			else if (protocol.GetCurrProtocolSerobj().Type == OperationType.Shaking)
			{
				runningProtocol.AddStartTime(DateTime.Now);
				DoShake(protocol);
			}
			else if (protocol.GetCurrProtocolSerobj().Type == OperationType.UserPrompt)
			{
				runningProtocol.AddStartTime(DateTime.Now);
				DoUserPrompt(protocol);
			}
			else if (protocol.GetCurrProtocolSerobj().Type == OperationType.Absorbance ||
					 protocol.GetCurrProtocolSerobj().Type == OperationType.Fluorescence ||
					 protocol.GetCurrProtocolSerobj().Type == OperationType.Luminescence)
			{
				StartRead();
			}
		}

		public static void DoUserPrompt(Protocol protocol)
		{
			// Establishing variables
			string PromptText;
			Thread t;
			
			// The step stays Running with IsUserPrompt set until the user picks Continue, which
			// ExecuteScript's wait loop watches.
			lock (currentStatus)
			{
				currentStatus.IsUserPrompt = true;
				currentStatus.RunState = RunState.Running;
				currentStatus.ResultsFilename = runningProtocol.GetCurrProtocolSerobj().Filename;
				StatusComplete();
			}
			Dialog dialog = new Dialog("DialogMultiLine.png");
			userPromptDialog = new DialogFrm(dialog);
			userPromptDialog.DialogControl.YesLabel = "Open Door";
			userPromptDialog.DialogControl.NoLabel = "Continue";
			userPromptDialog.DialogControl.ButtonFont = new Font("Tahoma", 11, FontStyle.Bold);

			// The buzzer sounds on its own thread while the dialog waits for the user.
			t = new Thread(new System.Threading.ThreadStart(BuzzAlarm));
			t.Start();
			
			PromptText = PreparePromptText(protocol.GetCurrProtocolSerobj().PromptText);
			
			userPromptDialog.Show("User Prompt", PromptText, -1, DialogButtons.YesNo, new EventHandler(cmdUserResponse_Action));

		}

		private static void BuzzAlarm()
		{
			//A timer to Buzz

			if (!UIControls.Sounds.SoundsOff)
			{
				// Warns once per second for up to 10 seconds, stopping early when Sleep.BuzzerOn
				// becomes false; with sounds off nothing happens.
				Sleep.BuzzerOn = true;
				DateTime endTime = DateTime.Now + TimeSpan.FromSeconds(10);  //1000 * 10 = 10sec
				while (DateTime.Now < endTime && Sleep.BuzzerOn)
				{
					UIControls.Sounds sound = new UIControls.Sounds();
					sound.Warning();
				    System.Threading.Thread.Sleep(dispenseTime);
				}
			}

		}

		public static void cmdUserResponse_Action(object sender, EventArgs e)
		{
			// Open Door opens the door and shows the second prompt from the door callback;
			// Continue closes the dialog and completes the step with no error.
			switch(userPromptDialog.DialogResult)
			{
				case DialogResult.Yes:				 
					CloseDoor(false, new System.EventHandler(cmdResponseOpenDoor_Action));
					break;
				case DialogResult.No:
					userPromptDialog.Close();
					lock (currentStatus)
					{
						currentStatus.IsUserPrompt = false;
						currentStatus.RunState = RunState.RunComplete;
						currentStatus.RunError = 0;
						StatusComplete();
					}
					break;
			}
		}

		// Automatically Executes after clicking the "Open Door" button on the CommandButtons Form.
		private static void cmdResponseOpenDoor_Action(object sender, EventArgs e)
		{
			// Re-publishes the prompt state and offers Close Door or Continue, handled by
			// cmdResponseCloseDoor_Action.
			lock (currentStatus)
			{
				currentStatus.IsUserPrompt = true;
				currentStatus.RunState = RunState.Running;
				currentStatus.ResultsFilename = runningProtocol.GetCurrProtocolSerobj().Filename;
				StatusComplete();
			}
			Dialog dialog = new Dialog("DialogMultiLine.png");
			userPromptDialog = new DialogFrm(dialog);
			userPromptDialog.DialogControl.YesLabel = "Close Door";
			userPromptDialog.DialogControl.NoLabel = "Continue";
			userPromptDialog.DialogControl.ButtonFont = new Font("Tahoma", 11, FontStyle.Bold);
			string PromptText;
			PromptText = PreparePromptText(CurrentProtocol.GetCurrProtocolSerobj().PromptText);
			userPromptDialog.Show("User Prompt", PromptText, -1, DialogButtons.YesNo, new EventHandler(cmdResponseCloseDoor_Action));
			

		}

		public static void OnDoorClosed()
		{
			// Handles the user prompt dialog if an open door prompt to wait until the door is closed again
			if (userPromptDialog != null)
			{
				userPromptDialog.OnDoorClosed();
			}
		}

		// Automatically Executes after clicking the "Close Door" button on the CommandButtons Form.
		private static void cmdResponseCloseDoor_Action(object sender, EventArgs e)
		{			
			switch(userPromptDialog.DialogResult)
			{
				case DialogResult.Yes:
					userPromptDialog.Visible = false;
					userPromptDialog.Close();
					Dialog dialog = new Dialog("DialogMultiLine.png");
					userPromptDialog = new DialogFrm(dialog);
					// Close Door toggles the door from its published state and relabels the button
					// for the next toggle, then shows the same prompt again with this handler.
					if (Status.DoorClosed == true)
					{
						CloseDoor(false);
						userPromptDialog.DialogControl.YesLabel = "Close Door";
					}
					else
					{
						CloseDoor(true);
						userPromptDialog.DialogControl.YesLabel = "Open Door";
					}
					userPromptDialog.DialogControl.NoLabel = "Continue";
					userPromptDialog.DialogControl.ButtonFont = new Font("Tahoma", 11, FontStyle.Bold);
					string PromptText;
					PromptText = PreparePromptText(CurrentProtocol.GetCurrProtocolSerobj().PromptText);
					userPromptDialog.Show("User Prompt", PromptText, -1, DialogButtons.YesNo, new EventHandler(cmdResponseCloseDoor_Action));
					break;
				case DialogResult.No:
					lock (currentStatus)
					{
						currentStatus.IsUserPrompt = true;
						currentStatus.RunState = RunState.Running;
						currentStatus.ResultsFilename = runningProtocol.GetCurrProtocolSerobj().Filename;
						StatusComplete();
					}
					// Continue closes the door, waits for the move to finish, then completes the
					// step with no error.
					CloseDoor(true);
					userPromptDialog.Visible = false;
					userPromptDialog.Close();
					// Wait until the door is closed again before returning
					while (Busy)
					{
						System.Windows.Forms.Application.DoEvents();
						System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
					}
					lock (currentStatus)
					{
						currentStatus.RunState = RunState.RunComplete;
						currentStatus.RunError = 0;
						currentStatus.IsUserPrompt = false;
						StatusComplete();
					}
					break;
			}
		}

		#region Member Functions
		private static string PreparePromptText(string message)
		{
			// "Add A & B\r\nWait" becomes "Add A && B\r\n\r\nWait": a CR LF pair turns into two
			// line breaks, a bare LF into one CR LF, and each & is doubled.
			string tempStr = message;
			tempStr = tempStr.Replace('\r', '\n');
			tempStr = tempStr.Replace("\n", "\r\n");
			tempStr = tempStr.Replace("&", "&&");

			return tempStr;
		}

		/// <summary>
		/// Performs the Dispense Run.
		/// </summary>
		/// <param name="protocol">The protocol info</param>
		public static void DoDispense(Protocol protocol)
		{
			try
			{            
				short spd1 =  (short)ConfigSettings.Application.GetValue("Pump", "RunDisp1Rate", (short)3000);

				lock (currentStatus)
				{
					// Per-well time in ms is 500 for movement plus 2 × volume × speed / 1000 plus
					// 1170, from the left injector's values; total seconds are 3 plus wells ×
					// interval / 1000. Volume 50 and speed 200 give 1690 ms, and 96 wells give 3 +
					// 162 = 165 s.
					wellReadInterval = moveWellToWell + 2 * protocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Left) * (protocol.GetCurrProtocolSerobj()).GetDispSpeed(InjectorID.Left) / dispenseTime + 1170;
					currentStatus.TotalTime = 3 + protocol.WellMapTotal(0) * wellReadInterval / dispenseTime;
					currentStatus.TimeRemaining = currentStatus.TotalTime;
					currentStatus.IsDispensing = true;
					currentStatus.RunState = RunState.Running;
					currentStatus.ResultsFilename = runningProtocol.GetCurrProtocolSerobj().Filename;
					StatusComplete();
				}
				// PumpIndex 0 only shows a message, and the step completes without a dispense.
				if (protocol.GetCurrProtocolSerobj().PumpIndex == 0)
				{
					MsgBox.MessageDialog("Dispense", "No Injector is selected", System.Windows.Forms.MessageBoxIcon.Hand);
				}
				else if (protocol.GetCurrProtocolSerobj().PumpIndex == 3)
				{
					// Both injectors: the time doubles plus 3 s, injector 1 dispenses first while
					// TimeRemaining counts down once per second, and injector 2 follows only if no
					// run error was recorded.
					currentStatus.TotalTime *= 2;
					currentStatus.TotalTime += 3;
					currentStatus.TimeRemaining = currentStatus.TotalTime;
					// The instrument takes the rate as 1000000 / speed: speed 200 gives 5000.
					spd1 = (short)(1000000/protocol.GetCurrProtocolSerobj().GetDispSpeed(InjectorID.Left));
						
					instrumentClient.BeginDispense(1, (short)protocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Left), spd1, 
						protocol.GetCurrProtocolSerobj().WellMap, new InstrumentCallback(DispenseCompleted));
					while (Busy)
					{
						System.Windows.Forms.Application.DoEvents();
						System.Threading.Thread.Sleep(dispenseTime);

						--currentStatus.TimeRemaining;
						if (currentStatus.TimeRemaining < 0)
						{
							currentStatus.TimeRemaining = 0;
						}
						StatusComplete();
					}

					spd1= (short)(1000000/protocol.GetCurrProtocolSerobj().GetDispSpeed(InjectorID.Right));
						
					if (currentStatus.RunError == 0)
					{
						instrumentClient.BeginDispense(2, (short)protocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Right), spd1,
							protocol.GetCurrProtocolSerobj().WellMap, new InstrumentCallback(DispenseCompleted));
					}
				}
				else if (protocol.GetCurrProtocolSerobj().PumpIndex == 2)
				{
					spd1 = (short)(1000000/protocol.GetCurrProtocolSerobj().GetDispSpeed(InjectorID.Right));
						
					instrumentClient.BeginDispense(protocol.GetCurrProtocolSerobj().PumpIndex, (short)protocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Right), spd1,
						protocol.GetCurrProtocolSerobj().WellMap, new InstrumentCallback(DispenseCompleted));
				}
				else if (protocol.GetCurrProtocolSerobj().PumpIndex == 1)
				{
					spd1 = (short)(1000000/protocol.GetCurrProtocolSerobj().GetDispSpeed(InjectorID.Left));
						
					instrumentClient.BeginDispense(protocol.GetCurrProtocolSerobj().PumpIndex, (short)protocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Left), spd1, 
						protocol.GetCurrProtocolSerobj().WellMap, new InstrumentCallback(DispenseCompleted));
				}
				// Waits for the dispense, counting TimeRemaining down by one per second and
				// flooring it at 0, then completes the step.
				while (Busy)
				{
					System.Windows.Forms.Application.DoEvents();
					System.Threading.Thread.Sleep(dispenseTime);

					--currentStatus.TimeRemaining;
					if (currentStatus.TimeRemaining < 0)
					{
						currentStatus.TimeRemaining = 0;
					}
					StatusComplete();
				}
				lock (currentStatus)
				{
					currentStatus.IsDispensing = false;
					currentStatus.RunState = RunState.RunComplete;
					currentStatus.RunError = 0;
					StatusComplete();
				}
			}
			catch (InstrumentAbortException ex)
			{
				// An abort completes the step with run error -2 and then clears the error so none
				// is shown; other exceptions are recorded and rethrown.
				lock (currentStatus)
				{
					currentStatus.IsDispensing = false;
				}
				HandleRunError(ex);
				ClearError();
			}
			catch (System.Exception e)
			{
				currentStatus.IsDispensing = false;
				HandleRunError(e);
				throw e;
			}
		}

		private static void DispenseCompleted(InstrumentClient instrumentClient)
		{
			try
			{
				// An abort rethrown by EndDispense becomes run error -2 here; other exceptions
				// propagate out of the callback.
				instrumentClient.EndDispense();
			}
			catch (InstrumentAbortException iae)
			{
				currentStatus.IsDispensing = false;
				HandleRunError(iae);
			}
		}

		public static void DoShake(Protocol protocol)
		{
			try
			{
				lock (currentStatus)
				{
					currentStatus.IsShaking = true;
					currentStatus.RunState = RunState.Running;
					currentStatus.TotalTime = protocol.GetCurrProtocolSerobj().ShakeTime;
					currentStatus.TimeRemaining = currentStatus.TotalTime;
					currentStatus.ResultsFilename = runningProtocol.GetCurrProtocolSerobj().Filename;
					StatusComplete();
				}
				// Linear shakes target ShakerLinX and orbital ones ShakerOrb; any other type
				// throws.
				PlateTargets shakeTarget = PlateTargets.ShakerLinX;
				switch (protocol.GetCurrProtocolSerobj().ShakeType)
				{
					case ShakeTypes.Linear:
						shakeTarget = PlateTargets.ShakerLinX;
						break;
					case ShakeTypes.Orbital:
						shakeTarget = PlateTargets.ShakerOrb;
						break;
					default:
						throw new InvalidOperationException();
				}
				int shakeSpeed = 200;
				int shakeXDiameter = 10;
				int shakeYDiameter = 10;
				switch (protocol.GetCurrProtocolSerobj().ShakeIntensity)
				{
					case ShakeIntensities.Low:
						shakeSpeed = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeSpeedLow", 400);
						shakeXDiameter = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeDiameterXLowSpeed", 20);
						shakeYDiameter = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeDiameterYLowSpeed", 20);
						break;
					case ShakeIntensities.Medium:
						shakeSpeed = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeSpeedMed", 180);
						shakeXDiameter = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeDiameterXMedSpeed", 10);
						shakeYDiameter = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeDiameterYMedSpeed", 10);
						break;
					case ShakeIntensities.High:
						shakeSpeed = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeSpeedHigh", 120);
						shakeXDiameter = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeDiameterXHiSpeed", 10);
						shakeYDiameter = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeDiameterYHiSpeed", 10);
						break;
					case ShakeIntensities.Variable:
						// Variable intensity runs 6-second shakes cycling low, medium, high; the
						// cycle count is ShakeTime / 7.5 truncated, at least 1, so ShakeTime 30
						// gives 4 shakes: low, medium, high, low.
						int step = 6;
						float waitTime = 1.5F;
						shakeCycleCompleted = 0;
						totalShakingCycles = (int)(protocol.GetCurrProtocolSerobj().ShakeTime / (step + waitTime));
						if(totalShakingCycles == 0)
							totalShakingCycles = 1;
						while (shakeCycleCompleted < totalShakingCycles)
						{
							lock (currentStatus)
							{
								currentStatus.IsShaking = true;
								currentStatus.RunState = RunState.Running;
								currentStatus.TotalTime = protocol.GetCurrProtocolSerobj().ShakeTime;
								currentStatus.TimeRemaining = currentStatus.TotalTime - (shakeCycleCompleted * 6);
								currentStatus.ResultsFilename = runningProtocol.GetCurrProtocolSerobj().Filename;
								StatusComplete();
							}
							if (shakeCycleCompleted % 3 == 0)
							{
								shakeSpeed = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeSpeedLow", 400);
								shakeXDiameter = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeDiameterXLowSpeed", 20);
								shakeYDiameter = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeDiameterYLowSpeed", 20);
							}
							else if (shakeCycleCompleted % 3 == 1)
							{
								shakeSpeed = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeSpeedMed", 180);
								shakeXDiameter = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeDiameterXMedSpeed", 10);
								shakeYDiameter = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeDiameterYMedSpeed", 10);
							}
							else
							{
								shakeSpeed = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeSpeedHigh", 120);
								shakeXDiameter = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeDiameterXHiSpeed", 10);
								shakeYDiameter = (int)ConfigSettings.Application.GetValue("Shaking", "ShakeDiameterYHiSpeed", 10);
							}
							instrumentClient.BeginShakePlate(shakeTarget, shakeXDiameter, shakeYDiameter, shakeSpeed, step, new TimeElapsedCallback(UpdateStatusBar), new InstrumentCallback(PlateShakeCompleted));
							// Each shake is waited for with a 100 ms sleep loop that does not pump
							// messages.
							while (Busy)
							{
								System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
							}
							shakeCycleCompleted++;
						}
						break;
					default:
						throw new InvalidOperationException();
				}
				// Other intensities do a single shake for ShakeTime; completion comes through
				// PlateShakeCompleted.
				if (CurrentProtocol.GetCurrProtocolSerobj().ShakeIntensity != ShakeIntensities.Variable)
				{
					instrumentClient.BeginShakePlate(shakeTarget, shakeXDiameter, shakeYDiameter, shakeSpeed, protocol.GetCurrProtocolSerobj().ShakeTime, new TimeElapsedCallback(UpdateStatusBar), new InstrumentCallback(PlateShakeCompleted));
				}
			}
			catch (InstrumentAbortException ex)
			{
				// On abort it waits 1 s, then completes the step with run error -2 and clears the
				// error.
				System.Threading.Thread.Sleep(dispenseTime);

				lock (currentStatus)
				{
					currentStatus.IsShaking = false;
				}
				HandleRunError(ex);
				ClearError();
			}
			catch (System.Exception e)
			{
				currentStatus.IsShaking = false;
				HandleRunError(e);
				throw e;
			}
		}

		public static void DoIncubate(Protocol protocol)
		{
			try
			{
				lock (currentStatus)
				{
					currentStatus.IsIncubating = true;
					currentStatus.RunState = RunState.Running;
					currentStatus.TotalTime = protocol.GetCurrProtocolSerobj().IncubateTime;
					currentStatus.TimeRemaining = currentStatus.TotalTime;
					currentStatus.ResultsFilename = runningProtocol.GetCurrProtocolSerobj().Filename;
					StatusComplete();
				}
				// Incubation runs asynchronously; UpdateStatusBar reports progress and
				// IncubationCompleted ends the step.
				instrumentClient.BeginIncubate(protocol.GetCurrProtocolSerobj().IncubateTime, new TimeElapsedCallback(UpdateStatusBar), new InstrumentCallback(IncubationCompleted));
			}
			catch (InstrumentAbortException ex)
			{
				lock (currentStatus)
				{
					currentStatus.IsIncubating = false;
				}
				HandleRunError(ex);
			}
			catch (Exception e)
			{
				currentStatus.IsIncubating = false;
				HandleRunError(e);
				throw e;
			}
		}

		// Current Status is updated when elapsed time is reported during a shake or incubate
		private static void UpdateStatusBar(long timeElapsed)
		{
			// For heated incubation the reading is compared with the set temperature on each
			// report; a difference above 1 °C asks the user.
			if ((runningProtocol.GetCurrProtocolSerobj().Type == OperationType.Incubation) &&
				(runningProtocol.GetCurrProtocolSerobj().IsHeatedIncubation == true))
			{
				float temp = GetTemperature();
				if (Math.Abs(runningProtocol.GetCurrProtocolSerobj().IncubateTemp - temp) > 1)
				{
					Dialog dialog = new Dialog("DialogLarge.png");
					DialogFrm frmDialog = new DialogFrm(dialog);
					frmDialog.DialogControl.YesLabel = "Continue";
					frmDialog.DialogControl.NoLabel = "Exit";
					frmDialog.MessageIcon = MessageBoxIcon.Question;
					frmDialog.Show("Incubation", "Instrument temperature is different than specified. "
						+ "Do you want to continue anyway?", -1, DialogButtons.YesNo);

					if (frmDialog.DialogResult == DialogResult.Yes)
					{
						// Continue records -3 in both run error and protocol Result and turns off
						// the heated check so it is not asked again; IncubationCompleted restores
						// IsHeatedIncubation and keeps the -3.
						currentStatus.RunError = -3;
						runningProtocol.GetCurrProtocolSerobj().Result = -3;
						runningProtocol.GetCurrProtocolSerobj().IsHeatedIncubation = false;
					}
					else
					{
						// Exit stops the step and marks it interrupted and invalid.
						CurrentStatus.IsValidResult = false;
						StopAction();
						InterruptAction(true);
					}
                         
				}
			}

			System.Windows.Forms.Application.DoEvents();
			if (CurrentProtocol.GetCurrProtocolSerobj().ShakeIntensity == ShakeIntensities.Variable)
			{
				// Remaining seconds are the total minus elapsed ms / 1000, minus 6 s per finished
				// variable-shake cycle: total 60 with 15000 ms elapsed gives 45.
				currentStatus.TimeRemaining = CurrentStatus.TotalTime - (shakeCycleCompleted * 6) - (Convert.ToInt16(timeElapsed / 1000));
			}
			else
			{
				currentStatus.TimeRemaining = CurrentStatus.TotalTime - Convert.ToInt16(timeElapsed / 1000);
			}
			if (currentStatus.TimeRemaining < 0)
			{
				currentStatus.TimeRemaining = 0;
			}
			StatusComplete();
		}

		public static void StartRead()
		{
			if (GetRepeatRun)
			{
				lock (currentStatus)
				{
					// For repeated runs the next start is shown as now plus RunPeriod seconds.
					currentStatus.DelayedRunStartTime = DateTime.Now.Add(new TimeSpan(0, 0, runningProtocol.GetCurrProtocolSerobj().RunPeriod));
					StatusComplete();
				}				
			}
			runningProtocol.AddStartTime(DateTime.Now);
			// Waits for the previous action, such as the door close, before starting the read.
			while (Busy)
			{
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(maxAllowedTotalProtocols);
			}
			switch (runningProtocol.GetCurrProtocolSerobj().Type)
			{
				default:
					return;
				case OperationType.Luminescence:
					StartLumiRead();
					return;
				case OperationType.Fluorescence:
					StartFluoRead();
					return;
				case OperationType.Absorbance:
					StartAbsRead();
					return;
			}
		}

		public static short AbsFilterIndex(string wavelength)
		{
			// Filter positions for the first four configured wavelengths; with the default list
			// "450,560,600,750", "600" is third and gives position 5, and an unknown wavelength
			// gives 1.
			short[] array = new short[] { 1, 3, 5, 6 };
			if (wavelength == "A")
				return 2; // note: invalid index for 96B, which has no filter A
			if (wavelength == "B")
				return 4; // note: will be invalid index on 96A
			string[] filters = GetFilterList();
			for (int i = 0; i < Math.Min(4, filters.Length); i++)
				if (filters[i] == wavelength)
					return array[i];
			return 1;
		}

		public static string[] GetFilterList()
		{
			// Reloads the application config on every call so a changed filter list is seen.
			ConfigSettings.Application.Load();
			string filters = (string)ConfigSettings.Application.GetValue("AbsorbanceHead", "Filters", "450,560,600,750");
			char[] delimiter = new char[] { ',' };
			return filters.Split(delimiter);
		}

		private static void StartAbsRead()
		{
			runningProtocol.ResetRefValues(); // set all reference values to 0, in case of a previous run
			PROT_ABSB prot_ABSB = new PROT_ABSB();
			// Absorbance integrates 500 ms per filter; the per-well estimate is 500 for movement
			// plus 500 per wavelength, so two wavelengths give 1500 ms.
			prot_ABSB.ti = 500;
			prot_ABSB.flt1 = AbsFilterIndex(runningProtocol.GetCurrProtocolSerobj().GetWavelength1(InjectorID.Left));
			Point point = runningProtocol.WellMapLocation(0, runningProtocol.GetCurrProtocolSerobj().WellMap);
			lock (currentStatus)
			{
				currentStatus.Row = point.Y;
				currentStatus.Column = point.X;
				currentStatus.ResultsFilename = runningProtocol.GetCurrProtocolSerobj().Filename;
			}
			totalWells = runningProtocol.WellMapTotal(0);
			wellReadInterval = moveWellToWell + prot_ABSB.ti;
			if (runningProtocol.GetCurrProtocolSerobj().GetWavelengthCount(InjectorID.Left) > 1)
			{
				prot_ABSB.flt2 = AbsFilterIndex(runningProtocol.GetCurrProtocolSerobj().GetWavelength2(InjectorID.Left));
				wellReadInterval += prot_ABSB.ti;
			}
			// Multi-reads multiply the per-well time by 9 on 2-row plates and by 5 otherwise; the
			// luminescence and fluorescence reads do the same.
			if (runningProtocol.GetCurrProtocolSerobj().MultiReadsPerWell)
			{
				if (runningProtocol.GetCurrProtocolSerobj().PlateRows == 2)
				{
					wellReadInterval *= 9;
				}
				else
				{
					wellReadInterval *= 5;
				}
			}
			try
			{
				// The head index comes from the published Status set by DetectConfigComplete;
				// results arrive through ReadResult and completion through AbsReadComplete.
				instrumentClient.BeginReadAbs(lastStatus.AbsHeadIndex, runningProtocol.WellMapBits,
					prot_ABSB, runningProtocol.GetCurrProtocolSerobj().MultiReadsPerWell, new InstrumentCallback(ReadResult), new InstrumentCallback(AbsReadComplete));
				// A failure to start is only recorded; ReadStarted is skipped then, so the state
				// stays as PrepareToRun left it.
				ReadStarted(OperationType.Absorbance);
			}
			catch (InvalidOperationException ioe)
			{ ErrorStatus(ioe); }
			catch (InstrumentErrorException iee)
			{ ErrorStatus(iee); }
			catch (Exception e)
			{ ErrorStatus(e); }
		}

		private static void StartLumiRead()
		{
			PROT_LUMI prot_LUMI = new PROT_LUMI();
			// Protocol times are in seconds and converted to ms: 1.5 s gives 1500.
			prot_LUMI.ti1 = (short)(1000f * runningProtocol.GetCurrProtocolSerobj().GetIntegrationTime(InjectorID.Left));
			var injectorID = InjectorID.Right;
			if (runningProtocol.GetCurrProtocolSerobj().GetInject(injectorID))
			{
				// With the right injector in use, ti1 is zeroed and the second injection is set
				// up; the left injector block then sets ti1 again when the left injector is also
				// used.
				prot_LUMI.ti1 = 0;
				prot_LUMI.vj2 = (short)runningProtocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Right);
				prot_LUMI.td2 = (int)(1000f * runningProtocol.GetCurrProtocolSerobj().GetDelay(InjectorID.Right));
				prot_LUMI.ti2 = (short)(1000f * runningProtocol.GetCurrProtocolSerobj().GetIntegrationTime(InjectorID.Right));
				prot_LUMI.rj2 = (short)(1000000 / runningProtocol.GetCurrProtocolSerobj().GetDispSpeed(InjectorID.Right));
			}
			injectorID = InjectorID.Left;
			if (runningProtocol.GetCurrProtocolSerobj().GetInject(injectorID))
			{
				prot_LUMI.vj1 = (short)runningProtocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Left);
				prot_LUMI.td1 = (int)(1000f * runningProtocol.GetCurrProtocolSerobj().GetDelay(InjectorID.Left));
				prot_LUMI.ti1 = (short)(1000f * runningProtocol.GetCurrProtocolSerobj().GetIntegrationTime(InjectorID.Left));
				prot_LUMI.rj1 = (short)(1000000 / runningProtocol.GetCurrProtocolSerobj().GetDispSpeed(InjectorID.Left));
			}
			Point point = runningProtocol.WellMapLocation(0, runningProtocol.GetCurrProtocolSerobj().WellMap);
			lock (currentStatus)
			{
				currentStatus.Row = point.Y;
				currentStatus.Column = point.X;
				currentStatus.ResultsFilename = runningProtocol.GetCurrProtocolSerobj().Filename;
			}

			ConfigSettings.Application.Load();
			prot_LUMI.ra1 = (short)ConfigSettings.Application.GetValue("Pump", "RunAsp1Rate", (short)6000);
			prot_LUMI.ra2 = (short)ConfigSettings.Application.GetValue("Pump", "RunAsp2Rate", (short)6000);
			totalWells = runningProtocol.WellMapTotal(0);
			if (runningProtocol.GetCurrProtocolSerobj().Kinetics)
			{
				prot_LUMI.ti1 = 0;
				prot_LUMI.ti2 = 0;
				prot_LUMI.tik = (int)(1000f * runningProtocol.GetCurrProtocolSerobj().KineticIntTime);
				prot_LUMI.nk = (short)runningProtocol.GetCurrProtocolSerobj().KineticCount;
				prot_LUMI.im = 3; // Kinetics are only possible in continious mode
			}
			// Per-well time is 500 plus kinetic count × kinetic time, or 500 plus both
			// integrations and both delays, then 3000 ms per injector used; ti1 of 1000 ms with no
			// injection gives 1500.
			if (prot_LUMI.nk > 1)
				wellReadInterval = moveWellToWell + (prot_LUMI.nk * prot_LUMI.tik);
			else
				wellReadInterval = moveWellToWell + prot_LUMI.ti1 + prot_LUMI.ti2 + prot_LUMI.td1 + prot_LUMI.td2;
			if ((runningProtocol.GetCurrProtocolSerobj()).GetInject(InjectorID.Right))
			{
				wellReadInterval += 3000;
			}
			if ((runningProtocol.GetCurrProtocolSerobj()).GetInject(InjectorID.Left))
			{
				wellReadInterval += 3000;
			}
			if ((runningProtocol.GetCurrProtocolSerobj()).MultiReadsPerWell)
			{
				if ((runningProtocol.GetCurrProtocolSerobj()).PlateRows == 2)
				{
					wellReadInterval *= 9;
				}
				else
				{
					wellReadInterval *= 5;
				}
			}
			try
			{
				instrumentClient.BeginReadLumi(lastStatus.LumoHeadIndex, runningProtocol.WellMapBits,
					prot_LUMI, runningProtocol.GetCurrProtocolSerobj().MultiReadsPerWell, new InstrumentCallback(ReadResult), new InstrumentCallback(LumiReadComplete));
				ReadStarted(OperationType.Luminescence);
			}
			catch (InvalidOperationException ioe)
			{
				ErrorStatus(ioe);
			}
			catch (InstrumentErrorException iee)
			{
				ErrorStatus(iee);
			}
			catch (Exception e)
			{
				ErrorStatus(e);
			}
		}

		private static void StartFluoRead()
		{
			// A leftover interrupt from an earlier step is cleared first, so IsInterrupted after
			// the kit check means the user exited now.
			if (CurrentStatus.IsInterrupted)
			{
				lock (currentStatus)
				{
					currentStatus.IsInterrupted = false;
					StatusComplete();
				}
			}
			// Checks the kit and runs position calibration once it matches.
			while (!TestFluorFilter(runningProtocol, true))
			{
				System.Windows.Forms.Application.DoEvents();
			}
			if (CurrentStatus.IsInterrupted)
			{
				return;
			}

			instrumentClient.DetectPlate();

			PROT_FLUO prot_FLUO = new PROT_FLUO();
			prot_FLUO.ti = 500;
			InjectorID injectorID = InjectorID.Right;
			if (runningProtocol.GetCurrProtocolSerobj().GetInject(injectorID))
			{
				prot_FLUO.ti = 0;
				prot_FLUO.vj2 = (short)runningProtocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Right);
				prot_FLUO.td2 = (int)(1000f * runningProtocol.GetCurrProtocolSerobj().GetDelay(InjectorID.Right));
				prot_FLUO.ti2 = 500;
				prot_FLUO.rj2 = (short)(1000000 / runningProtocol.GetCurrProtocolSerobj().GetDispSpeed(InjectorID.Right));
			}
			injectorID = InjectorID.Left;
			if (runningProtocol.GetCurrProtocolSerobj().GetInject(injectorID))
			{
				prot_FLUO.vj1 = (short)runningProtocol.GetCurrProtocolSerobj().GetVolume(InjectorID.Left);
				prot_FLUO.td1 = (int)(1000f * runningProtocol.GetCurrProtocolSerobj().GetDelay(InjectorID.Left));
				prot_FLUO.ti = 500;
				prot_FLUO.rj1 = (short)(1000000 / runningProtocol.GetCurrProtocolSerobj().GetDispSpeed(InjectorID.Left));
			}
			Point point = runningProtocol.WellMapLocation(0, runningProtocol.GetCurrProtocolSerobj().WellMap);
			lock (currentStatus)
			{
				currentStatus.Row = point.Y;
				currentStatus.Column = point.X;
				currentStatus.ResultsFilename = runningProtocol.GetCurrProtocolSerobj().Filename;
			}

			prot_FLUO.ra1 = (short)ConfigSettings.Application.GetValue("Pump", "RunAsp1Rate", (short)6000);
			prot_FLUO.ra2 = (short)ConfigSettings.Application.GetValue("Pump", "RunAsp2Rate", (short)6000);
			totalWells = runningProtocol.WellMapTotal(0);
			if (runningProtocol.GetCurrProtocolSerobj().Kinetics)
			{
				prot_FLUO.ti = 0;
				prot_FLUO.ti2 = 0;
				prot_FLUO.tik = 500;
				prot_FLUO.nlck = (short)runningProtocol.GetCurrProtocolSerobj().KineticIntTime;
				prot_FLUO.nk = (short)runningProtocol.GetCurrProtocolSerobj().KineticCount;
				prot_FLUO.em = 0; // Kinetics are only possible in continious mode
			}
			if (prot_FLUO.nk > 1)
			{
				// Kinetic per-well time is 500 + nk × nlck × 1000; otherwise 500 + values per well
				// × ti × 2 + both delays, so one value at 500 ms gives 1500.
				wellReadInterval = moveWellToWell + prot_FLUO.nk * prot_FLUO.nlck * dispenseTime;
			}
			else
			{
				wellReadInterval = moveWellToWell + runningProtocol.ValuesPerWell * prot_FLUO.ti * 2 + prot_FLUO.td1 + prot_FLUO.td2;
			}
			if (runningProtocol.GetCurrProtocolSerobj().GetInject(InjectorID.Right))
			{
				wellReadInterval += 3000;
			}
			if (runningProtocol.GetCurrProtocolSerobj().GetInject(InjectorID.Left))
			{
				wellReadInterval += 3000;
			}
			if (runningProtocol.GetCurrProtocolSerobj().MultiReadsPerWell)
			{
				if (runningProtocol.GetCurrProtocolSerobj().PlateRows == 2)
				{
					wellReadInterval *= 9;
				}
				else
				{
					wellReadInterval *= 5;
				}
			}
			try
			{
				instrumentClient.BeginReadFluo(lastStatus.FluoroHeadIndex, runningProtocol.WellMapBits,
					prot_FLUO, runningProtocol.GetCurrProtocolSerobj().MultiReadsPerWell, new InstrumentCallback(ReadResult), new InstrumentCallback(FluoReadComplete));
				ReadStarted(OperationType.Fluorescence);
			}
			catch (InvalidOperationException ioe)
			{
				ErrorStatus(ioe);
			}
			catch (InstrumentErrorException iee)
			{
				ErrorStatus(iee);
			}
			catch (Exception e)
			{
				ErrorStatus(e);
			}
		}

		private static void ReadResult(InstrumentClient instrumentClient)
		{
			try
			{
				RESULT resultData;
				RESULT result = null;
				// Drains every result the client has, queueing each for the user interface, and
				// uses only the last one for progress.
				while ((resultData = instrumentClient.GetReadResult()) != null)
				{
					lock (dataQueue.SyncRoot)
					{
						dataQueue.Enqueue(resultData);
					}
					result = resultData;
				}
				if (result != null)
				{
					lock (currentStatus)
					{
						int wellsRead;

						// Data is returned from lumi starting with read number 1,
						// so when (result.si / ValuesPerWell) is used to calculated the
						// drop in time when reads are being taken, the time appeared to
						// drop by one read time per plate.
						if (runningProtocol.GetCurrProtocolSerobj().Type == OperationType.Absorbance)
						{
							// Absorbance reads are returned with a "prespectro", so only start
							// calculating on the first real read;
							if (runningProtocol.ValuesPerWell == 2)
							{
								// Two-value absorbance counts samples from si 3 onward at two per
								// well, so si 7 gives (7 - 3 + 1) / 2 = 2 wells; with one value,
								// si 5 gives 4.
								if (result.si > 3)
									wellsRead = (result.si - 3 + 1) / runningProtocol.ValuesPerWell;
								else
									wellsRead = 0;
							}
							else if (result.si > 1)
								wellsRead = (result.si - 2 + 1) / runningProtocol.ValuesPerWell;
							else
								wellsRead = 0;
						}
						else
						{
							// Other reads: si 5 with two values per well gives (5 + 1) / 2 = 3.
							wellsRead = (result.si + 1) / runningProtocol.ValuesPerWell;
						}

						if (runningProtocol.GetCurrProtocolSerobj().Kinetics)
						{
							// Kinetic and multi-read layouts override the count: (si + 1) /
							// KineticCount, or si / 9 on 2-row plates and si / 5 otherwise.
							wellsRead = (result.si + 1) / runningProtocol.GetCurrProtocolSerobj().KineticCount;
						}
						if (runningProtocol.GetCurrProtocolSerobj().MultiReadsPerWell)
						{
							if (runningProtocol.GetCurrProtocolSerobj().PlateRows == 2)
							{
								wellsRead = result.si / 9;
							}
							else
							{
								wellsRead = result.si / 5;
							}
						}
						Point point = runningProtocol.WellMapLocation(wellsRead, runningProtocol.GetCurrProtocolSerobj().WellMap);
						currentStatus.Row = point.Y;
						currentStatus.Column = point.X;
						// Remaining seconds are wells left × per-well ms / 1000: 96 wells with 10
						// read at 1500 ms give 129, floored at 0.
						currentStatus.TimeRemaining = (totalWells - wellsRead) * wellReadInterval / dispenseTime;
						if (currentStatus.TimeRemaining < 0)
						{
							currentStatus.TimeRemaining = 0;
						}
						StatusComplete();
					}
				}
			}
			catch (System.Exception e)
			{
				// A failure while fetching results ends the step with run error -1 and records the
				// exception.
				currentStatus.RunState = RunState.RunComplete;
				currentStatus.RunError = -1;
				bool init = instrumentClient.Initialized;
				ErrorStatus(e);
			}
		}

		// Completed FluoMove
		// LumiMove will be done when wells are read by the dll
		// Hence, need not to move separately
		private static void FluoReadComplete(InstrumentClient instrumentClient)
		{
			try
			{
				lock (currentStatus)
				{
					// Ends the read and moves the plate home; PlateMoveComplete then moves it to
					// OUT8, and ReadHomeComplete ends the step.
					instrumentClient.EndReadFluo();
					instrumentClient.BeginMovePlate(PlateTargets.Home, 700, 700, new InstrumentCallback(PlateMoveComplete));
				}
			}
			catch (Exception e)
			{
				HandleRunError(e);
			}
		}

		// Called from the Read method
		private static void ReadStarted(OperationType operationType)
		{
			lock (currentStatus)
			{
				// Total seconds are 5 plus wells × per-well ms / 1000; the queue is cleared after
				// the read has been started.
				currentStatus.IsReading = true;
				currentStatus.RunState = RunState.Running;
				currentStatus.OperationType = operationType;
				currentStatus.TotalTime = 5 + totalWells * wellReadInterval / dispenseTime;
				currentStatus.TimeRemaining = currentStatus.TotalTime;
				StatusComplete();
			}
			lock (dataQueue.SyncRoot)
			{
				dataQueue.Clear();
			}
		}

		public static void StopAction()
		{	
			// Before the run starts, a pending delayed start is cancelled and the step completed
			// with run error -2; otherwise the running client action is aborted.
			if (currentStatus.RunState == RunState.StartingRun)
			{									 
				if(delayedRunTimer!=null)
				{
					delayedRunTimer.Dispose();
					delayedRunTimer=null;
					CurrentStatus.IsValidResult = false;
				}
				lock (currentStatus)
				{
					currentStatus.RunState = RunState.RunComplete;
					currentStatus.RunError = -2;
					StatusComplete();
				}				
			}
			else
			{					
				try
				{
					currentStatus.IsReading = false;
					instrumentClient.AbortAction();
				}
				catch (Exception e)
				{
					ErrorStatus(e);
				}
			}
			// instrumentRun's timer is stopped in both cases.
			instrumentRun.Stoptimer();
		}

		public static void InterruptAction(bool state)
		{
			lock (currentStatus)
			{	
				currentStatus.IsInterrupted = state;	
				StatusComplete();
			}
		}

		private static void LumiReadComplete(InstrumentClient instrumentClient)
		{
			try
			{
				lock (currentStatus)
				{
					instrumentClient.EndReadLumi();
					instrumentClient.BeginMovePlate(PlateTargets.Home, 700, 700, new InstrumentCallback(PlateMoveComplete));
				}
			}
			catch (Exception e)
			{
				HandleRunError(e);
			}
		}

		private static void HandleRunError(System.Exception e)
		{
			int runError = -1;
			// Exact type comparison: an abort gives -2, an instrument error its own ErrorCode, and
			// anything else, including subclasses of these exceptions, -1. The step is then
			// completed and the error recorded.
			if (e.GetType() == typeof(InstrumentAbortException))
			{
				runError = -2;
			}
			else if (e.GetType() == typeof(InstrumentErrorException))
			{
				runError = ((InstrumentErrorException)e).ErrorCode;
			}
			currentStatus.RunState = RunState.RunComplete;
			currentStatus.RunError = runError;
			ErrorStatus(e);
		}

		// Completed PlateMove
		private static void PlateMoveComplete(InstrumentClient instrumentClient)
		{
			try
			{
				instrumentClient.EndMovePlate();
				instrumentClient.BeginMovePlate(PlateTargets.OUT8, 0, 0, new InstrumentCallback(ReadHomeComplete));
			}
			catch (Exception e)
			{
				try
				{
					// On failure the door is closed on a best-effort basis, ignoring any error
					// from that, before the run error is recorded.
					instrumentClient.CloseDoor(true);
				}
				catch
				{
				}
				HandleRunError(e);
			}
		}

		private static void PlateShakeCompleted(InstrumentClient instrumentClient)
		{
			try
			{
				instrumentClient.EndShakePlate();
				// Pauses 200 ms and pumps messages once after the shake.
				DateTime endTime = DateTime.Now + TimeSpan.FromMilliseconds(1000);
				if (DateTime.Now < endTime)
				{
					System.Threading.Thread.Sleep(200);
					System.Windows.Forms.Application.DoEvents();
				}
				// The step completes only after a non-variable shake or the last variable cycle;
				// for earlier cycles DoShake starts the next shake.
				if (CurrentProtocol.GetCurrProtocolSerobj().ShakeIntensity != ShakeIntensities.Variable || shakeCycleCompleted == totalShakingCycles)
				{
					instrumentClient.MovePlate(PlateTargets.Home, 700, 700);
					lock (currentStatus)
					{
						currentStatus.IsShaking = false;
						currentStatus.RunState = RunState.RunComplete;
						currentStatus.RunError = 0;
						StatusComplete();
					}
					// The buzzer runs on its own thread so the next step can start at once.
					new Thread(new System.Threading.ThreadStart(BuzzAlarm)).Start();
				}
			}
			catch (Exception e)
			{
				// A failure ends DoShake's cycle loop by marking all cycles done.
				shakeCycleCompleted = totalShakingCycles;
				currentStatus.IsShaking = false;
				HandleRunError(e);
			}
		}

		// Completed Incubation
		private static void IncubationCompleted(InstrumentClient instrumentClient)
		{
			try
			{
				instrumentClient.EndIncubate();
				instrumentClient.MovePlate(PlateTargets.Home, 700, 700);
				lock (currentStatus)
				{
					currentStatus.IsIncubating = false;
					currentStatus.RunState = RunState.RunComplete;
					// Result -3 marks an incubation continued at the wrong temperature: the run
					// error keeps -3 and the heated check is switched back on.
					if (runningProtocol.GetCurrProtocolSerobj().Result != -3)
					{
						currentStatus.RunError = 0;
					}
					else
					{
						runningProtocol.GetCurrProtocolSerobj().IsHeatedIncubation = true;
					}
					StatusComplete();
				}
				// The buzzer runs on its own thread so the next step can start at once.
				new Thread(new System.Threading.ThreadStart(BuzzAlarm)).Start();
			}
			catch (Exception e)
			{
				currentStatus.IsIncubating = false;
				if (runningProtocol.GetCurrProtocolSerobj().Result == -3)
				{
					runningProtocol.GetCurrProtocolSerobj().IsHeatedIncubation = true;
				}
				HandleRunError(e);
			}
		}

		// Completed ReadHome
		private static void ReadHomeComplete(InstrumentClient instrumentClient)
		{
			try
			{
				instrumentClient.EndMovePlate();
				// A repeating run goes back to StartingRun for its next read; otherwise the step
				// is complete.
				if (instrumentRun.RepeatRun)
				{
					lock (currentStatus)
					{
						currentStatus.IsReading = false;
						currentStatus.RunState = RunState.StartingRun;
						currentStatus.RunError = 0;
						StatusComplete();
					}
				}
				else
				{
					lock (currentStatus)
					{
						currentStatus.IsReading = false;
						currentStatus.RunState = RunState.RunComplete;
						currentStatus.RunError = 0;
						StatusComplete();
					}
				}
			}
			catch (Exception e)
			{
				try
				{
					instrumentClient.CloseDoor(true);
				}
				catch
				{
				}
				HandleRunError(e);
			}
		}

		private static void AbsReadComplete(InstrumentClient instrumentClient)
		{	
			try
			{
				lock (currentStatus)
				{
					instrumentClient.EndReadAbs();
					instrumentClient.BeginMovePlate(PlateTargets.Home, 700, 700, new InstrumentCallback(PlateMoveComplete));
				}
			}
			catch (Exception e)
			{
				HandleRunError(e);
			}
		}
		#endregion
		#endregion

		#region Door Functions
		public enum DoorState
		{
			Closed,
			OpenManual,
			OpenPlate
		}

		public static DoorState DoorClosedSensor()
		{
			try
			{
				// While busy the sensors are not read and Closed is assumed; any read failure also
				// reports Closed.
				if (Busy)
					return DoorState.Closed; // Instrument is busy, hope the door really is still closed

				OINT sensors = instrumentClient.ReadSensors();
				DoorState doorstate = DoorState.Closed;
				// Door open with y_door 0 counts as opened by hand, otherwise as opened with the
				// plate.
				if (sensors.door_closed == 0)
				{
					if (sensors.y_door == 0)
						doorstate = DoorState.OpenManual;
					else
						doorstate = DoorState.OpenPlate;
				}
				return doorstate;
			}
			catch
			{
				return DoorState.Closed;
			}
		}

		public static void CloseDoor(bool close)
		{
			CloseDoor(close, null);
		}

		public static void CloseDoor(bool close, System.EventHandler callback)
		{
			bool doorError = false;
			try
			{
				// When busy the request is dropped silently and the callback never runs, so
				// callers waiting on it must allow for that.
				if (Busy)				
					return;				
				// Only one door operation is tracked: callback and direction are stored in shared
				// fields that CloseDoorComplete reads.
				doorCallback = callback;
				doorClosing = close;
				// The wait cursor is set on the UI thread through StartForm; when the start fails
				// it is hidden again.
				Instrument.StartForm.BeginInvoke(new InvokeDelegate(ShowMouseCursor));
				instrumentClient.BeginCloseDoor(close, new InstrumentCallback(CloseDoorComplete));
			}
			catch (InvalidOperationException)
			{
				doorError = true;
			}
			catch (Exception e)
			{
				doorError = true;
				ErrorStatus(e);
			}
			if (doorError) // Restores the cursor so it does not get stuck at the hourglass.
			{
				Instrument.StartForm.BeginInvoke(new InvokeDelegate(HideMouseCursor));
			}
		}

		private static void ShowMouseCursor()
		{
			MouseCursor.Visible = true;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
		}

		private static void HideMouseCursor()
		{
			MouseCursor.Visible = false;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}

		private static void CloseDoorComplete(InstrumentClient instrumentClient)
		{
			Instrument.StartForm.BeginInvoke(new InvokeDelegate(HideMouseCursor));
            try
            {
                // EndCloseDoor returns whether a plate was detected; opening sets RunState Ready,
                // and DoorClosed records the requested direction.
                bool plateDetected = instrumentClient.EndCloseDoor();
                lock (currentStatus)
                {
                    currentStatus.Plate = plateDetected;
                    if (!doorClosing)
                    {
                        currentStatus.RunState = RunState.Ready;
                    }
                    currentStatus.DoorClosed = doorClosing;
                    StatusComplete();
                }
                if (doorCallback != null)
                {
                    // The callback runs inside this try, so its exceptions, such as
                    // DoorClosed_Handler's no-plate error, land in the catch below.
                    doorCallback(null, null);
                }
            }
            catch (Exception e)
            {
				if (e.Message != noPlateMessage)
				{
					currentStatus.DoorClosed = false; // Holds the user back from running a 96 well plate (or whatever)
				}
                // Any failure clears Plate and returns to Ready; for the no-plate error DoorClosed
                // keeps the value just recorded.
                currentStatus.Plate = false;
                currentStatus.RunState = RunState.Ready;
                ErrorStatus(e);
            }
		}
		#endregion

		#region Sleep Mode Functions
		/// <summary>
		/// Sets the instrument sleep state to on or off
		/// </summary>
		/// <param name="state"></param>
		/// <returns></returns>
		public static bool SetSleepMode(bool state)
		{
			try
			{
				// Failures are reported as false and not recorded.
				instrumentClient.SetSleepMode(state);
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		#endregion

		#region Pump Functions
		public static void StartPumpSequence(InjectorOptions injectors, ActionOptions pumpAction, int flushCycles, PumpCallback pumpCallback)
		{
			instrumentPump.StartPumpSequence(injectors, pumpAction, flushCycles, pumpCallback);
		}

		public static void StopPumpSequence()
		{
			instrumentPump.StopPumpSequence();
		}

		public static void PumpStatus(RunState runState)
		{
			lock (currentStatus)
			{
				currentStatus.PumpState = runState;
				StatusComplete();
			}
		}
		#endregion

		#region Heater Functions		
		public static event HeaterActivationChangeHandler HeaterActivationChange;
		public delegate void HeaterActivationChangeHandler();

		// This functions is to update status of heater
		public static void HeaterStatus(HeaterState heaterstate)
		{
			lock (currentStatus)
			{
				// HeaterActivationChange is raised while the status lock is held.
				currentStatus.HeaterState = heaterstate;
				StatusComplete();
				if (HeaterActivationChange != null)
				{
					HeaterActivationChange();
				}
			}
		}
		#endregion


		public static void ClearPumpError()
		{
			lock (currentStatus)
			{
				currentStatus.PumpError = null;
				StatusComplete();
			}
		}

		public static void ClearError()
		{
			lock (currentStatus)
			{
				currentStatus.Error = null;
				StatusComplete();
			}
		}

		private static void OnUninitialized(InstrumentClient instrumentClient)
		{
			lock (currentStatus)
			{
				// Losing initialization resets run state, injectors, plate, door, PMT and heater,
				// notifies heater listeners, and immediately starts a new initialization.
				currentStatus.RunState = RunState.NotDetected;
				currentStatus.Injector1Available = false;
				currentStatus.Injector2Available = false;
				currentStatus.Plate = false;
				currentStatus.DoorClosed = false;
				instrumentPMT.Clear(ref currentStatus);
				currentStatus.HeaterState = HeaterState.Deactivated;
				StatusComplete();
				if (HeaterActivationChange != null)
				{
					HeaterActivationChange();
				}
			}
			InitializeClient(instrumentClient);
		}

		public static void Dispose()
		{
			instrumentClient.Dispose();
		}		

		public static string BuildResultFilename(Protocol protocol)
		{
			// The name is prefix, label, date and time joined by '_', with '/' in the date and ':'
			// in the time replaced by '-'; with comma decimal settings every '.' in the date and
			// in the whole name also becomes '-'.
			string label = protocol.GetCurrProtocolSerobj().Label;
			DateTime date = DateTime.Now;
			string ShortDate = date.ToShortDateString();
            ShortDate = ShortDate.Replace('/', '-');
			if (RegionalSettings.IsCommaSeperator)
			{
                ShortDate = ShortDate.Replace('.', '-');
			}
			string STime = date.ToLongTimeString();
			STime = STime.Replace(':', '-');

			string LongFileName = protocol.GetCurrProtocolSerobj().Prefix + "_" + label + "_" + ShortDate + "_" + STime;
			if (RegionalSettings.IsCommaSeperator)
			{
				LongFileName = LongFileName.Replace('.','-');
			}
			return LongFileName;
		}

		public static void SendFiles(FileInfo[] LDFFiles)
		{
			try
			{
				// Starts the update, then publishes Updating; a failure to start is only recorded.
				instrumentClient.BeginLDFUpdate(LDFFiles, new InstrumentCallback(LDFUpdateComplete));
				
				lock (currentStatus)
				{
					currentStatus.RunState = RunState.Updating;
				}
				StatusComplete();
			}
			catch (Exception e)
			{
				ErrorStatus(e);
			}
		}

		// Executed when SendFiles method of the Instrument class is called
		private static void LDFUpdateComplete(InstrumentClient instrumentClient)
		{
			try
			{
				// Success clears the LDFUpdate flag that makes Initialize refuse to start and
				// publishes UpdateComplete; failure publishes NotDetected. The client is disposed
				// in every case.
				instrumentClient.EndLDFUpdate();

				ConfigSettings.Application.SetValue("UserInterface", "LDFUpdate", false);
				ConfigSettings.Application.Save();

				lock (currentStatus)
				{
					currentStatus.RunState = RunState.UpdateComplete;
				}
				StatusComplete();
			}
			catch (Exception e)
			{

				lock (currentStatus)
				{
					currentStatus.RunState = RunState.NotDetected;
				}
				StatusComplete();

				ErrorStatus(e);
			}
			finally
			{
				if (instrumentClient != null)
				{
					instrumentClient.Dispose();
				}
			}
		}
	}
}

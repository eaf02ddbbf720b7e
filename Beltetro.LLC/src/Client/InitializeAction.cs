/*
 * Brings the instrument up over the serial link and reads what is fitted to it, as actions that
 * run either on the caller's thread through ExecuteDirect or on their own thread through Start.
 * InitializeAction opens the port and checks that the link answers. DetectConfigAction reads
 * controller, instrument and plate parameters and mirrors them into the "NVRam" section of the
 * application settings; when a firmware update flag is set, it first writes that mirror back to
 * the instrument. The query actions share one pattern: they send a Command or Query through
 * presentationClient and repeat the Query every 100 ms while CheckStatus returns a positive value.
 */
using System;
using System.Threading;
using Beltetro.LLC.Structures;


namespace Beltetro.LLC.Client
{
	internal class InitializeAction : LLCAction
	{
		/// <summary>
		/// Port given by the caller. When it is null, the port is read from the settings on each
		/// pass, and the field itself is never changed.
		/// </summary>
		private string portName;
		/// <summary>
		/// When true, connection failures other than aborts and instrument errors lead to another
		/// attempt, so Execute keeps looping until it connects or is aborted.
		/// </summary>
		private bool wait;

		public InitializeAction(string port, bool waitSetting)
		{
			portName = port;
			wait = waitSetting;
		}
		
		protected override void Execute()
		{
			// Each pass reloads the settings before trying, so the serial options and the port can
			// be edited while the loop is waiting.
			while (!presentationClient.Connected)
			{
				try
				{
					System.Threading.Thread.Sleep(500);
					// The 500 ms pause comes before the abort check, so an abort is noticed within
					// about half a second.
					CheckAbort();

					// Load current global configuration settings from config file
					ConfigSettings.Application.Load();

					// read communication settings
					SerialProtocol.DataLink dataLink = presentationClient.SessionClient.TransportClient.DataLink;
					// The setting is stored as ErrorDetection, the opposite of ManualMode: true
					// gives ManualMode false. The default is the current inverse, so a missing key
					// leaves ManualMode unchanged.
					dataLink.ManualMode = !(bool)ConfigSettings.Application.GetValue("Communications", "ErrorDetection", !dataLink.ManualMode);
					SerialProtocol.TransportClient transportClient = presentationClient.SessionClient.TransportClient;
					// A missing key keeps the transport's current retry limit.
					transportClient.RetryMaximum = (int)ConfigSettings.Application.GetValue("Communications", "MaximumRetries", transportClient.RetryMaximum);
					
					// A local copy, so a port read from the settings is never stored in the field.
					string portName = this.portName;
					// read LLC communication port, if not from profile selector (if from profile selector, its value would <> null)
					if (portName == null)
					{
						// The default is COM2 on Windows CE and COM1 elsewhere.
						portName = (string)ConfigSettings.Application.GetValue("Communications", "SerialPort", (System.Environment.OSVersion.Platform == PlatformID.WinCE ? "COM2" : "COM1"));
					}
					// With wait set, this exception lands in the general catch, and the loop keeps
					// re-reading the settings until a real port is set or the action is aborted.
					if (portName == "None")
						throw new Exception("No port selected");
					presentationClient.Connect(portName);
					// Passing -1 makes CheckError read the instrument's EXCEPTION record. Code 0
					// returns 1 and the loop ends once Connected is true. A stored error code
					// throws InstrumentErrorException, which is never retried. A failed exchange
					// throws a general exception, which is handled below.
					CheckError(-1);
				}
				catch (InstrumentAbortException)
				{
					// Aborts and instrument errors always leave the loop, whatever the value of
					// wait.
					throw;
				}
				catch (InstrumentErrorException)
				{
					throw;
				}
				catch (Exception)
				{
					// Any other failure is retried only when wait is true. A port that opened but
					// did not answer is let go, so the loop tries it again.
					if (wait)
					{
						presentationClient.Disconnect(false);
						continue;
					}
					// Without wait, the first failure is passed to the caller.
					throw;
				}
			}
		}
	}

	/// <summary>
	/// Builds an InstrumentConfig from the instrument. Config returns it and is null until Execute
	/// has run.
	/// </summary>
	internal class DetectConfigAction : LLCAction
	{
		private InstrumentConfig config;

		public InstrumentConfig Config { get { return config; } }

		protected override void Execute()
		{
			config = new InstrumentConfig();

			// Create an array for head types
			config.HeadTypes = new string[3];

			// When FWUpdated is set, the values saved in the settings are written to the
			// instrument before it is read. The flag is then cleared and saved, so the restore
			// runs once per flag. If the restore throws, the flag stays set and the next detection
			// tries again.
			bool fwUpdated = (bool)ConfigSettings.Application.GetValue("NVRam","FWUpdated", false);
			if (fwUpdated)
			{
				RestoreInstrumentParametersFromConfigFile();
				ConfigSettings.Application.SetValue("NVRam", "FWUpdated", false);
				ConfigSettings.Application.Save();
			}

			// Runs after any restore, so config holds what the instrument now reports, and that is
			// what gets backed up.
			ReadInstrumentParameters();

			// log result
			log4net.ILog logger = log4net.LogManager.GetLogger(typeof(InstrumentClient));
			if (logger.IsInfoEnabled)
			{
				logger.Info("FW rev:" + config.Controller.fw_rev + "; FW ID: " + config.Controller.fw_id + "; FPGA rev: " + config.Controller.fp_rev + "; FPGA ID: " + config.Controller.fp_id + "; NVRAM rev: " + config.Controller.nv_rev + "; LLC mode: " + config.Controller.mode  );
				logger.Info("; Instrument SN: " + config.Instrument.sn + "; Instrument PN: " + config.Instrument.pn + "; Instrument Injector Configuration: " + config.Instrument.pump);
			}

			// Back up some NVRAM parameters in local file for restoring use
			BackupNVRAMParameters();

			// There are three head slots, indexes 0 to 2. Writing hix selects a slot before its
			// head field is queried. Slots that report null or "NONE" stay null in HeadTypes.
			for (short i = 0; i < 3; i++)
			{
				INSTRUM instrum = new INSTRUM();
				instrum.hix = i;
				CheckStatus(presentationClient.Command(instrum, "hix"));
				while (CheckStatus(presentationClient.Query(instrum, "head"))>0)
					System.Threading.Thread.Sleep(100);

				if (instrum.head != null && instrum.head != "NONE" && i < config.HeadTypes.Length)
					config.HeadTypes[i] = instrum.head;

				// For a fluorescence head, the filter in place is read. If several slots report
				// HD_FLUO, the last one's value is kept.
				if (instrum.head == "HD_FLUO")
				{
					HD_FLUO hdFluo = new HD_FLUO();
					while (CheckStatus(presentationClient.Query(hdFluo, "fsn")) > 0)
						System.Threading.Thread.Sleep(100);
					config.currentActiveFilter = hdFluo.fsn;
				}
			}

			// load LLC and Loader versions
			config.LoaderVersion = presentationClient.SessionClient.TransportClient.DataLink.Loader.LoaderVersion;

		}
		/// <summary>
		/// Fills config.Controller, Instrument, plateMove and plateRef; each Query lists the fields
		/// to fetch into the given structure. The non-volatile dictionary is read through
		/// llcClient, which runs its own action on the same presentation client.
		/// </summary>
		private void ReadInstrumentParameters()
		{
			log4net.ILog logger = log4net.LogManager.GetLogger(typeof(InstrumentClient));
			CheckStatus(presentationClient.Query(
				config.Controller, "pn", "sn", "fp_id", "fp_rev", "fw_id", "fw_rev", "nv_rev", "mode"));
			CheckStatus(presentationClient.Query(config.Instrument, "pn", "sn", "pump"));			
			CheckStatus(presentationClient.Query(
				config.plateMove, "code", "col", "row", "vx", "vy" ));
			CheckStatus(presentationClient.Query(
				config.plateRef, "col", "row", "ca", "ra", "cf", "rf", "cl", "rl"));

			// Get the instrument's NVDeviceValue
			config.NVDValue = llcClient.ReadNonVolatileDictionary();

			if (logger.IsDebugEnabled)
				logger.Debug("AFTER READING FROM INSTRUMENT: " + InstrumentConfigDataToString());
		}
		/// <summary>
		/// Copies the values just read into the "NVRam" settings section, under the keys that
		/// ReadInstrumentParametersFromConfigFile reads back. The controller ids and revisions are
		/// saved, but only mode is read back. One Save at the end stores everything.
		/// </summary>
		private void BackupNVRAMParameters() 
		{
			//Controller
			ConfigSettings.Application.SetValue("NVRam", "LLC_mode", config.Controller.mode);
			ConfigSettings.Application.SetValue("NVRam", "LLC_fp_id", config.Controller.fp_id);
			ConfigSettings.Application.SetValue("NVRam", "LLC_fp_rev", config.Controller.fp_rev);
			ConfigSettings.Application.SetValue("NVRam", "LLC_fw_id", config.Controller.fw_id);
			ConfigSettings.Application.SetValue("NVRam", "LLC_fw_rev", config.Controller.fw_rev);
			ConfigSettings.Application.SetValue("NVRam", "LLC_nv_rev", config.Controller.nv_rev);

			//Instrument
			ConfigSettings.Application.SetValue("NVRam", "INSTRUM_pn", config.Instrument.pn);
			ConfigSettings.Application.SetValue("NVRam", "INSTRUM_sn", config.Instrument.sn);

			//PlateRef
			ConfigSettings.Application.SetValue("NVRam", "PLATE_REF_col", config.plateRef.col);
			ConfigSettings.Application.SetValue("NVRam", "PLATE_REF_row", config.plateRef.row);
			ConfigSettings.Application.SetValue("NVRam", "PLATE_REF_ca", config.plateRef.ca);
			ConfigSettings.Application.SetValue("NVRam", "PLATE_REF_ra", config.plateRef.ra);
			ConfigSettings.Application.SetValue("NVRam", "PLATE_REF_cf", config.plateRef.cf);
			ConfigSettings.Application.SetValue("NVRam", "PLATE_REF_rf", config.plateRef.rf);
			ConfigSettings.Application.SetValue("NVRam", "PLATE_REF_cl", config.plateRef.cl);
			ConfigSettings.Application.SetValue("NVRam", "PLATE_REF_rl", config.plateRef.rl);

			//PlateMove
			ConfigSettings.Application.SetValue("NVRam", "PLATE_MOVE_vx", config.plateMove.vx);
			ConfigSettings.Application.SetValue("NVRam", "PLATE_MOVE_vy", config.plateMove.vy);

			// NVDValue
			if (IsNVDValueValid(config.NVDValue))
			{
				ConfigSettings.Application.SetValue("NVRam", "NVDValue", config.NVDValue);
			}
			else
			{
				log4net.ILog logger = log4net.LogManager.GetLogger(typeof(InstrumentClient));
				if (logger.IsInfoEnabled)
					logger.Info("Instrument's NVDValue is invalid: " + (config.NVDValue ?? ""));

				string configFileValue = (string)ConfigSettings.Application.GetValue("NVRam", "NVDValue", typeof(string));
				if (IsNVDValueValid(configFileValue))
				{
					// restores the value to the instrument
					llcClient.WriteNonVolatileDictionary(configFileValue);
					config.NVDValue = configFileValue;
					if (logger.IsInfoEnabled)
						logger.Info("Instrument's NVDValue is restored to: " + configFileValue);
				}
				else if (logger.IsInfoEnabled)
					logger.Info("Configuration file's NVDValue is invalid: " + (configFileValue ?? ""));
			}

			ConfigSettings.Application.Save();
		}
		/// <summary>
		/// Returns true if the passed NVD value is valid.
		/// Valid format: Multiple NVDEF value pairs separated by the semi-collon(';').
		///   each NVDEF value pair: <digit or character 'A' - 'Z'/'a' - 'z'>:<digit and/or comma(',')>
		/// </summary>
		/// <param name="nvdValue">NVD value string</param>
		private bool IsNVDValueValid(string nvdValue)
		{
			// Null and the empty string are invalid.
			if (string.IsNullOrEmpty(nvdValue))
				return false;

			string[] pairs = nvdValue.Split(';');
			if (pairs.Length < 1)
				return false;

			// Example: "1:2,3;A:45;" splits into "1:2,3", "A:45" and "". The trailing empty piece
			// is skipped, so the value is valid. "1:2;;A:4" has an empty middle piece with no
			// colon, so it is invalid.
			for (int i = 0; i < pairs.Length; i++)
			{
				string pairString = pairs[i];
				// Only the last piece may be empty, which allows one trailing semicolon.
				if (i == pairs.Length - 1 && string.IsNullOrEmpty(pairString))
					continue;

				string[] tokens = pairString.Split(':');
				// Only the first two colon-separated tokens are checked, so "A:1:x" passes. An
				// empty name or an empty value also passes, as in ":5".
				if (tokens.Length < 2)
					return false;

				string nvdefName = tokens[0];
				string nvdefValue = tokens[1];
				foreach(char c in nvdefName)
				{
					// Names may contain digits and ASCII letters only.
					if (!Char.IsDigit(c) && (c < 'A' || c > 'Z') && (c < 'a' || c > 'z'))
						return false;
				}

				foreach (char c in nvdefValue)
				{
					if (!Char.IsDigit(c) && c != ',')
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Reads the settings backup into config and writes it to the instrument, logging config
		/// before and after the write at debug level. Unboxing a null setting to int or short in
		/// the read throws NullReferenceException; only that exception is logged here, with its
		/// stack trace, before it is thrown again. Other exceptions pass through unlogged.
		/// </summary>
		private void RestoreInstrumentParametersFromConfigFile()
		{
			log4net.ILog logger = log4net.LogManager.GetLogger(typeof(InstrumentClient));

			try
			{
				ReadInstrumentParametersFromConfigFile();
				if (logger.IsDebugEnabled)
					logger.Debug("BEFORE WRITE TO NVRAM: "+InstrumentConfigDataToString());

				WriteInstrumentConfigDataToNVRAM();
				if (logger.IsDebugEnabled)
					logger.Debug("AFTER WRITE TO NVRAM: " + InstrumentConfigDataToString());
			}
			catch(NullReferenceException error)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error(error.StackTrace, error);
				}
				throw error;
			}
		}
		/// <summary>
		/// Writes config to the instrument in a fixed order. First nv is sent as -1 and the link is
		/// reconnected. Then pn and sn, the plateRef fields, and vx and vy are sent. Last comes
		/// mode together with nv set to 1, followed by the dictionary. The value nv = 1 is only
		/// sent in that final Controller command.
		/// </summary>
		private void WriteInstrumentConfigDataToNVRAM()		
		{
			// clear nv so it does not try to write to NVRAM yet
			config.Controller.nv = -1;
			CheckStatus(presentationClient.Command(config.Controller, "nv"));

			((LLCClient)this.InstrumentClient).DisconnectAndConnect();

			// The rest of this function assumes nv == 1
			config.Controller.nv = 1;
			
			CheckStatus(presentationClient.Command(config.Instrument, "pn", "sn"));
			CheckStatus(presentationClient.Command(config.plateRef, "col", "row", "ca", "ra", "cf", "rf", "cl", "rl"));
			CheckStatus(presentationClient.Command(config.plateMove, "vx", "vy" ));

			CheckStatus(presentationClient.Command(config.Controller, "mode", "nv"));

			// Write NVD value to instrument
			llcClient.WriteNonVolatileDictionary(config.NVDValue);
		}
		/// <summary>
		/// Builds a one-line dump of the restored fields for the debug log. Null fields appear as
		/// empty text.
		/// </summary>
		private string InstrumentConfigDataToString()
		{
			return "Instrument Data: " +
				"  pn: " + config.Instrument.pn +
				";   sn: " + config.Instrument.sn +
				";   col: " + config.plateRef.col +
				";   row: " + config.plateRef.row +
				";   ca: " + config.plateRef.ca +
				";   ra: " + config.plateRef.ra +
				";   cf: " + config.plateRef.cf +
				";   rf: " + config.plateRef.rf +
				";   cl: " + config.plateRef.cl +
				";   rl: " + config.plateRef.rl +
				";   vx: " + config.plateMove.vx +
				";   vy: " + config.plateMove.vy +
				";   mode: " + config.Controller.mode +
				";   nv: " + config.Controller.nv +
				";   NVDValue: " + config.NVDValue;
		}
		/// <summary>
		/// Loads the restore values from the "NVRam" section, under the keys BackupNVRAMParameters
		/// writes. Each value is cast to the field's type, so a stored value of a different boxed
		/// type throws InvalidCastException.
		/// </summary>
		private void ReadInstrumentParametersFromConfigFile() 
		{
			config.Instrument.pn = (string)ConfigSettings.Application.GetValue("NVRam", "INSTRUM_pn", typeof(string));
			config.Instrument.sn = (string)ConfigSettings.Application.GetValue("NVRam", "INSTRUM_sn", typeof(string));

			config.plateRef.col = (int)ConfigSettings.Application.GetValue("NVRam", "PLATE_REF_col", typeof(int));
			config.plateRef.row = (int)ConfigSettings.Application.GetValue("NVRam", "PLATE_REF_row", typeof(int));
			config.plateRef.ca = (int)ConfigSettings.Application.GetValue("NVRam", "PLATE_REF_ca", typeof(int));
			config.plateRef.ra = (int)ConfigSettings.Application.GetValue("NVRam", "PLATE_REF_ra", typeof(int));
			config.plateRef.cf = (int)ConfigSettings.Application.GetValue("NVRam", "PLATE_REF_cf", typeof(int));
			config.plateRef.rf = (int)ConfigSettings.Application.GetValue("NVRam", "PLATE_REF_rf", typeof(int));
			config.plateRef.cl = (int)ConfigSettings.Application.GetValue("NVRam", "PLATE_REF_cl", typeof(int));
			config.plateRef.rl = (int)ConfigSettings.Application.GetValue("NVRam", "PLATE_REF_rl", typeof(int));

			config.plateMove.vx = (int)ConfigSettings.Application.GetValue("NVRam", "PLATE_MOVE_vx", typeof(int));
			config.plateMove.vy = (int)ConfigSettings.Application.GetValue("NVRam", "PLATE_MOVE_vy", typeof(int));

			config.Controller.mode = (short)ConfigSettings.Application.GetValue("NVRam", "LLC_mode", typeof(short));

			config.NVDValue = (string)ConfigSettings.Application.GetValue("NVRam", "NVDValue", typeof(string));
			// A missing dictionary becomes "", so it is later sent and logged as empty text rather
			// than null.
			if(config.NVDValue == null)
			{
				config.NVDValue = "";
			}
		}
	}

	/// <summary>
	/// Creates the parameter structure for a named head type and, for the known types, fills it
	/// from the instrument. HeadParams is null when no such type exists, or when the query failed
	/// with any instrument error other than an invalid head.
	/// </summary>
	internal class DetectHeadAction : LLCAction
	{
		private object headParams;

		public DetectHeadAction(string headType)
		{
			Type instrumType = typeof(INSTRUM);
			// Example: for headType "HD_FLUO", the full name "X.INSTRUM" becomes "X.HD_FLUO",
			// which is looked up in the assembly that defines INSTRUM. CreateInstance returns null
			// when no such type exists.
			string headFullName = instrumType.FullName.Replace(instrumType.Name, headType);
			headParams = (instrumType.Assembly.CreateInstance(headFullName));
		}

		public object HeadParams { get { return headParams; } }

		protected override void Execute()
		{
			// For an unknown head type there is nothing to query, and HeadParams stays null.
			if (headParams == null)
				return;

			try
			{
				// Types other than these three are returned as created, without any query.
				if (headParams.GetType() == typeof(HD_FLUO))
				{
					FluoQuery();
				}
				else if (headParams.GetType() == typeof(HD_LPMT))	// LPMT Non-specific
				{
					CheckStatus(presentationClient.Query(headParams, "pn", "sn"));
				}
                else if (headParams.GetType() == typeof(HD_ABSB))
                {
                    CheckStatus(presentationClient.Query(headParams, "pn", "sn"));
                }
			}
			catch (InstrumentErrorException error)
			{
				// An invalid head is reported to the caller. Any other instrument error is treated
				// as no head. Aborts are not caught here, so they always propagate.
				if (error.ErrorCode == (int)LLC_ERROR.ERROR_HEAD_INVALID)
					throw;

				headParams = null;
			}
		}
		/// <summary>
		/// Reads the head's part and serial numbers, runs PROT_FLUO with go set to 2, and waits
		/// until go is no longer pending. Only after the protocol has finished does it read fpn,
		/// fsn and fsg.
		/// </summary>
		protected void FluoQuery()
		{
			OPMODE opmode = new OPMODE();
			opmode.prot = "PROT_FLUO";
			opmode.go = 2;
			try
			{
				CheckStatus(presentationClient.Query(headParams, "hpn", "hsn"));
				CheckStatus(presentationClient.Command(opmode, "prot", "go"));
				while (CheckStatus(presentationClient.Query(opmode, "go")) > 0)
					Thread.Sleep(100);
				CheckStatus(presentationClient.Query(headParams, "fpn", "fsn", "fsg"));
			}
			catch (InstrumentErrorException error)
			{
				switch ((LLC_ERROR)error.ErrorCode)
				{
					// A missing filter is not an error: fsg is set to "NOFILTER", and the fields
					// already read stay as they are.
					case LLC_ERROR.ERROR_HEAD_NOFILTER:
						(headParams as HD_FLUO).fsg = "NOFILTER";
						break;
					default:
						throw;
				}
			}
			catch (InstrumentAbortException)
			{
				// go = -1 is sent to stop the protocol before the abort is passed on. The returned
				// status is ignored.
				opmode.go = -1;
				presentationClient.Command(opmode, "go");
				throw;
			}
		}
	}

	/// <summary>
	/// Polls door_closed and y_door into SensorStatus until the query is no longer pending.
	/// </summary>
	internal class ReadSensorsAction : LLCAction
	{
		private OINT sensorStatus = new OINT();

		public OINT SensorStatus
		{
			get { return sensorStatus; }
		}
		protected override void Execute()
		{
			// Read safety equipment
			while (CheckStatus(presentationClient.Query(sensorStatus, new string[] { "door_closed", "y_door" })) > 0)
				System.Threading.Thread.Sleep(100);
		}
	}

	/// <summary>
	/// Detects plate presence from plate sensor
	/// </summary>
	internal class PlateDetectAction : LLCAction
	{

		/// <summary>
		/// Holds the plate reading. After Execute it is always 1 or 0.
		/// </summary>
		private INSTRUM instrum = new INSTRUM();

		public int PlateStatus
		{
			get { return instrum.plate; }
		}
		protected override void Execute()
		{
			ExecuteDetect(presentationClient, llcClient);
		}
			
		/// <summary>
		/// Sets the link and client itself, so it can be called directly without Start or
		/// ExecuteDirect.
		/// </summary>
		public void ExecuteDetect(SerialProtocol.PresentationClient presentationClient, LLCClient llcClient)
		{
			this.presentationClient = presentationClient;
			this.llcClient = llcClient;
			// Read plate detect sensor
			while (CheckStatus(presentationClient.Query(instrum, "plate")) > 0)
				System.Threading.Thread.Sleep(100);

			// On a negative reading, the PLATE_DET protocol is run and waited for, then the sensor
			// is read again.
			if (instrum.plate < 0)
			{
				// Execute plate detect protocol
				OPMODE opmode = new OPMODE();
				opmode.prot = "PLATE_DET";
				opmode.go = 1;
				CheckStatus(presentationClient.Command(opmode, "prot", "go"));

				try
				{
					while (CheckStatus(presentationClient.Query(opmode, "go")) > 0)
						System.Threading.Thread.Sleep(100);
				}
				catch (InstrumentAbortException)
				{
					// Stops the protocol before the abort propagates.
					opmode.go = -1;
					presentationClient.Command(opmode, "go");
					throw;
				}

				// Read plate detect sensor
				while (CheckStatus(presentationClient.Query(instrum, "plate")) > 0)
					System.Threading.Thread.Sleep(100);
			}

			// Example: a reading of -1 runs the protocol, and a new reading of 0 gives false. A
			// PlateDetect setting of true still turns that into 1. With no PlateDetect key, the
			// measured result is kept.
			bool detected = instrum.plate > 0;

			// Check if user wants to have plate detection present or not present always
			ConfigSettings.Application.Load();
			detected = (bool)ConfigSettings.Application.GetValue("Communications", "PlateDetect", detected);

			if (detected)
				instrum.plate = 1;
			else
				instrum.plate = 0;

		}
	}
}

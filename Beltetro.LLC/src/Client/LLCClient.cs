/*
 * Runs instrument work as action objects tied to the serial presentation layer. InstrumentAction
 * gives an action a background thread with abort, completion and stop signals. LLCAction adds the
 * link, the status and error handling that instrument requests go through, and a plate move
 * helper. LLCClient implements each operation by building a fresh action and running it with
 * ExecuteDirect on the calling thread. Aborts reach those actions through the client's own check.
 */
using System;
using System.Collections;
using System.IO;
using Beltetro.LLC.Structures;
using System.Threading;

namespace Beltetro.LLC.Client
{
	internal abstract class InstrumentAction : IDisposable
	{
		/// <summary>
		/// Set only by Stop and never reset, so once Stop has been called, every later WaitStopped
		/// returns at once.
		/// </summary>
		private ManualResetEvent stoppedEvent = new ManualResetEvent(false);
		/// <summary>
		/// Reset by Start, and set by ThreadProc when Execute ends, whether or not it threw.
		/// </summary>
		private ManualResetEvent completeEvent = new ManualResetEvent(false);
		private bool aborted;
		private bool complete;
		private bool started;
		/// <summary>
		/// Holds what Execute threw on the background thread; WaitComplete throws it on the waiting
		/// thread.
		/// </summary>
		private Exception exception;
		private InstrumentClient client;
		private InstrumentCallback callback;

		/// <summary>
		/// Clears the callback and sets aborted, so a running Execute stops at its next abort
		/// check. If the action was ever started, it waits for it to finish, then closes both
		/// events. The null check makes a second Dispose do nothing.
		/// </summary>
		public virtual void Dispose()
		{
			if (completeEvent != null)
			{
				callback = null;
				aborted = true;
				if (started)
					completeEvent.WaitOne();
				stoppedEvent.Close();
				stoppedEvent = null;
				completeEvent.Close();
				completeEvent = null;
			}
		}
		/// <summary>
		/// Blocks until Execute ends, then throws its exception, if any, on this thread.
		/// </summary>
		public void WaitComplete()
		{
			completeEvent.WaitOne();
			if (exception != null)
				throw exception;
		}
		public void WaitStopped()
		{
			stoppedEvent.WaitOne();
		}
		public bool IsComplete
		{
			get { return complete; }
		}
		public void Abort()
		{
			aborted = true;
		}
		public bool IsAborted
		{
			get { return aborted; }
		}
		public InstrumentClient InstrumentClient
		{
			get { return client; }
		}

		/// <summary>
		/// Resets the flags and the completion event left by an earlier run, then runs Execute on a
		/// new background thread, which does not keep the process alive.
		/// </summary>
		public void Start(InstrumentClient instrumentClient, InstrumentCallback callbackMethod)
		{
			client = instrumentClient;
			callback = callbackMethod;
			aborted = false;
			complete = false;
			exception = null;
			completeEvent.Reset();
			started = true;
			Thread thread = new Thread(new ThreadStart(ThreadProc));
			thread.IsBackground = true;
			thread.Start();
		}
		public void Stop()
		{
			stoppedEvent.Set();
		}

		protected virtual void Execute()
		{			
		}
		protected void CheckAbort()
		{
			if (IsAborted)
				throw new InstrumentAbortException();
		}
		/// <summary>
		/// The callback runs after completeEvent is set, so a waiter may resume before it runs.
		/// Exceptions from the callback are swallowed.
		/// </summary>
		private void ThreadProc()
		{
			try
			{
				Execute();
			}
			catch (Exception error)
			{
				exception = error;
			}

			complete = true;
			completeEvent.Set();
			try
			{
				if (callback != null)
					callback(client);
			}
			catch
			{
			}
		}
	}
	internal class LLCAction : InstrumentAction
	{
		protected LLCClient llcClient;
		protected SerialProtocol.PresentationClient presentationClient;

		/// <summary>
		/// The link fields are set before base.Start so they are in place when Execute runs on the
		/// new thread.
		/// </summary>
		public void Start(LLCClient client, InstrumentCallback callback)
		{
			llcClient = client;
			presentationClient = llcClient.PresentationClient;
			base.Start(client, callback);
		}
		/// <summary>
		/// Writes the target, row and column, starts PLATE_MOVE, and polls go until it is done. On
		/// abort, go = -1 stops the motion before the abort propagates.
		/// </summary>
		protected void MoveToPos(PlateTargets target, int row, int col)
		{
			PLATE_MOVE plateMove = new PLATE_MOVE();
			plateMove.code = (short)target;
			plateMove.row = (short)(row);
			plateMove.col = (short)(col);
			CheckStatus(presentationClient.Command(plateMove, "code", "row", "col"));

			OPMODE opmode = new OPMODE();
			opmode.prot = "PLATE_MOVE";
			opmode.go = 1;
			CheckStatus(presentationClient.Command(opmode, "prot", "go"));

			try
			{
				while (CheckStatus(presentationClient.Query(opmode, "go")) > 0)
					Thread.Sleep(100);
			}
			catch (InstrumentAbortException)
			{
				opmode.go = -1;
				presentationClient.Command(opmode, "go");
				throw;
			}

			// Unless motion diagnostics are logged, waits 100 ms and then polls RESULT r while the
			// query returns 0, so it returns at the first nonzero status. A negative status goes
			// through CheckError, which either throws or yields 1.
			bool logMotionDiagnosticData = (bool)ConfigSettings.Application.GetValue("Communications", "LogMotionDiagnosticData", false);
			if (!logMotionDiagnosticData)
			{
				// Waits for 100ms for the movement
				Thread.Sleep(100);

				RESULT r = new RESULT();
				while (CheckStatus(presentationClient.Query(r, "r")) == 0)
					Thread.Sleep(100);
			}

		}
		
		/// <summary>
		/// Hides the base CheckAbort, so each check inside an LLCAction, including the one in
		/// CheckStatus, also asks the client. This is how actions run through ExecuteDirect see an
		/// abort.
		/// </summary>
		protected void CheckAbort() 
		{
			llcClient.CheckUninitialize();
			base.CheckAbort();
		}
		/// <summary>
		/// Runs Execute on the calling thread with the given link and client, without the thread,
		/// events or callback of Start. Exceptions reach the caller directly.
		/// </summary>
		public void ExecuteDirect(SerialProtocol.PresentationClient presClient, LLCClient llcClient)
		{
			presentationClient = presClient;
			this.llcClient = llcClient;
			Execute();
		}
		/// <summary>
		/// Each request and poll passes through here, so every round trip is also an abort check.
		/// </summary>
		protected int CheckStatus(int status)
		{
			CheckAbort();
			return CheckError(status);
		}
		/// <summary>
		/// Example: a request returns -1, and the EXCEPTION record is read until that query is no
		/// longer pending. Code 0 returns 1, which a polling loop treats as pending, so it queries
		/// again. A nonzero code becomes InstrumentErrorException. The code is written back as 0
		/// and waited for before the throw, so the next request does not see the same error.
		/// </summary>
		protected int CheckError(int status)
		{
			if (status < 0)
			{
				EXCEPTION exception = new EXCEPTION();
				
				do
					Thread.Sleep(100);
				while (presentationClient.Query(exception, "code", "s") > 0);
				if (exception.code == 0)
					return 1;

				InstrumentErrorException error = new InstrumentErrorException(exception.code, exception.s);
				exception.code = 0;
				presentationClient.Command(exception, "code");

				do
					Thread.Sleep(100);
				while (presentationClient.Query(exception, "code") > 0);
				
				throw error;
			}
			return status;
		}
		/// <summary>
		/// Reads the EXCEPTION record until the query is done and, if a code is stored, writes 0 to
		/// clear it. Failed requests go through CheckError and can throw.
		/// </summary>
		protected void ClearException()
		{	
			EXCEPTION exception = new EXCEPTION();
			do
				Thread.Sleep(100);
			while (CheckError(presentationClient.Query( exception, "code", "s" ))>0 ) 
				;
			if (exception.code != 0)
			{
				exception.code = 0;
				CheckError(presentationClient.Command(exception, "code"));
				Thread.Sleep(100);
			}
		}

	}
	/// <summary>
	/// The instrument on the serial link. The work is done by LLCActions run on the calling
	/// thread (the client's action thread for the Begin* work).
	/// </summary>
	public class LLCClient : InstrumentClient
	{
		/// <summary>
		/// One link per client, shared by every action the client runs.
		/// </summary>
		private SerialProtocol.PresentationClient presentationClient = new SerialProtocol.PresentationClient();

		public SerialProtocol.PresentationClient PresentationClient
		{
			get { return presentationClient; }
		}

		/// <summary>
		/// Called at each abort check of an LLCAction: the action stops once the client's action
		/// was aborted, which Uninitialize does too.
		/// </summary>
		public void CheckUninitialize()
		{
			CheckAbort();
		}

		/// <summary>
		/// Connects again with the settings in force, waiting for the link as at start.
		/// </summary>
		public void DisconnectAndConnect()
		{
			Disconnect();
			Connect();
		}

		/// <summary>
		/// Connects using the port from the settings with wait on, so the call blocks until the
		/// link answers or an abort or instrument error ends it.
		/// </summary>
		protected override void Connect()
		{
			new InitializeAction(null, true).ExecuteDirect(presentationClient, this);
		}

		/// <summary>
		/// Only an open link is disconnected, so calling this while disconnected does nothing.
		/// </summary>
		protected override void Disconnect()
		{
			if (presentationClient.Connected)
				presentationClient.Disconnect();
		}

		protected override InstrumentConfig DetectConfig()
		{
			// Each call builds a fresh action, so no state carries over between detections.
			DetectConfigAction detectConfig = new DetectConfigAction();
			detectConfig.ExecuteDirect(presentationClient, this);
			return detectConfig.Config;
		}

		public override object DetectHead(string headType)
		{
			DetectHeadAction detectHead = new DetectHeadAction(headType);
			detectHead.ExecuteDirect(presentationClient, this);
			return detectHead.HeadParams;
		}

		public override int DetectPlate()
		{
			PlateDetectAction plateDetect = new PlateDetectAction();
			plateDetect.ExecuteDirect(presentationClient, this);
			return plateDetect.PlateStatus;
		}

		public override OINT ReadSensors()
		{
			ReadSensorsAction readSensors = new ReadSensorsAction();
			readSensors.ExecuteDirect(presentationClient, this);
			return readSensors.SensorStatus;
		}

		public override string ReadNonVolatileDictionary()
		{
			NonVolatileDictionaryAction readDictionary = new NonVolatileDictionaryAction(null);
			readDictionary.ExecuteDirect(presentationClient, this);
			return readDictionary.Value;
		}

		public override void WriteNonVolatileDictionary(string value)
		{
			new NonVolatileDictionaryAction(value).ExecuteDirect(presentationClient, this);
		}

		protected override void ReadAbs(int head, BitArray wells, PROT_ABSB protocol, bool multiRead)
		{
			// Each read hands its results to the client's AddReadResult as the action produces
			// them.
			new ReadAction(head, wells, protocol, multiRead, new ReadResultHandler(AddReadResult))
				.ExecuteDirect(presentationClient, this);
		}

		protected override void ReadLumi(int head, BitArray wells, PROT_LUMI protocol, bool multiRead)
		{
			new ReadAction(head, wells, protocol, multiRead, new ReadResultHandler(AddReadResult))
				.ExecuteDirect(presentationClient, this);
		}

		protected override void ReadFluo(int head, BitArray wells, PROT_FLUO protocol, bool multiRead)
		{
			new ReadAction(head, wells, protocol, multiRead, new ReadResultHandler(AddReadResult))
				.ExecuteDirect(presentationClient, this);
		}

		protected override bool MoveDoor(bool close)
		{
			DoorAction door = new DoorAction(close);
			door.ExecuteDirect(presentationClient, this);
			return door.PlateDetected;
		}

		protected override void ShakePlate(PlateTargets target, int xDiameter, int yDiameter, int speed, int seconds,
			TimeElapsedCallback timeElapsed)
		{
			new ShakeAction(target, xDiameter, yDiameter, speed, seconds, timeElapsed)
				.ExecuteDirect(presentationClient, this);
		}

		protected override void Incubate(int seconds, TimeElapsedCallback timeElapsed)
		{
			new IncubateAction(seconds, timeElapsed).ExecuteDirect(presentationClient, this);
		}

		protected override void Dispense(int pump, short volume, short rate, string wellMap)
		{
			new DispenseAction(pump, volume, rate, wellMap).ExecuteDirect(presentationClient, this);
		}

		protected override void Pump(PUMP pump)
		{
			new PumpAction(pump).ExecuteDirect(presentationClient, this);
			// pumpsInitialized is set only after PumpAction returns without throwing, and only
			// when the act string contains 'I'.
			if (pump.act.IndexOf('I') >= 0)
				pumpsInitialized = true;
		}

		protected override PLATE_REF PositionCalibration(PlateTargets target, int row, int col, object protocol,
			int gridCount, int stepsBetweenSamples, PLATE_REF plateRef)
		{
			// Stored offsets come in place of the protocol (plateRef is always null)
			PositionCalibrationAction calibration = new PositionCalibrationAction(target, row, col,
				plateRef != null ? plateRef : protocol, gridCount, stepsBetweenSamples);
			calibration.ExecuteDirect(presentationClient, this);
			return calibration.PlateRef;
		}

		protected override void LDFUpdate(FileInfo[] files)
		{
			new LDFUpdateAction(files).ExecuteDirect(presentationClient, this);
		}

		public override void ActivatePMT(bool state)
		{
			new PMTAction(state).ExecuteDirect(presentationClient, this);
		}

		public override void ActivateHeater(float temperature)
		{
			new HeaterAction(temperature).ExecuteDirect(presentationClient, this);
		}

		public override float ReadTemperature()
		{
			ReadTemperatureAction readTemperature = new ReadTemperatureAction();
			readTemperature.ExecuteDirect(presentationClient, this);
			return readTemperature.Temperature;
		}

		public override void SetSleepMode(bool state)
		{
			new SleepModeAction(state).ExecuteDirect(presentationClient, this);
		}

		public override void MovePlate(PlateTargets target, int row, int col)
		{
			new MovePlateAction(target, row, col).ExecuteDirect(presentationClient, this);
		}
	}
}

using System;
using System.Collections;
using System.IO;
using System.Threading;
using Beltetro.SerialProtocol;
using Beltetro.LLC.Structures;

namespace Beltetro.LLC.Client
{
    // The instrument callbacks are mapped on the LLC signals
    public delegate void InstrumentCallback(InstrumentClient client);
    /// <summary>
    /// Receives the elapsed time as a long; the unit is not fixed by this declaration.
    /// </summary>
    public delegate void TimeElapsedCallback(long timeElapsed);

	/// <summary>
	/// Drives one instrument. Each Begin* call runs the work on its own background thread (an
	/// InstrumentAction) and calls back on that thread when it is over; the matching End* call
	/// returns the result or rethrows the error of the work. Only one action runs at a time. The
	/// device work itself is done by the derived client (LLCClient: the instrument on the serial
	/// link; SimulatorClient: the simulated instrument).
	/// </summary>
	public abstract class InstrumentClient : IDisposable
	{
		private delegate object ActionWork();

		/// <summary>
		/// Runs one piece of device work on the action thread and keeps its result for End*.
		/// </summary>
		private class ClientAction : InstrumentAction
		{
			private ActionWork work;
			private object result;

			public ClientAction(ActionWork work)
			{
				this.work = work;
			}
			public object Result
			{
				get { return result; }
			}
			protected override void Execute()
			{
				workerAction = this;
				result = work();
			}
		}

		// The action of the thread that runs it, so CheckAbort knows which action to look at.
		[ThreadStatic]
		private static ClientAction workerAction;

		private object actionLock = new object();
		private ClientAction action;
		// The action counts as running until its callback has returned; the callback's own thread
		// may start the next action from inside the callback.
		private bool callbackDone = true;
		private Thread callbackThread;

		private Queue readResults = new Queue();
		private InstrumentCallback readResultCallback;

		protected bool initialized;
		protected bool pumpsInitialized;

		/// <summary>
		/// Raised when the instrument is lost without being asked to uninitialize.
		/// </summary>
		public event InstrumentCallback Uninitialized;

		public bool Initialized
		{
			get { return initialized; }
		}

		public bool PumpsInitialized
		{
			get { return pumpsInitialized; }
		}

		public bool ActionRunning
		{
			get
			{
				lock (actionLock)
					return !callbackDone && callbackThread != Thread.CurrentThread;
			}
		}

		#region Life
		public void Uninitialize(bool wait)
		{
			AbortAction(wait);
			initialized = false;
			pumpsInitialized = false;
			Disconnect();
		}

		public void AbortAction()
		{
			AbortAction(false);
		}

		/// <summary>
		/// Asks the running action to stop; with wait the call returns once its work is over.
		/// </summary>
		public void AbortAction(bool wait)
		{
			ClientAction running = action;
			if (running == null || running.IsComplete)
				return;
			running.Abort();
			if (wait)
			{
				try
				{
					running.WaitComplete();
				}
				catch (Exception)
				{
				}
			}
		}

		public virtual void Dispose()
		{
			if (initialized)
				Uninitialize(true);
			else
				AbortAction(true);
		}

		/// <summary>
		/// Shows or hides the client's own window; the base client has none.
		/// </summary>
		public virtual void ShowForm(bool show)
		{
		}

		/// <summary>
		/// Marks the client uninitialized after the instrument was lost, and tells the listeners.
		/// </summary>
		protected void RaiseUninitialized()
		{
			if (!initialized)
				return;
			initialized = false;
			pumpsInitialized = false;
			if (Uninitialized != null)
				Uninitialized(this);
		}

		/// <summary>
		/// Throws InstrumentAbortException when the action running on this thread was aborted.
		/// </summary>
		protected void CheckAbort()
		{
			if (workerAction != null && workerAction.IsAborted)
				throw new InstrumentAbortException();
		}
		#endregion

		#region Actions
		private void StartAction(ActionWork work, InstrumentCallback callback)
		{
			ClientAction newAction = new ClientAction(work);
			lock (actionLock)
			{
				if (action != null && !action.IsComplete)
					throw new InvalidOperationException("Instrument Busy");
				action = newAction;
				callbackDone = false;
				callbackThread = null;
			}
			newAction.Start(this, delegate(InstrumentClient client)
			{
				ActionComplete(newAction, callback);
			});
		}

		private void ActionComplete(ClientAction doneAction, InstrumentCallback callback)
		{
			lock (actionLock)
			{
				if (action == doneAction)
					callbackThread = Thread.CurrentThread;
			}
			try
			{
				if (callback != null)
					callback(this);
			}
			finally
			{
				lock (actionLock)
				{
					if (action == doneAction)
					{
						callbackDone = true;
						callbackThread = null;
					}
				}
			}
		}

		private object EndAction()
		{
			ClientAction doneAction = action;
			if (doneAction == null)
				throw new InvalidOperationException("No action started");
			doneAction.WaitComplete();
			return doneAction.Result;
		}

		public void BeginInitialize(InstrumentCallback callback)
		{
			StartAction(delegate
			{
				Connect();
				initialized = true;
				return null;
			}, callback);
		}

		public void EndInitialize()
		{
			EndAction();
		}

		public void BeginDetectConfig(InstrumentCallback callback)
		{
			StartAction(delegate { return DetectConfig(); }, callback);
		}

		public InstrumentConfig EndDetectConfig()
		{
			return (InstrumentConfig)EndAction();
		}

		public void BeginReadAbs(int head, BitArray wells, PROT_ABSB protocol, bool multiRead,
			InstrumentCallback resultCallback, InstrumentCallback callback)
		{
			BeginRead(delegate { ReadAbs(head, wells, protocol, multiRead); }, resultCallback, callback);
		}

		public void EndReadAbs()
		{
			EndAction();
		}

		public void BeginReadLumi(int head, BitArray wells, PROT_LUMI protocol, bool multiRead,
			InstrumentCallback resultCallback, InstrumentCallback callback)
		{
			BeginRead(delegate { ReadLumi(head, wells, protocol, multiRead); }, resultCallback, callback);
		}

		public void EndReadLumi()
		{
			EndAction();
		}

		public void BeginReadFluo(int head, BitArray wells, PROT_FLUO protocol, bool multiRead,
			InstrumentCallback resultCallback, InstrumentCallback callback)
		{
			BeginRead(delegate { ReadFluo(head, wells, protocol, multiRead); }, resultCallback, callback);
		}

		public void EndReadFluo()
		{
			EndAction();
		}

		private delegate void ReadWork();

		private void BeginRead(ReadWork read, InstrumentCallback resultCallback, InstrumentCallback callback)
		{
			lock (readResults.SyncRoot)
			{
				readResults.Clear();
				readResultCallback = resultCallback;
			}
			StartAction(delegate
			{
				read();
				return null;
			}, callback);
		}

		/// <summary>
		/// Called by the read work for each reading; the result callback then drains the readings
		/// with GetReadResult.
		/// </summary>
		protected void AddReadResult(RESULT result)
		{
			InstrumentCallback callback;
			lock (readResults.SyncRoot)
			{
				readResults.Enqueue(result);
				callback = readResultCallback;
			}
			if (callback != null)
				callback(this);
		}

		/// <summary>
		/// Returns the next reading, or null when none is waiting.
		/// </summary>
		public RESULT GetReadResult()
		{
			lock (readResults.SyncRoot)
			{
				if (readResults.Count == 0)
					return null;
				return (RESULT)readResults.Dequeue();
			}
		}

		public void BeginMovePlate(PlateTargets target, int row, int col, InstrumentCallback callback)
		{
			StartAction(delegate
			{
				MovePlate(target, row, col);
				return null;
			}, callback);
		}

		public void EndMovePlate()
		{
			EndAction();
		}

		public void BeginCloseDoor(bool close, InstrumentCallback callback)
		{
			StartAction(delegate { return MoveDoor(close); }, callback);
		}

		/// <summary>
		/// Returns true when a plate was detected.
		/// </summary>
		public bool EndCloseDoor()
		{
			return (bool)EndAction();
		}

		public void BeginShakePlate(PlateTargets target, int xDiameter, int yDiameter, int speed, int seconds,
			TimeElapsedCallback timeElapsed, InstrumentCallback callback)
		{
			StartAction(delegate
			{
				ShakePlate(target, xDiameter, yDiameter, speed, seconds, timeElapsed);
				return null;
			}, callback);
		}

		public void EndShakePlate()
		{
			EndAction();
		}

		public void BeginIncubate(int seconds, TimeElapsedCallback timeElapsed, InstrumentCallback callback)
		{
			StartAction(delegate
			{
				Incubate(seconds, timeElapsed);
				return null;
			}, callback);
		}

		public void EndIncubate()
		{
			EndAction();
		}

		public void BeginDispense(int pump, short volume, short rate, string wellMap, InstrumentCallback callback)
		{
			StartAction(delegate
			{
				Dispense(pump, volume, rate, wellMap);
				return null;
			}, callback);
		}

		public void EndDispense()
		{
			EndAction();
		}

		public void BeginPump(PUMP pump, InstrumentCallback callback)
		{
			StartAction(delegate
			{
				Pump(pump);
				return null;
			}, callback);
		}

		public void EndPump()
		{
			EndAction();
		}

		/// <summary>
		/// With a PROT_* protocol the head is calibrated by a scan of grid x grid positions around
		/// (row, col); with a PLATE_REF the stored reference offsets in it are set.
		/// </summary>
		public void BeginPositionCalibration(PlateTargets target, int row, int col, object protocol,
			int gridCount, int stepsBetweenSamples, PLATE_REF plateRef, InstrumentCallback callback)
		{
			StartAction(delegate
			{
				return PositionCalibration(target, row, col, protocol, gridCount, stepsBetweenSamples, plateRef);
			}, callback);
		}

		public PLATE_REF EndPositionCalibration()
		{
			return (PLATE_REF)EndAction();
		}

		public void BeginLDFUpdate(FileInfo[] files, InstrumentCallback callback)
		{
			StartAction(delegate
			{
				LDFUpdate(files);
				return null;
			}, callback);
		}

		public void EndLDFUpdate()
		{
			EndAction();
		}
		#endregion

		#region Device work
		// Runs on the action thread.
		protected abstract void Connect();
		protected abstract void Disconnect();
		protected abstract InstrumentConfig DetectConfig();
		protected abstract void ReadAbs(int head, BitArray wells, PROT_ABSB protocol, bool multiRead);
		protected abstract void ReadLumi(int head, BitArray wells, PROT_LUMI protocol, bool multiRead);
		protected abstract void ReadFluo(int head, BitArray wells, PROT_FLUO protocol, bool multiRead);
		protected abstract bool MoveDoor(bool close);
		protected abstract void ShakePlate(PlateTargets target, int xDiameter, int yDiameter, int speed, int seconds,
			TimeElapsedCallback timeElapsed);
		protected abstract void Incubate(int seconds, TimeElapsedCallback timeElapsed);
		protected abstract void Dispense(int pump, short volume, short rate, string wellMap);
		protected abstract void Pump(PUMP pump);
		protected abstract PLATE_REF PositionCalibration(PlateTargets target, int row, int col, object protocol,
			int gridCount, int stepsBetweenSamples, PLATE_REF plateRef);
		protected abstract void LDFUpdate(FileInfo[] files);

		// Synchronous calls, on the caller's thread.
		public abstract object DetectHead(string headType);
		public abstract int DetectPlate();
		public abstract OINT ReadSensors();
		public abstract string ReadNonVolatileDictionary();
		public abstract void WriteNonVolatileDictionary(string value);
		public abstract void ActivatePMT(bool state);
		public abstract void ActivateHeater(float temperature);
		public abstract float ReadTemperature();
		public abstract void SetSleepMode(bool state);
		public abstract void MovePlate(PlateTargets target, int row, int col);

		public void CloseDoor(bool close)
		{
			MoveDoor(close);
		}
		#endregion
	}
}

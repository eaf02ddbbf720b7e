using System;
using System.Collections;
using System.IO;
using System.Threading;
using Beltetro.SerialProtocol;
using Beltetro.LLC.Structures;

namespace Beltetro.LLC.Client
{
	/// <summary>
	/// The simulated instrument, used instead of the serial link when the flash settings ask for
	/// the simulator. Its heads, pumps, plate, filter, connection and error come from SimulatorForm
	/// (shown by ShowForm). The work takes the time the request asks for (integration times,
	/// delays, volumes and rates) and is answered with values worked out from the request: an
	/// absorbance read first gives an open-beam and a dark reference per filter, then a reading per
	/// well whose OD grows with the well's place on the plate; light reads give counts that grow
	/// with the well's place and the integration time.
	/// </summary>
	public class SimulatorClient : InstrumentClient
	{
		// The head slots, as DetectConfig reports them.
		private const int lumiHead = 0;
		private const int fluoHead = 1;
		private const int absHead = 2;

		// Times in ms.
		private const int moveTime = 100;
		private const int wellMoveTime = 20;
		private const int doorTime = 300;

		private const float ambientTemperature = 25.0f;
		// Seconds the chamber takes to come 63% of the way to the heater setting.
		private const double heaterTimeConstant = 1.0;
		private const int maxNVDLength = 1856;
		private const int generalError = -1;

		// State set by SimulatorForm, under a lock on this client.
		private bool connection;
		public bool Luminometer = true;
		public bool Fluorescence = true;
		public bool Absorbance = true;
		public bool Pump1 = true;
		public bool Pump2 = true;
		public bool Plate = true;
		public bool Error;
		public string FilterColor = "Blue";

		private SimulatorForm form;
		private bool doorClosed = true;
		private bool pmtOn;
		private bool sleeping;
		private float heaterSetting = ambientTemperature;
		private float temperature = ambientTemperature;
		private DateTime temperatureTime = DateTime.Now;
		private string nonVolatileDictionary = "";
		private PLATE_REF plateRef = new PLATE_REF();

		/// <summary>
		/// Unticking Connection loses the simulated instrument the way a broken link does: the
		/// running work stops and Uninitialized is raised. Initializing waits until it is ticked.
		/// </summary>
		public bool Connection
		{
			get { return connection; }
			set
			{
				bool lost = connection && !value;
				connection = value;
				if (lost && initialized)
				{
					Thread thread = new Thread(new ThreadStart(ConnectionLost));
					thread.IsBackground = true;
					thread.Start();
				}
			}
		}

		private void ConnectionLost()
		{
			AbortAction(true);
			RaiseUninitialized();
		}

		public override void ShowForm(bool show)
		{
			if (form == null)
				form = new SimulatorForm(this);
			if (show)
				form.Show();
			else
				form.Hide();
		}

		public override void Dispose()
		{
			base.Dispose();
			if (form != null)
			{
				if (form.InvokeRequired)
					form.BeginInvoke(new System.Windows.Forms.MethodInvoker(form.Dispose));
				else
					form.Dispose();
				form = null;
			}
		}

		#region Simulation
		/// <summary>
		/// Every request first finds the instrument connected and free of error, and work stops
		/// when its action is aborted.
		/// </summary>
		private void CheckState()
		{
			CheckAbort();
			lock (this)
			{
				if (!connection)
					throw new InstrumentErrorException((int)EXCEPTION_CODES.REQ_TIMEOUT, "Not connected");
				if (Error)
					throw new InstrumentErrorException(generalError, "General Error");
			}
		}

		private void Delay(int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			CheckState();
			while (DateTime.Now < end)
			{
				Thread.Sleep((int)Math.Max(1, Math.Min(50, (end - DateTime.Now).TotalMilliseconds)));
				CheckState();
			}
		}

		/// <summary>
		/// The head in a slot, or null when the slot is empty.
		/// </summary>
		private string HeadType(int head)
		{
			lock (this)
			{
				switch (head)
				{
					case lumiHead:
						return Luminometer ? "HD_LPMT" : null;
					case fluoHead:
						return Fluorescence ? "HD_FLUO" : null;
					case absHead:
						return Absorbance ? "HD_ABSB" : null;
				}
				return null;
			}
		}

		private void CheckHead(int head, string headType)
		{
			CheckState();
			if (HeadType(head) != headType)
				throw new InstrumentErrorException((int)LLC_ERROR.ERROR_HEAD_INVALID, headType);
		}

		/// <summary>
		/// Pump 1, pump 2 or 3 for both; a missing pump does not answer.
		/// </summary>
		private void CheckPump(int pump)
		{
			lock (this)
			{
				if (((pump & 1) != 0 && !Pump1) || ((pump & 2) != 0 && !Pump2) || pump < 1 || pump > 3)
					throw new InstrumentErrorException((int)EXCEPTION_CODES.PUMP_COMM_TO, "Pump " + pump);
			}
		}

		private string FilterSignature()
		{
			lock (this)
				return (FilterColor == null || FilterColor.Length == 0) ? "NOFILTER" : FilterColor.ToUpper();
		}

		private string FilterSerial()
		{
			string signature = FilterSignature();
			return signature == "NOFILTER" ? "" : "SIMF" + signature;
		}

		/// <summary>
		/// The chamber follows the heater setting (ambient while the heater is off or asleep).
		/// </summary>
		private void UpdateTemperature()
		{
			lock (this)
			{
				DateTime now = DateTime.Now;
				float setting = sleeping ? ambientTemperature : heaterSetting;
				double seconds = (now - temperatureTime).TotalSeconds;
				temperature = (float)(setting + (temperature - setting) * Math.Exp(-seconds / heaterTimeConstant));
				temperatureTime = now;
			}
		}

		private void AddReading(ref int sequence, float value)
		{
			RESULT result = new RESULT();
			result.si = sequence++;
			result.r = value;
			AddReadResult(result);
		}

		/// <summary>
		/// Scanned reads take 9 readings per well on a 6-well plate, 5 on the others.
		/// </summary>
		private int ReadingsPerWell(BitArray wells, bool multiRead)
		{
			if (!multiRead)
				return 1;
			return wells.Length == 6 ? 9 : 5;
		}

		/// <summary>
		/// Light counts: 100 per ms of integration for the first well, growing with the well's
		/// place on the plate and by a tenth for each further reading of the well.
		/// </summary>
		private float Signal(int well, int reading, int integrationTime)
		{
			return 100f * (well + 1) * integrationTime / 1000f * (1f + 0.1f * reading);
		}

		private void Inject(int pump, short volume, short rate, int delay)
		{
			CheckPump(pump);
			Delay(volume * rate / 1000 + delay);
		}

		/// <summary>
		/// Light read shared by luminescence and fluorescence: injector 1, the first reading(s),
		/// injector 2, the second reading(s); a kinetic read (nk readings of tik) follows the
		/// injections.
		/// </summary>
		private void ReadLight(BitArray wells, bool multiRead, int time1, short volume1, short rate1, int delay1,
			int time2, short volume2, short rate2, int delay2, int kineticCount, int kineticTime)
		{
			int sequence = 0;
			int readings = ReadingsPerWell(wells, multiRead);
			Delay(moveTime);
			for (int well = 0; well < wells.Length; well++)
			{
				if (!wells[well])
					continue;
				Delay(wellMoveTime);
				int reading = 0;
				if (volume1 > 0)
					Inject(1, volume1, rate1, delay1);
				if (kineticCount > 0)
				{
					if (volume2 > 0)
						Inject(2, volume2, rate2, delay2);
					for (int k = 0; k < kineticCount; k++)
					{
						Delay(kineticTime);
						AddReading(ref sequence, Signal(well, reading++, kineticTime));
					}
					continue;
				}
				if (time1 > 0)
				{
					for (int i = 0; i < readings; i++)
					{
						Delay(time1);
						AddReading(ref sequence, Signal(well, reading++, time1));
					}
				}
				if (volume2 > 0)
				{
					Inject(2, volume2, rate2, delay2);
					for (int i = 0; i < readings; i++)
					{
						Delay(time2);
						AddReading(ref sequence, Signal(well, reading++, time2));
					}
				}
			}
		}

		private void SetReference(PlateTargets target, int row, int col)
		{
			lock (this)
			{
				switch (target)
				{
					case PlateTargets.ReferenceAbs:
						plateRef.ra = row;
						plateRef.ca = col;
						break;
					case PlateTargets.ReferenceFluo:
						plateRef.rf = row;
						plateRef.cf = col;
						break;
					case PlateTargets.ReferenceLumi:
						plateRef.rl = row;
						plateRef.cl = col;
						break;
					default:
						plateRef.row = row;
						plateRef.col = col;
						break;
				}
			}
		}

		private PLATE_REF CopyReference()
		{
			lock (this)
			{
				PLATE_REF copy = new PLATE_REF();
				copy.col = plateRef.col;
				copy.row = plateRef.row;
				copy.ca = plateRef.ca;
				copy.ra = plateRef.ra;
				copy.cf = plateRef.cf;
				copy.rf = plateRef.rf;
				copy.cl = plateRef.cl;
				copy.rl = plateRef.rl;
				return copy;
			}
		}

		/// <summary>
		/// The sample of a scan nearest to the offset, no further than half the grid out.
		/// </summary>
		private int NearestSample(int offset, int steps, int gridCount)
		{
			if (steps == 0)
				return 0;
			int half = gridCount / 2;
			int sample = (int)Math.Round((double)offset / steps);
			return Math.Max(-half, Math.Min(half, sample)) * steps;
		}
		#endregion

		#region Device work
		/// <summary>
		/// Waits for the Connection box, as the serial client waits for its port.
		/// </summary>
		protected override void Connect()
		{
			while (true)
			{
				CheckAbort();
				lock (this)
				{
					if (connection)
					{
						if (Error)
							throw new InstrumentErrorException(generalError, "General Error");
						break;
					}
				}
				Thread.Sleep(500);
			}
			sleeping = false;
		}

		/// <summary>
		/// The simulated link has nothing to close.
		/// </summary>
		protected override void Disconnect()
		{
		}

		protected override InstrumentConfig DetectConfig()
		{
			Delay(moveTime);
			InstrumentConfig config = new InstrumentConfig();
			config.HeadTypes = new string[3];
			for (int i = 0; i < config.HeadTypes.Length; i++)
				config.HeadTypes[i] = HeadType(i);
			if (config.HeadTypes[fluoHead] != null)
				config.currentActiveFilter = FilterSerial();
			lock (this)
			{
				config.Instrument.pump = (short)((Pump1 ? 1 : 0) + (Pump2 ? 2 : 0));
				config.NVDValue = nonVolatileDictionary;
			}
			config.Instrument.pn = "SIMULATOR";
			config.Instrument.sn = "SIM0001";
			config.Controller.pn = "SIMLLC";
			config.Controller.sn = "SIM0001";
			config.Controller.fp_id = "SIM";
			config.Controller.fp_rev = "1.0";
			config.Controller.fw_id = "SIM";
			config.Controller.fw_rev = "1.0";
			config.Controller.nv_rev = "1.0";
			config.Controller.mode = 2;
			config.LoaderVersion = "Simulator";
			config.plateRef = CopyReference();
			return config;
		}

		protected override void ReadAbs(int head, BitArray wells, PROT_ABSB protocol, bool multiRead)
		{
			CheckHead(head, "HD_ABSB");
			int[] filters = protocol.flt2 != 0 ? new int[] { protocol.flt1, protocol.flt2 } : new int[] { protocol.flt1 };
			int readings = ReadingsPerWell(wells, multiRead);
			int sequence = 0;
			Delay(moveTime);
			// The references come first, two per filter: the open beam, then the dark reading.
			foreach (int filter in filters)
			{
				Delay(protocol.ti);
				AddReading(ref sequence, 40000f + 1000f * filter);
				Delay(protocol.ti);
				AddReading(ref sequence, 200f + 10f * filter);
			}
			for (int well = 0; well < wells.Length; well++)
			{
				if (!wells[well])
					continue;
				Delay(wellMoveTime);
				foreach (int filter in filters)
				{
					float open = 40000f + 1000f * filter;
					float dark = 200f + 10f * filter;
					// OD 0.02 for the first well, 0.02 more for each further well, 0.01 more for
					// each filter index above 1.
					float od = 0.02f * (well + 1) + 0.01f * (filter - 1);
					for (int i = 0; i < readings; i++)
					{
						Delay(protocol.ti);
						AddReading(ref sequence, dark + (open - dark) * (float)Math.Pow(10, -od));
					}
				}
			}
		}

		protected override void ReadLumi(int head, BitArray wells, PROT_LUMI protocol, bool multiRead)
		{
			CheckHead(head, "HD_LPMT");
			lock (this)
			{
				if (!pmtOn)
					throw new InstrumentErrorException((int)EXCEPTION_CODES.PMTM_PROT);
			}
			ReadLight(wells, multiRead, protocol.ti1, protocol.vj1, protocol.rj1, protocol.td1,
				protocol.ti2, protocol.vj2, protocol.rj2, protocol.td2, protocol.nk, protocol.tik);
		}

		protected override void ReadFluo(int head, BitArray wells, PROT_FLUO protocol, bool multiRead)
		{
			CheckHead(head, "HD_FLUO");
			if (FilterSignature() == "NOFILTER")
				throw new InstrumentErrorException((int)LLC_ERROR.ERROR_HEAD_NOFILTER, "HD_FLUO");
			ReadLight(wells, multiRead, protocol.ti, protocol.vj1, protocol.rj1, protocol.td1,
				protocol.ti2, protocol.vj2, protocol.rj2, protocol.td2, protocol.nk, protocol.tik);
		}

		/// <summary>
		/// Opens or closes the door; the answer is whether a plate is on the carrier.
		/// </summary>
		protected override bool MoveDoor(bool close)
		{
			Delay(doorTime);
			lock (this)
			{
				doorClosed = close;
				return Plate;
			}
		}

		/// <summary>
		/// Shakes for the given time, telling the elapsed ms once a second.
		/// </summary>
		protected override void ShakePlate(PlateTargets target, int xDiameter, int yDiameter, int speed, int seconds,
			TimeElapsedCallback timeElapsed)
		{
			Incubate(seconds, timeElapsed);
		}

		protected override void Incubate(int seconds, TimeElapsedCallback timeElapsed)
		{
			long elapsed = 0;
			while (elapsed < seconds * 1000L)
			{
				int step = (int)Math.Min(1000L, seconds * 1000L - elapsed);
				Delay(step);
				elapsed += step;
				if (timeElapsed != null)
					timeElapsed(elapsed);
			}
		}

		/// <summary>
		/// Dispenses the volume into each well of the map; the rate is ms per ml.
		/// </summary>
		protected override void Dispense(int pump, short volume, short rate, string wellMap)
		{
			CheckState();
			CheckPump(pump);
			Delay(moveTime);
			foreach (char c in wellMap)
			{
				int bits = Convert.ToInt32(c.ToString(), 16);
				for (; bits != 0; bits &= bits - 1)
				{
					Delay(wellMoveTime);
					Inject(pump, volume, rate, 0);
				}
			}
		}

		/// <summary>
		/// One pump stroke: I initializes the pumps, A/a aspirates and D/d dispenses the volume at
		/// the rate (ms per ml).
		/// </summary>
		protected override void Pump(PUMP pump)
		{
			CheckState();
			CheckPump(pump.ix);
			if (pump.act.ToUpper() == "I")
			{
				Delay(moveTime);
				pumpsInitialized = true;
			}
			else
				Delay(pump.vol * pump.rate / 1000);
		}

		/// <summary>
		/// A PLATE_REF sets the stored offsets of the target's head. A protocol scans gridCount x
		/// gridCount positions, stepsBetweenSamples apart, and keeps the position with the most
		/// light, which for the simulated heads lies at a fixed offset from the nominal one.
		/// </summary>
		protected override PLATE_REF PositionCalibration(PlateTargets target, int row, int col, object protocol,
			int gridCount, int stepsBetweenSamples, PLATE_REF plateRef)
		{
			CheckState();
			PLATE_REF stored = protocol as PLATE_REF;
			if (stored != null)
			{
				Delay(moveTime);
				switch (target)
				{
					case PlateTargets.ReferenceAbs:
						SetReference(target, stored.ra, stored.ca);
						break;
					case PlateTargets.ReferenceFluo:
						SetReference(target, stored.rf, stored.cf);
						break;
					case PlateTargets.ReferenceLumi:
						SetReference(target, stored.rl, stored.cl);
						break;
					default:
						SetReference(target, stored.row, stored.col);
						break;
				}
				return CopyReference();
			}

			int rowOffset = 0;
			int colOffset = 0;
			switch (target)
			{
				case PlateTargets.ReferenceAbs:
					CheckHead(absHead, "HD_ABSB");
					rowOffset = 12;
					colOffset = -6;
					break;
				case PlateTargets.ReferenceFluo:
					CheckHead(fluoHead, "HD_FLUO");
					rowOffset = -5;
					colOffset = 9;
					break;
				case PlateTargets.ReferenceLumi:
					CheckHead(lumiHead, "HD_LPMT");
					rowOffset = 4;
					colOffset = 4;
					break;
			}
			for (int i = 0; i < gridCount * gridCount; i++)
				Delay(wellMoveTime);
			SetReference(target, NearestSample(rowOffset, stepsBetweenSamples, gridCount),
				NearestSample(colOffset, stepsBetweenSamples, gridCount));
			return CopyReference();
		}

		/// <summary>
		/// Downloads the firmware files the loader would send, in its order, line by line.
		/// </summary>
		protected override void LDFUpdate(FileInfo[] files)
		{
			CheckState();
			Loader loader = new Loader();
			FileInfo[] sortedFiles = loader.SortLDFFiles(files);
			loader.Dispose();
			foreach (FileInfo file in sortedFiles)
			{
				using (StreamReader reader = file.OpenText())
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						if (line.StartsWith("send"))
							Delay(5);
					}
				}
				Delay(moveTime);
			}
		}

		public override object DetectHead(string headType)
		{
			CheckState();
			switch (headType)
			{
				case "HD_LPMT":
					if (HeadType(lumiHead) == headType)
					{
						HD_LPMT lpmt = new HD_LPMT();
						lpmt.pn = "SIMLPMT";
						lpmt.sn = "SIMLPMT001";
						return lpmt;
					}
					break;
				case "HD_FLUO":
					if (HeadType(fluoHead) == headType)
					{
						HD_FLUO fluo = new HD_FLUO();
						fluo.hpn = "SIMFLUO";
						fluo.hsn = "SIMFLUO001";
						fluo.fsg = FilterSignature();
						fluo.fpn = FilterSerial();
						fluo.fsn = FilterSerial();
						return fluo;
					}
					break;
				case "HD_ABSB":
					if (HeadType(absHead) == headType)
					{
						HD_ABSB absb = new HD_ABSB();
						absb.pn = "SIMABSB";
						absb.sn = "SIMABSB001";
						return absb;
					}
					break;
			}
			throw new InstrumentErrorException((int)LLC_ERROR.ERROR_HEAD_INVALID, headType);
		}

		public override int DetectPlate()
		{
			CheckState();
			lock (this)
				return Plate ? 1 : 0;
		}

		public override OINT ReadSensors()
		{
			CheckState();
			OINT sensors = new OINT();
			lock (this)
			{
				sensors.door_closed = (short)(doorClosed ? 1 : 0);
				// The door is only opened by moving the plate carrier out.
				sensors.y_door = (short)(doorClosed ? 0 : 1);
			}
			return sensors;
		}

		public override string ReadNonVolatileDictionary()
		{
			CheckState();
			lock (this)
				return nonVolatileDictionary;
		}

		public override void WriteNonVolatileDictionary(string value)
		{
			CheckState();
			lock (this)
				nonVolatileDictionary = value.Length > maxNVDLength ? value.Substring(0, maxNVDLength) : value;
		}

		public override void ActivatePMT(bool state)
		{
			CheckState();
			lock (this)
				pmtOn = state;
		}

		/// <summary>
		/// A setting below the ambient temperature switches the heater off.
		/// </summary>
		public override void ActivateHeater(float temperature)
		{
			CheckState();
			UpdateTemperature();
			lock (this)
				heaterSetting = Math.Max(temperature, ambientTemperature);
		}

		public override float ReadTemperature()
		{
			CheckState();
			UpdateTemperature();
			lock (this)
				return temperature;
		}

		/// <summary>
		/// The heater rests while the instrument sleeps.
		/// </summary>
		public override void SetSleepMode(bool state)
		{
			CheckState();
			UpdateTemperature();
			lock (this)
				sleeping = state;
		}

		public override void MovePlate(PlateTargets target, int row, int col)
		{
			CheckState();
			Delay(moveTime);
		}
		#endregion
	}
}

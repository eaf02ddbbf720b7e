// Stands in for the reader's controller firmware (the device end of the LLC link): it answers the
// program's commands and queries through the project's own PresentationServer, SessionServer and
// DataLink. It keeps one object of each structure the program sends, answers queries from their
// fields, runs a started OPMODE over the next polls, computes RESULT values from the protocol and
// the wells it was given, and raises EXCEPTION on what it can't do.
using System;
using System.Collections;
using System.Collections.Generic;
using Beltetro.LLC.Structures;
using Beltetro.SerialProtocol;

namespace InstrumentStandIn
{
	/// <summary>
	/// A fault the controller reports through EXCEPTION.
	/// </summary>
	public class DeviceException : Exception
	{
		public readonly short Code;

		public DeviceException(short code, string text) : base(text)
		{
			Code = code;
		}
	}

	/// <summary>
	/// The reader: controller, three head slots, plate carrier and door, two pumps, heater and
	/// non-volatile memory.
	/// </summary>
	public class Reader
	{
		// The largest dictionary the non-volatile memory keeps
		private const int dictionarySpace = 1856;
		// Syringe size of a pump in ul
		private const int syringeVolume = 1000;
		private const float ambientTemperature = 22f;
		// Time constant of the heated chamber in seconds
		private const double heaterTimeConstant = 1.0;
		// Width of the light spot in steps, for the alignment of a head
		private const double spotWidth = 15.0;

		private PresentationServer server = new PresentationServer();
		private SerialLine line;

		// The structures by name, with the fields the program set or the reader filled
		private Dictionary<string, object> objects = new Dictionary<string, object>();
		private LLC llc = new LLC();
		private INSTRUM instrum = new INSTRUM();
		private OINT oint = new OINT();
		private OPMODE opmode = new OPMODE();
		private PLATE_MOVE plateMove = new PLATE_MOVE();
		private PLATE_REF plateRef = new PLATE_REF();
		private PLATE_DET plateDet = new PLATE_DET();
		private EXCEPTION exception = new EXCEPTION();
		private TCS tcs = new TCS();
		private PUMP pump = new PUMP();
		private NVD nvd = new NVD();
		private HD_LPMT lpmt = new HD_LPMT();
		private HD_FLUO fluo = new HD_FLUO();
		private HD_ABSB absb = new HD_ABSB();
		private PROT_ABSB protAbsb = new PROT_ABSB();
		private PROT_FLUO protFluo = new PROT_FLUO();
		private PROT_LUMI protLumi = new PROT_LUMI();

		// Results waiting to be read
		private Queue<RESULT> results = new Queue<RESULT>();
		// The protocol started by OPMODE, one step for each poll; null when idle
		private IEnumerator running;

		// The memory behind NVD
		private string dictionary = "";
		// Liquid in each pump's syringe, and whether the pumps were initialized
		private int[] syringe = new int[3];
		private bool pumpsInitialized;
		// Chamber temperature of the two heater zones
		private float[] temperature = { ambientTemperature, ambientTemperature };
		private DateTime temperatureTime = DateTime.Now;
		// Where the head optics really are, in steps from the nominal reference (row, column)
		private Dictionary<string, int[]> optics = new Dictionary<string, int[]>();

		/// <summary>
		/// The head in each slot ("NONE" for an empty one).
		/// </summary>
		public string[] Heads = { "HD_LPMT", "HD_FLUO", "HD_ABSB" };

		/// <summary>
		/// Whether a plate sits on the carrier, and the liquid dispensed into each of its wells (ul).
		/// </summary>
		public bool PlateLoaded = true;
		public Dictionary<int, int> Dispensed = new Dictionary<int, int>();

		/// <summary>
		/// The plate target the carrier is at, and the shaker cycles of the last shake.
		/// </summary>
		public PlateTargets Position = PlateTargets.Home;
		public int ShakeCycles;

		/// <summary>
		/// The values of the readings taken since the reader started.
		/// </summary>
		public List<float> Readings = new List<float>();

		/// <summary>
		/// The pump strokes taken, as pump, action and volume ("3 A 300").
		/// </summary>
		public List<string> Strokes = new List<string>();

		public Reader()
		{
			foreach (object o in new object[] { llc, instrum, oint, opmode, plateMove, plateRef, plateDet, new RESULT(), exception,
				tcs, pump, nvd, lpmt, fluo, absb, protAbsb, protFluo, protLumi })
			{
				objects.Add(o.GetType().Name, o);
			}
			// The identity the reader keeps in its NVRAM
			llc.pn = "LLC-2210"; llc.sn = "L0412077"; llc.fp_id = "MMRFP"; llc.fp_rev = "2.4";
			llc.fw_id = "MMRFW"; llc.fw_rev = "3.17"; llc.nv_rev = "1.6"; llc.mode = 2;
			instrum.pn = "9300-062"; instrum.sn = "MR0412077"; instrum.pump = 3; instrum.plate = -1;
			lpmt.pn = "9300-110"; lpmt.sn = "LP0981";
			fluo.hpn = "9300-120"; fluo.hsn = "FL0733";
			fluo.fsg = "BLUE"; fluo.fpn = "9300-125"; fluo.fsn = "KB0107";
			absb.pn = "9300-130"; absb.sn = "AB0555";
			plateMove.vx = 700; plateMove.vy = 700;
			optics.Add("HD_ABSB", new int[] { 12, -6 });
			optics.Add("HD_FLUO", new int[] { -5, 9 });
			optics.Add("HD_LPMT", new int[] { 4, 4 });
			tcs.s0 = tcs.s1 = Tenths(0f);
			Sensors();
		}

		/// <summary>
		/// The serial line, once started.
		/// </summary>
		public SerialLine Line
		{
			get { return line; }
		}

		/// <summary>
		/// Opens the line at path and answers the program on a thread of its own.
		/// </summary>
		public void Start(string path)
		{
			line = new SerialLine(path);
			server.Connect(line.ReaderPort);
			line.Start();
			new System.Threading.Thread(new System.Threading.ThreadStart(Serve)) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Answers requests until the port closes.
		/// </summary>
		private void Serve()
		{
			while (true)
			{
				MessageReader request;
				try
				{
					request = server.ReceiveRequest();
				}
				catch (InvalidOperationException)
				{
					return;
				}
				MessageWriter response = new MessageWriter();
				try
				{
					lock (this)
					{
						Answer(request, response);
					}
				}
				catch (Exception e)
				{
					DeviceException fault = e as DeviceException
						?? new DeviceException((short) EXCEPTION_CODES.WRONG_RES_FORMAT, e.Message);
					exception.code = fault.Code;
					exception.s = fault.Message;
					response = new MessageWriter();
					response.WriteValue(-1);
				}
				server.SendResponse(response);
			}
		}

		private void Answer(MessageReader request, MessageWriter response)
		{
			string name = (string) request.ReadValue(typeof(string));
			object target;
			if (name == null || !objects.TryGetValue(name.Substring(1), out target))
			{
				throw new DeviceException((short) EXCEPTION_CODES.WRONG_RES_FORMAT, "Unknown object " + name);
			}
			if (name[0] == '!')
			{
				if (target == tcs)
				{
					// The chamber up to now, on the settings before this command
					Temperature();
				}
				request.ReadFields(target);
				Command(target);
				response.WriteValue(0);
				return;
			}

			ArrayList names = new ArrayList();
			object field;
			while ((field = request.ReadValue(typeof(string))) != null)
			{
				names.Add(field);
			}
			int diagnostic = Query(ref target);
			response.WriteValue(diagnostic);
			if (names.Count == 0)
			{
				response.WriteFields(target);
			}
			else
			{
				response.WriteFields(target, names);
			}
		}

		/// <summary>
		/// Acts on the fields a command has just set.
		/// </summary>
		private void Command(object target)
		{
			if (target == opmode)
			{
				if (opmode.go < 0)
				{
					// Break
					running = null;
					opmode.go = 0;
				}
				else if (opmode.go > 0)
				{
					if (running != null)
					{
						throw new DeviceException((short) EXCEPTION_CODES.BREAK_ON_CMD, opmode.prot + " refused while running");
					}
					results.Clear();
					running = Run(opmode.prot, opmode.go, opmode.pmap).GetEnumerator();
				}
			}
			else if (target == nvd)
			{
				if (nvd.irw < 0)
					dictionary = "";
				else if (nvd.irw == 0)
					nvd.s = dictionary;
				else
					dictionary = nvd.s == null ? "" : nvd.s.Length > dictionarySpace ? nvd.s.Substring(0, dictionarySpace) : nvd.s;
			}
		}

		/// <summary>
		/// Brings a queried object up to date; returns the diagnostic: for OPMODE above 0 while the
		/// protocol runs, for RESULT the number of results waiting (0: none).
		/// </summary>
		private int Query(ref object target)
		{
			if (target == opmode)
			{
				if (running == null)
					return 0;
				bool more = false;
				try
				{
					more = running.MoveNext();
				}
				finally
				{
					// Over, or stopped by a fault
					if (!more)
					{
						running = null;
						opmode.go = 0;
					}
				}
				return more ? 1 : 0;
			}
			if (target is RESULT)
			{
				int waiting = results.Count;
				target = waiting > 0 ? results.Dequeue() : new RESULT();
				return waiting;
			}
			if (target == instrum)
			{
				instrum.head = instrum.hix >= 0 && instrum.hix < Heads.Length ? Heads[instrum.hix] : "NONE";
			}
			else if (target == tcs)
			{
				Temperature();
			}
			else if (target == lpmt || target == fluo || target == absb)
			{
				Head(target.GetType().Name);
			}
			return 0;
		}

		#region Protocols
		/// <summary>
		/// Checks a protocol can start and returns its steps.
		/// </summary>
		private IEnumerable Run(string protocol, short go, string map)
		{
			switch (protocol)
			{
				case "PLATE_MOVE":
					if (IsShaker((PlateTargets) plateMove.code))
					{
						Inside();
						return Shake();
					}
					return Move((PlateTargets) plateMove.code);
				case "PLATE_DET":
					Inside();
					return DetectPlate();
				case "PUMP":
					UsePumps(pump.ix);
					if (map != null)
						Inside();
					return Pump(pump.ix, pump.act, pump.vol, map);
				case "PROT_FLUO":
					if (go == 2)
					{
						// Reads the optical kit of the fluorescence head
						Head("HD_FLUO");
						NoFilter();
						return Steps(1);
					}
					Read("HD_FLUO", map);
					NoFilter();
					return ReadLight("HD_FLUO", map, protFluo.ti, protFluo.vj1, protFluo.ti2, protFluo.vj2,
						protFluo.nk, protFluo.tik, 10f);
				case "PROT_LUMI":
					Read("HD_LPMT", map);
					if ((llc.mode & (short) PMT.Activate) == 0)
						throw new DeviceException((short) EXCEPTION_CODES.PMTM_PROT, "PMT mode off");
					return ReadLight("HD_LPMT", map, protLumi.ti1, protLumi.vj1, protLumi.ti2, protLumi.vj2,
						protLumi.nk, protLumi.tik, 5f);
				case "PROT_ABSB":
					Read("HD_ABSB", map);
					return ReadAbsorbance(map);
			}
			throw new DeviceException((short) EXCEPTION_CODES.WRONG_RES_FORMAT, "Unknown protocol " + protocol);
		}

		private IEnumerable Steps(int count)
		{
			for (int i = 0; i < count; i++)
				yield return null;
		}

		private IEnumerable Move(PlateTargets target)
		{
			// Through the door takes a little longer
			for (int i = target == PlateTargets.Door || Position == PlateTargets.Door ? 3 : 2; i > 0; i--)
				yield return null;
			Position = target;
			if (target == PlateTargets.Door)
			{
				// The plate may be changed while out
				instrum.plate = -1;
				plateDet.t = 0;
			}
			Sensors();
			// The motion diagnostic: the target reached
			RESULT diagnostic = new RESULT();
			diagnostic.r = plateMove.code;
			results.Enqueue(diagnostic);
		}

		/// <summary>
		/// Shakes until the break (go = -1).
		/// </summary>
		private IEnumerable Shake()
		{
			Position = (PlateTargets) plateMove.code;
			Sensors();
			ShakeCycles = 0;
			while (true)
			{
				ShakeCycles++;
				yield return null;
			}
		}

		private IEnumerable DetectPlate()
		{
			yield return null;
			plateDet.t = (short) (PlateLoaded ? 1 : 0);
			instrum.plate = plateDet.t;
		}

		/// <summary>
		/// The actions of PUMP.act, or with a plate map the volume dispensed into each well.
		/// </summary>
		private IEnumerable Pump(short ix, string act, short volume, string map)
		{
			if (map != null)
			{
				for (int well = 0; well < map.Length; well++)
				{
					if (map[well] == '0')
						continue;
					Inject(ix, volume, well);
					yield return null;
				}
				yield break;
			}
			foreach (char a in act ?? "")
			{
				for (int p = 1; p <= 2; p++)
				{
					if ((ix & p) == 0)
						continue;
					switch (a)
					{
						case 'I':
							syringe[p] = 0;
							break;
						case 'A':
						case 'a':
							if (syringe[p] + volume > syringeVolume)
								throw new DeviceException((short) EXCEPTION_CODES.PUMP_ACTN_TO, "Syringe " + p + " full");
							syringe[p] += volume;
							break;
						case 'D':
						case 'd':
							if (volume > syringe[p])
								throw new DeviceException((short) EXCEPTION_CODES.PUMP_ACTN_TO, "Syringe " + p + " empty");
							syringe[p] -= volume;
							break;
						default:
							throw new DeviceException((short) EXCEPTION_CODES.PUMP_STATUS, "Pump action " + a);
					}
				}
				if (a == 'I')
					pumpsInitialized = true;
				Strokes.Add(ix + " " + a + " " + volume);
				yield return null;
			}
		}

		/// <summary>
		/// Injects from a pump into a well, filling the syringe first when it holds too little.
		/// </summary>
		private void Inject(int ix, int volume, int well)
		{
			if (volume <= 0)
				return;
			UsePumps(ix);
			if (!pumpsInitialized)
				throw new DeviceException((short) EXCEPTION_CODES.PUMP_STATUS, "Pumps not initialized");
			if (syringe[ix] < volume)
				syringe[ix] = syringeVolume;
			syringe[ix] -= volume;
			int held;
			Dispensed.TryGetValue(well, out held);
			Dispensed[well] = held + volume;
		}

		/// <summary>
		/// Two references for each filter (the open beam, then dark), then each well through each
		/// filter: the beam through a sample of optical density 0.05 per well number, a tenth more
		/// for each filter code above 1.
		/// </summary>
		private IEnumerable ReadAbsorbance(string map)
		{
			int sequence = 0;
			short[] filters = protAbsb.flt2 != 0 ? new short[] { protAbsb.flt1, protAbsb.flt2 } : new short[] { protAbsb.flt1 };
			float dark = 0.3f * protAbsb.ti;
			foreach (short filter in filters)
			{
				AddResult(sequence++, Beam(filter));
				AddResult(sequence++, dark);
			}
			yield return null;
			foreach (int well in Wells(map))
			{
				foreach (short filter in filters)
				{
					double od = PlateLoaded ? 0.05 * (well + 1) * (1 + 0.1 * (filter - 1)) : 0;
					for (int i = 0; i < Points(map, well); i++)
						AddResult(sequence++, dark + (Beam(filter) - dark) * (float) Math.Pow(10, -od));
				}
				yield return null;
			}
		}

		private float Beam(short filter)
		{
			return (float) ((100f + 10f * filter) * protAbsb.ti * Alignment("HD_ABSB"));
		}

		/// <summary>
		/// Fluorescence and luminescence: injector 1, the reading, injector 2, the second reading;
		/// a kinetic read takes nk readings of tik instead. The light grows with the well number,
		/// the integration time and the liquid dispensed into the well.
		/// </summary>
		private IEnumerable ReadLight(string head, string map, int time1, short volume1, int time2, short volume2,
			short kineticCount, int kineticTime, float gain)
		{
			int sequence = 0;
			foreach (int well in Wells(map))
			{
				Inject(1, volume1, well);
				if (kineticCount > 0)
				{
					Inject(2, volume2, well);
					for (int k = 0; k < kineticCount; k++)
						AddResult(sequence++, Light(head, well, kineticTime, gain) * (1 + 0.05f * k));
				}
				else
				{
					if (time1 > 0)
						for (int i = 0; i < Points(map, well); i++)
							AddResult(sequence++, Light(head, well, time1, gain));
					if (volume2 > 0)
					{
						Inject(2, volume2, well);
						for (int i = 0; i < Points(map, well); i++)
							AddResult(sequence++, Light(head, well, time2, gain));
					}
				}
				yield return null;
			}
		}

		private float Light(string head, int well, int time, float gain)
		{
			int liquid;
			Dispensed.TryGetValue(well, out liquid);
			float sample = PlateLoaded ? (well + 1) * (1 + liquid / 100f) : 0;
			return (float) (gain * time * sample * Alignment(head)) + 0.02f * time;
		}

		/// <summary>
		/// The share of the light the head sees with the reference offsets set in PLATE_REF.
		/// </summary>
		private double Alignment(string head)
		{
			int[] offset = head == "HD_ABSB" ? new int[] { plateRef.ra, plateRef.ca }
				: head == "HD_FLUO" ? new int[] { plateRef.rf, plateRef.cf } : new int[] { plateRef.rl, plateRef.cl };
			double dr = offset[0] - optics[head][0], dc = offset[1] - optics[head][1];
			return Math.Exp(-(dr * dr + dc * dc) / (2 * spotWidth * spotWidth));
		}

		/// <summary>
		/// The wells of a plate map (a character per well, '0' for a well not read); a read without
		/// a map takes the well under the head.
		/// </summary>
		private IEnumerable<int> Wells(string map)
		{
			if (string.IsNullOrEmpty(map))
			{
				yield return 0;
				yield break;
			}
			for (int well = 0; well < map.Length; well++)
				if (map[well] != '0')
					yield return well;
		}

		/// <summary>
		/// The readings per well: the digit in the map (a scanned well is read at several points).
		/// </summary>
		private int Points(string map, int well)
		{
			return string.IsNullOrEmpty(map) ? 1 : map[well] - '0';
		}

		private void AddResult(int sequence, float value)
		{
			RESULT result = new RESULT();
			result.si = sequence;
			result.r = value;
			results.Enqueue(result);
			Readings.Add(value);
		}
		#endregion

		#region Checks and sensors
		private void Read(string head, string map)
		{
			Inside();
			if (instrum.hix < 0 || instrum.hix >= Heads.Length || Heads[instrum.hix] != head)
				throw new DeviceException((short) LLC_ERROR.ERROR_HEAD_INVALID, head + " not in slot " + instrum.hix);
		}

		private void Head(string head)
		{
			if (Array.IndexOf(Heads, head) < 0)
				throw new DeviceException((short) LLC_ERROR.ERROR_HEAD_INVALID, head);
		}

		private void NoFilter()
		{
			if (fluo.fsg == null || fluo.fsg == "NOFILTER")
				throw new DeviceException((short) LLC_ERROR.ERROR_HEAD_NOFILTER, "No optical kit");
		}

		private void Inside()
		{
			if (Position == PlateTargets.Door)
				throw new DeviceException((short) EXCEPTION_CODES.DOOR_OPEN, "Plate carrier at the door");
		}

		private void UsePumps(int ix)
		{
			if (ix < 1 || ix > 3 || (instrum.pump & ix) != ix)
				throw new DeviceException((short) EXCEPTION_CODES.PUMP_COMM_TO, "No pump " + ix);
		}

		private static bool IsShaker(PlateTargets target)
		{
			return target == PlateTargets.ShakerOrb || target == PlateTargets.ShakerOrb2
				|| target == PlateTargets.ShakerLinX || target == PlateTargets.ShakerLinY;
		}

		private void Sensors()
		{
			bool door = Position == PlateTargets.Door;
			oint.door_closed = (short) (door ? 0 : 1);
			oint.y_door = (short) (door ? 1 : 0);
			oint.x_home = oint.y_home = (short) (Position == PlateTargets.Home ? 1 : 0);
		}

		/// <summary>
		/// Each zone heads for its setting (0.1 F) while the reader is awake; the heater only warms.
		/// </summary>
		private void Temperature()
		{
			DateTime now = DateTime.Now;
			double share = 1 - Math.Exp(-(now - temperatureTime).TotalSeconds / heaterTimeConstant);
			temperatureTime = now;
			short[] settings = { tcs.s0, tcs.s1 };
			for (int zone = 0; zone < 2; zone++)
			{
				float setting = instrum.sleep != 0 ? ambientTemperature : Math.Max(ambientTemperature, (settings[zone] - 320) / 18f);
				temperature[zone] += (float) ((setting - temperature[zone]) * share);
			}
			tcs.r0 = (short) (Tenths(temperature[0]) + tcs.c0);
			tcs.r1 = (short) (Tenths(temperature[1]) + tcs.c1);
		}

		/// <summary>
		/// Degrees Celsius in tenths of a degree Fahrenheit.
		/// </summary>
		private static short Tenths(float celsius)
		{
			return (short) Math.Round(18 * celsius + 320);
		}
		#endregion
	}
}

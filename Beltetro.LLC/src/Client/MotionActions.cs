using System;
using System.Collections;
using System.Threading;
using Beltetro.LLC.Structures;

namespace Beltetro.LLC.Client
{
	/// <summary>
	/// Moves the plate carrier to a target.
	/// </summary>
	internal class MovePlateAction : LLCAction
	{
		private PlateTargets target;
		private int row;
		private int col;

		public MovePlateAction(PlateTargets target, int row, int col)
		{
			this.target = target;
			this.row = row;
			this.col = col;
		}

		protected override void Execute()
		{
			MoveToPos(target, row, col);
		}
	}

	/// <summary>
	/// Opens the door (the carrier moves out through it) or closes it (the carrier moves home and
	/// the plate sensor is read).
	/// </summary>
	internal class DoorAction : LLCAction
	{
		private bool close;
		private bool plateDetected;

		public DoorAction(bool close)
		{
			this.close = close;
		}

		/// <summary>
		/// True when the door was closed on a plate.
		/// </summary>
		public bool PlateDetected
		{
			get { return plateDetected; }
		}

		protected override void Execute()
		{
			if (!close)
			{
				MoveToPos(PlateTargets.Door, 0, 0);
				return;
			}
			MoveToPos(PlateTargets.Home, 0, 0);

			PlateDetectAction plateDetect = new PlateDetectAction();
			plateDetect.ExecuteDetect(presentationClient, llcClient);
			plateDetected = plateDetect.PlateStatus > 0;
		}
	}

	/// <summary>
	/// Waits the given time, telling the elapsed ms once a second; the instrument is left as it is.
	/// </summary>
	internal class IncubateAction : LLCAction
	{
		private int seconds;
		private TimeElapsedCallback timeElapsed;

		public IncubateAction(int seconds, TimeElapsedCallback timeElapsed)
		{
			this.seconds = seconds;
			this.timeElapsed = timeElapsed;
		}

		protected override void Execute()
		{
			DateTime start = DateTime.Now;
			for (int second = 1; second <= seconds; second++)
			{
				while (DateTime.Now < start.AddSeconds(second))
				{
					Poll();
					Thread.Sleep(100);
				}
				if (timeElapsed != null)
					timeElapsed(second * 1000L);
			}
		}

		/// <summary>
		/// Called every 100 ms while waiting.
		/// </summary>
		protected virtual void Poll()
		{
			CheckAbort();
		}
	}

	/// <summary>
	/// Shakes the plate: the shaker target with the X and Y diameters and the cycle period (ms) runs
	/// until the time is up, then is stopped with go = -1.
	/// </summary>
	internal class ShakeAction : IncubateAction
	{
		private PLATE_MOVE plateMove = new PLATE_MOVE();
		private OPMODE opmode = new OPMODE();

		public ShakeAction(PlateTargets target, int xDiameter, int yDiameter, int speed, int seconds,
			TimeElapsedCallback timeElapsed) : base(seconds, timeElapsed)
		{
			plateMove.code = (short)target;
			plateMove.col = xDiameter;
			plateMove.row = yDiameter;
			// For a shaker target vx is the cycle period in ms
			plateMove.vx = speed;
		}

		protected override void Execute()
		{
			CheckStatus(presentationClient.Command(plateMove, "code", "col", "row", "vx"));
			opmode.prot = "PLATE_MOVE";
			opmode.go = 1;
			CheckStatus(presentationClient.Command(opmode, "prot", "go"));
			try
			{
				base.Execute();
			}
			finally
			{
				opmode.go = -1;
				presentationClient.Command(opmode, "go");
			}
		}

		protected override void Poll()
		{
			CheckStatus(presentationClient.Query(opmode, "go"));
		}
	}

	/// <summary>
	/// Sets a head's reference offsets in PLATE_REF (ra/ca, rf/cf or rl/cl by target). Stored
	/// offsets (a PLATE_REF) are sent as they are. With the head's protocol instead, the well at
	/// (row, col) of a 96-well plate is read with the offsets at each point of a grid x grid scan,
	/// stepsBetweenSamples apart, and the offsets that give the most light are kept. The
	/// instrument's PLATE_REF is then read back.
	/// </summary>
	internal class PositionCalibrationAction : LLCAction
	{
		private PlateTargets target;
		private int row;
		private int col;
		private object protocol;
		private int gridCount;
		private int stepsBetweenSamples;
		private PLATE_REF plateRef = new PLATE_REF();
		private float light;

		public PositionCalibrationAction(PlateTargets target, int row, int col, object protocol, int gridCount,
			int stepsBetweenSamples)
		{
			this.target = target;
			this.row = row;
			this.col = col;
			this.protocol = protocol;
			this.gridCount = gridCount;
			this.stepsBetweenSamples = stepsBetweenSamples;
		}

		public PLATE_REF PlateRef
		{
			get { return plateRef; }
		}

		protected override void Execute()
		{
			string rowField = "row";
			string colField = "col";
			switch (target)
			{
				case PlateTargets.ReferenceAbs:
					rowField = "ra";
					colField = "ca";
					break;
				case PlateTargets.ReferenceFluo:
					rowField = "rf";
					colField = "cf";
					break;
				case PlateTargets.ReferenceLumi:
					rowField = "rl";
					colField = "cl";
					break;
			}

			PLATE_REF stored = protocol as PLATE_REF;
			if (stored != null)
			{
				CheckStatus(presentationClient.Command(stored, rowField, colField));
			}
			else
			{
				int head = FindHead();
				BitArray wells = new BitArray(96);
				wells[row * 12 + col] = true;
				int half = gridCount / 2;
				float mostLight = float.MinValue;
				int bestRow = 0;
				int bestCol = 0;
				for (int r = -half; r <= half; r++)
				{
					for (int c = -half; c <= half; c++)
					{
						SetOffsets(rowField, r * stepsBetweenSamples, colField, c * stepsBetweenSamples);
						// The last reading is the well's
						new ReadAction(head, wells, protocol, false, new ReadResultHandler(TakeLight))
							.ExecuteDirect(presentationClient, llcClient);
						if (light > mostLight)
						{
							mostLight = light;
							bestRow = r * stepsBetweenSamples;
							bestCol = c * stepsBetweenSamples;
						}
					}
				}
				SetOffsets(rowField, bestRow, colField, bestCol);
			}

			while (CheckStatus(presentationClient.Query(plateRef, "col", "row", "ca", "ra", "cf", "rf", "cl", "rl")) > 0)
				Thread.Sleep(100);
		}

		private void SetOffsets(string rowField, int rowOffset, string colField, int colOffset)
		{
			typeof(PLATE_REF).GetField(rowField).SetValue(plateRef, rowOffset);
			typeof(PLATE_REF).GetField(colField).SetValue(plateRef, colOffset);
			CheckStatus(presentationClient.Command(plateRef, rowField, colField));
		}

		private void TakeLight(RESULT result)
		{
			light = result.r;
		}

		/// <summary>
		/// Returns the slot of the head the protocol is for.
		/// </summary>
		private int FindHead()
		{
			string headType = protocol is PROT_ABSB ? "HD_ABSB" : protocol is PROT_FLUO ? "HD_FLUO" : "HD_LPMT";
			INSTRUM instrum = new INSTRUM();
			for (short i = 0; i < 3; i++)
			{
				instrum.hix = i;
				CheckStatus(presentationClient.Command(instrum, "hix"));
				while (CheckStatus(presentationClient.Query(instrum, "head")) > 0)
					Thread.Sleep(100);
				if (instrum.head == headType || (headType == "HD_LPMT" && instrum.head == "HD_LPD"))
					return i;
			}
			throw new InstrumentErrorException((int)LLC_ERROR.ERROR_HEAD_INVALID, headType);
		}
	}
}

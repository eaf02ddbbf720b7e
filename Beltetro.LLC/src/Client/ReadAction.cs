using System;
using System.Collections;
using System.Text;
using Beltetro.LLC.Structures;

namespace Beltetro.LLC.Client
{
	/// <summary>
	/// Receives the readings of a read as they come.
	/// </summary>
	internal delegate void ReadResultHandler(RESULT result);

	/// <summary>
	/// Reads wells with the head in a slot: selects the slot, sends the protocol (PROT_ABSB,
	/// PROT_FLUO or PROT_LUMI) and runs it with the plate map, handing on each RESULT.
	/// </summary>
	internal class ReadAction : ProtocolAction
	{
		private int head;
		private BitArray wells;
		private object protocol;
		private bool multiRead;
		private ReadResultHandler resultHandler;

		public ReadAction(int head, BitArray wells, object protocol, bool multiRead, ReadResultHandler resultHandler)
		{
			this.head = head;
			this.wells = wells;
			this.protocol = protocol;
			this.multiRead = multiRead;
			this.resultHandler = resultHandler;
		}

		protected override void Execute()
		{
			INSTRUM instrum = new INSTRUM();
			instrum.hix = (short)head;
			CheckStatus(presentationClient.Command(instrum, "hix"));
			CheckStatus(presentationClient.Command(protocol));

			// The protocol structures give their own name
			RunProtocol(protocol.ToString(), PlateMap(), 1);
		}

		/// <summary>
		/// A character per well: '0' for a well not read, else the number of readings (a scanned
		/// well is read at 9 points on a 6-well plate, at 5 on the others).
		/// </summary>
		private string PlateMap()
		{
			char readings = !multiRead ? '1' : wells.Length == 6 ? '9' : '5';
			StringBuilder plateMap = new StringBuilder(wells.Length);
			for (int i = 0; i < wells.Length; i++)
				plateMap.Append(wells[i] ? readings : '0');
			return plateMap.ToString();
		}

		protected override void Poll()
		{
			// Take the readings waiting
			RESULT result = new RESULT();
			while (CheckStatus(presentationClient.Query(result, "si", "r", "sts")) > 0)
			{
				resultHandler(result);
				result = new RESULT();
			}
		}
	}
}

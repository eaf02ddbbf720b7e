using System;
using System.Globalization;
using System.Text;
using Beltetro.LLC.Structures;

namespace Beltetro.LLC.Client
{
	/// <summary>
	/// One pump stroke: the actions in PUMP.act (I initializes, A/a aspirates, D/d dispenses) with
	/// the volume and rate, run as the PUMP protocol.
	/// </summary>
	internal class PumpAction : ProtocolAction
	{
		private PUMP pump;

		public PumpAction(PUMP pump)
		{
			this.pump = pump;
		}

		protected override void Execute()
		{
			CheckStatus(presentationClient.Command(pump, "ix", "act", "vol", "rate"));
			RunProtocol("PUMP", null, 1);
		}
	}

	/// <summary>
	/// Dispenses a volume from a pump into each well of a protocol's well map, at the dispensing
	/// rate (ms per ml).
	/// </summary>
	internal class DispenseAction : ProtocolAction
	{
		private PUMP pump = new PUMP();
		private string wellMap;

		public DispenseAction(int pump, short volume, short rate, string wellMap)
		{
			this.pump.ix = (short)pump;
			this.pump.vol = volume;
			this.pump.dr = rate;
			this.wellMap = wellMap;
		}

		protected override void Execute()
		{
			CheckStatus(presentationClient.Command(pump, "ix", "vol", "dr"));
			RunProtocol("PUMP", PlateMap(wellMap), 1);
		}

		/// <summary>
		/// Turns a hex well map (each row in whole hex digits, the first column in the top bit; the
		/// plate size follows from the length) into a plate map with '1' for each well to fill.
		/// </summary>
		private static string PlateMap(string wellMap)
		{
			int cols;
			switch (wellMap.Length)
			{
				case 2: cols = 3; break;
				case 3: cols = 4; break;
				case 8: cols = 6; break;
				case 12: cols = 8; break;
				case 96: cols = 24; break;
				default: cols = 12; break;
			}
			int digits = (cols + 3) / 4;
			StringBuilder plateMap = new StringBuilder();
			for (int row = 0; row < wellMap.Length / digits; row++)
			{
				ulong bits = ulong.Parse(wellMap.Substring(row * digits, digits), NumberStyles.HexNumber);
				for (int col = 0; col < cols; col++)
					plateMap.Append(((bits >> (digits * 4 - 1 - col)) & 1) != 0 ? '1' : '0');
			}
			return plateMap.ToString();
		}
	}
}

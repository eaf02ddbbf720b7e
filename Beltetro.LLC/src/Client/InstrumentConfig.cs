using System;
using Beltetro.LLC.Structures;

namespace Beltetro.LLC.Client
{
	/// <summary>
	/// The configuration read from the instrument at start: controller, instrument and plate
	/// settings, the head in each of the three head slots (null for an empty slot), the filter of
	/// the fluorescence head and the non-volatile dictionary. The structures are made here, so
	/// they can be queried into at once.
	/// </summary>
	public class InstrumentConfig
	{
		public Beltetro.LLC.Structures.LLC Controller = new Beltetro.LLC.Structures.LLC();
		public INSTRUM Instrument = new INSTRUM();
		public PLATE_MOVE plateMove = new PLATE_MOVE();
		public PLATE_REF plateRef = new PLATE_REF();
		public string[] HeadTypes;
		public string currentActiveFilter;
		public string LoaderVersion;
		public string NVDValue;
	}
}

using System;

namespace Beltetro.LLC.Structures
{
	/// <summary>
	/// Head errors the controller reports in EXCEPTION.code, beside EXCEPTION_CODES. The numbers
	/// are not given anywhere in the sources; these follow the last EXCEPTION_CODES value.
	/// </summary>
	public enum LLC_ERROR : short
	{
		ERROR_HEAD_INVALID          =25,    // no head of the asked type in the slot
		ERROR_HEAD_NOFILTER         =26,    // fluorescence head without an optical kit
	};
}

namespace Beltetro.LLC.Structures.Enumerates
{
	/// <summary>
	/// Plate types known to the controller, sent as the column of a PLATE_MOVE to a dispense
	/// position. The number is not given anywhere in the sources.
	/// </summary>
	public enum RomIDs : int
	{
		MTP_SN200                   =200,
	};
}

/*
 * Carries a numeric instrument error code and an optional text, and turns the code into a readable
 * message. Message casts the code to EXCEPTION_CODES and maps each known code to a fixed
 * description. Codes without a case fall back to a text that shows both the raw number and the
 * stored string, so the string is seen only on that path.
 */
using System;
using Beltetro.LLC.Structures;

namespace Beltetro.LLC.Client
{
	public class InstrumentErrorException : ApplicationException
	{
		private int errorCode;
		private string errorString;

		/// <summary>
		/// The parameterless form uses code 0 and an empty string.
		/// </summary>
		public InstrumentErrorException() : this(0)
		{
		}

		public InstrumentErrorException(int errorCode) : this(errorCode, "")
		{
		}

		/// <summary>
		/// No message is passed to the base class, because Message is computed from the code on
		/// each read.
		/// </summary>
		public InstrumentErrorException(int errorCode, string errorString)
		{
			this.errorCode = errorCode;
			this.errorString = errorString;
		}

		public int ErrorCode
		{
			get
			{
				return errorCode;
			}
		}

		public string ErrorString
		{
			get
			{
				return errorString;
			}
		}

		public override string Message
		{
			get
			{
				string message = "";

				// Several codes share one text; both stall codes, for example, give "Plate motion
				// stopped". Message alone cannot tell them apart, but ErrorCode can.
				switch((EXCEPTION_CODES)errorCode)
				{
					case EXCEPTION_CODES.NONE:
						message = "Error Cleared";
						break;
					case EXCEPTION_CODES.BREAK_ON_CMD:
						message = "Instrument busy";
						break;
					case EXCEPTION_CODES.HD_SPI_FAILURE:
						message = "Detection head SPI failure";
						break;
					case EXCEPTION_CODES.HD_ABSB_IGR_NEG:
						message = "Output below negative limit";
						break;
					case EXCEPTION_CODES.RESULT_BUF_OVFL:
						message = "Result buffer overflow";
						break;
					case EXCEPTION_CODES.SID_ABSENT:
						message = "Detection head SID failure";
						break;
					case EXCEPTION_CODES.HD_FLUO_IGR_NEG:
						message = "Output below negative limit";
						break;
					case EXCEPTION_CODES.PUMP_COMM_TO:
						message = "Injector command timed out";
						break;
					case EXCEPTION_CODES.PUMP_ACTN_TO:
						message = "Injector motion timed out";
						break;
					case EXCEPTION_CODES.STM_STALL_X:
						message = "Plate motion stopped";
						break;
					case EXCEPTION_CODES.STM_STALL_Y:
						message = "Plate motion stopped";
						break;
					case EXCEPTION_CODES.STM_COORD:
						message = "Plate location misaligned";
						break;
					case EXCEPTION_CODES.DOOR_OPEN:
						message = "Door opened";
						break;
					case EXCEPTION_CODES.REQ_TIMEOUT:
						message = "Communication session ended";
						break;
					case EXCEPTION_CODES.POS_LOSS:
						message = "Plate location misaligned";
						break;
					case EXCEPTION_CODES.PMTM_PROT:
						message = "Lumi protocol requested without setting PMT mode";
						break;
					case EXCEPTION_CODES.PMTM_DOOR:
						message = "The door is open while plate is inside and PMT mode is on";
						break;
					case EXCEPTION_CODES.PMT_IGR_NEG:
						message = "PMT head integrator output below negative limit";
						break;
					case EXCEPTION_CODES.HD_FLP_IGR_NEG:
						message = "FP head integrator output below negative limit";
						break;
					case EXCEPTION_CODES.EXT_I2C:
						message = "External I2C bus error";
						break;
					case EXCEPTION_CODES.HD_MFP_IGR_NEG:
						message = "MFP head integrator output below negative limit";
						break;
					case EXCEPTION_CODES.LLC_HEAP:
						message = "LLC heap overflow";
						break;
					case EXCEPTION_CODES.ABSB_POS_ERR:
						message = "Absorbance head wheel position error";
						break;

					// Hidden Codes
					// The Pump status code is not really an error.
					case EXCEPTION_CODES.PUMP_STATUS:
						// Leaves message empty, so for this code Message returns an empty string.
						break;
					default:
						// If 999 has no case, code 999 with string "x" gives "Error code 999,
						// string x.".
						message = string.Format("Error code {0}, string {1}.", errorCode, errorString);
						break;
				}
				return message;
			}
		}
	}
}

/*
 * Exception with a fixed message for an aborted instrument operation.
 */
using System;

namespace Beltetro.LLC.Client
{
	public class InstrumentAbortException : ApplicationException
	{
		public InstrumentAbortException() : base("Operation was aborted.")
		{
		}
	}
}

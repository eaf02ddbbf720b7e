using System;
using System.Threading;
using Beltetro.LLC.Structures;

namespace Beltetro.LLC.Client
{
	/// <summary>
	/// Base for actions that start a protocol on the instrument with OPMODE and wait for it to end.
	/// </summary>
	internal class ProtocolAction : LLCAction
	{
		/// <summary>
		/// Starts the protocol with the plate map (null for none), polls until it is over and
		/// calls Poll between the polls; on abort the protocol is broken with go = -1.
		/// </summary>
		protected void RunProtocol(string protocol, string plateMap, short go)
		{
			OPMODE opmode = new OPMODE();
			opmode.prot = protocol;
			opmode.pmap = plateMap;
			opmode.go = go;
			CheckStatus(presentationClient.Command(opmode, "prot", "pmap", "go"));

			try
			{
				while (CheckStatus(presentationClient.Query(opmode, "go")) > 0)
				{
					Poll();
					Thread.Sleep(100);
				}
				Poll();
			}
			catch (InstrumentAbortException)
			{
				opmode.go = -1;
				presentationClient.Command(opmode, "go");
				throw;
			}
		}

		/// <summary>
		/// Called while the protocol runs, and once after it.
		/// </summary>
		protected virtual void Poll()
		{
		}
	}
}

// Stands in for the microplate reader itself: started with the path the program's
// Communications/SerialPort setting names, it answers there as the reader would until stopped.
using System;
using System.Threading;

namespace InstrumentStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("Usage: mono InstrumentStandIn.exe <port path, e.g. /tmp/reader>");
				return 2;
			}
			Reader reader = new Reader();
			reader.Start(args[0]);
			Console.WriteLine("Reader answering on {0}; Ctrl+C stops it.", args[0]);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}

using System;
using System.IO;

namespace Beltetro.LLC.Client
{
	/// <summary>
	/// Downloads firmware (.LDF) files through the instrument's boot loader. The loader opens the
	/// port itself, so the link lets go of it first and stays closed afterwards.
	/// </summary>
	internal class LDFUpdateAction : LLCAction
	{
		private FileInfo[] files;

		public LDFUpdateAction(FileInfo[] files)
		{
			this.files = files;
		}

		protected override void Execute()
		{
			// The port the link was opened on
			string portName = (string)ConfigSettings.Application.GetValue("Communications", "SerialPort", (System.Environment.OSVersion.Platform == PlatformID.WinCE ? "COM2" : "COM1"));
			presentationClient.Disconnect();
			presentationClient.SessionClient.TransportClient.DataLink.Loader.SendFiles(portName, files);
		}
	}
}

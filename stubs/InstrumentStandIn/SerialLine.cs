// Stands in for the reader's serial line and its boot loader. The program opens a serial port by
// name (Communications/SerialPort); here that name is a symbolic link to the slave of a
// pseudo-terminal. The reader's firmware (Reader, through the project's own PresentationServer)
// opens the slave of a second pseudo-terminal, and the two masters are joined like a null-modem
// cable. The boot loader sits on the line in front of the firmware, as on the reader: it answers
// the connect handshake with its version, and after the programming handshake it takes the
// firmware lines that Loader.SendFiles sends, until the program lets go of the line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace InstrumentStandIn
{
	/// <summary>
	/// The boot loader of the reader: watches the bytes the program sends.
	/// </summary>
	public class BootLoader
	{
		// The DFU commands of Loader.ConnectApp and Loader.SendFiles
		private static readonly byte[] connectCommand = { 0x09, 0x40, 0x1F, 0x00, 0x00, 0x00, 0x23, 0x37, 0x3E };
		private static readonly byte[] programCommand = { 0x0C, 0x40, 0x1F, 0x00, 0x00, 0x00, 0x45, 0x43, 0x48, 0x4F, 0x21, 0x55 };

		// The last bytes seen, to find a command split over reads
		private List<byte> recent = new List<byte>();

		/// <summary>
		/// The version text the loader reports.
		/// </summary>
		public string Version = "loader v:1.20";

		/// <summary>
		/// True between the programming handshake and the program letting go of the line.
		/// </summary>
		public bool Programming;

		/// <summary>
		/// The firmware lines received, one array of bytes for each line.
		/// </summary>
		public List<byte[]> Firmware = new List<byte[]>();

		/// <summary>
		/// Takes bytes from the program. Returns the loader's reply, or null when the bytes are for
		/// the firmware.
		/// </summary>
		public string Take(byte[] data)
		{
			// While programming, each write of the program is one firmware line
			if (Programming)
			{
				lock (Firmware)
				{
					Firmware.Add(data);
				}
				return ":OK:LST:01\r\n";
			}
			recent.AddRange(data);
			if (recent.Count > programCommand.Length)
			{
				recent.RemoveRange(0, recent.Count - programCommand.Length);
			}
			if (EndsWith(connectCommand))
			{
				recent.Clear();
				return Version + ":OK\r\n";
			}
			if (EndsWith(programCommand))
			{
				recent.Clear();
				lock (Firmware)
				{
					Firmware.Clear();
				}
				Programming = true;
				return ":OK\r\n";
			}
			return null;
		}

		/// <summary>
		/// The program closed the line: the loader starts the firmware again.
		/// </summary>
		public void HangUp()
		{
			Programming = false;
			recent.Clear();
		}

		private bool EndsWith(byte[] command)
		{
			return recent.Count >= command.Length
				&& recent.Skip(recent.Count - command.Length).SequenceEqual(command);
		}
	}

	/// <summary>
	/// Two pseudo-terminals joined master to master; the program's end is reached through a
	/// symbolic link.
	/// </summary>
	public class SerialLine
	{
		private int programMaster;
		private int readerMaster;

		/// <summary>
		/// The path the program opens (the symbolic link).
		/// </summary>
		public readonly string ProgramPort;

		/// <summary>
		/// The device the reader's firmware opens.
		/// </summary>
		public readonly string ReaderPort;

		/// <summary>
		/// The boot loader in front of the firmware.
		/// </summary>
		public readonly BootLoader Loader = new BootLoader();

		/// <summary>
		/// Creates both pseudo-terminals and links path to the program's end.
		/// </summary>
		public SerialLine(string path)
		{
			string programSlave;
			programMaster = OpenMaster(out programSlave);
			readerMaster = OpenMaster(out ReaderPort);
			unlink(path);
			if (symlink(programSlave, path) != 0)
			{
				throw new IOException("Cannot link " + path + " to " + programSlave + " (errno " + Marshal.GetLastWin32Error() + ")");
			}
			ProgramPort = path;
		}

		/// <summary>
		/// Starts carrying bytes both ways.
		/// </summary>
		public void Start()
		{
			new Thread(new ThreadStart(FromProgram)) { IsBackground = true }.Start();
			new Thread(new ThreadStart(FromReader)) { IsBackground = true }.Start();
		}

		private void FromProgram()
		{
			byte[] buffer = new byte[4096];
			while (true)
			{
				int n = (int) read(programMaster, buffer, (IntPtr) buffer.Length);
				if (n <= 0)
				{
					// No program on the line (it closed the port)
					Loader.HangUp();
					Thread.Sleep(10);
					continue;
				}
				byte[] data = buffer.Take(n).ToArray();
				string reply = Loader.Take(data);
				if (reply != null)
				{
					Write(programMaster, Encoding.ASCII.GetBytes(reply));
				}
				else
				{
					Write(readerMaster, data);
				}
			}
		}

		private void FromReader()
		{
			byte[] buffer = new byte[4096];
			while (true)
			{
				int n = (int) read(readerMaster, buffer, (IntPtr) buffer.Length);
				if (n <= 0)
				{
					Thread.Sleep(10);
					continue;
				}
				// The firmware is silent while the loader programs
				if (!Loader.Programming)
				{
					Write(programMaster, buffer.Take(n).ToArray());
				}
			}
		}

		private static void Write(int fd, byte[] data)
		{
			write(fd, data, (IntPtr) data.Length);
		}

		private static int OpenMaster(out string slave)
		{
			int fd = posix_openpt(O_RDWR | O_NOCTTY);
			if (fd < 0 || grantpt(fd) != 0 || unlockpt(fd) != 0)
			{
				throw new IOException("Cannot open a pseudo-terminal (errno " + Marshal.GetLastWin32Error() + ")");
			}
			byte[] termios = new byte[128];
			tcgetattr(fd, termios);
			cfmakeraw(termios);
			tcsetattr(fd, 0, termios);
			slave = Marshal.PtrToStringAnsi(ptsname(fd));
			return fd;
		}

		private const int O_RDWR = 2, O_NOCTTY = 0x100;

		[DllImport("libc", SetLastError = true)] static extern int posix_openpt(int flags);
		[DllImport("libc")] static extern int grantpt(int fd);
		[DllImport("libc")] static extern int unlockpt(int fd);
		[DllImport("libc")] static extern IntPtr ptsname(int fd);
		[DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
		[DllImport("libc")] static extern int tcsetattr(int fd, int actions, byte[] termios);
		[DllImport("libc")] static extern void cfmakeraw(byte[] termios);
		[DllImport("libc")] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
		[DllImport("libc")] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
		[DllImport("libc", SetLastError = true)] static extern int symlink(string target, string path);
		[DllImport("libc")] static extern int unlink(string path);
	}
}

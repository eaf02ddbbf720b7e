// Stands in for the maker's serial port class (Beltetro.IO.Ports), used by DataLink and Loader
// like System.IO.Ports.SerialPort. On Mono that class never raises DataReceived and cannot open
// a pseudo-terminal, so this one opens the device with open(2), sets raw 8N1 mode and the baud
// rate with termios, and runs its own reader thread that fills a byte buffer and raises
// DataReceived. Works on a Linux serial device (/dev/ttyS0, /dev/ttyUSB0) and on a pty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Beltetro.IO.Ports
{
	/// <summary>
	/// Parity bit setting (only no parity is used).
	/// </summary>
	public enum Parity
	{
		None = 0,
	}

	/// <summary>
	/// Stop bit setting (only one stop bit is used).
	/// </summary>
	public enum StopBits
	{
		One = 1,
	}

	/// <summary>
	/// Arguments of the DataReceived event.
	/// </summary>
	public class SerialDataReceivedEventArgs : EventArgs
	{
	}

	/// <summary>
	/// Handles the DataReceived event.
	/// </summary>
	public delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);

	/// <summary>
	/// A serial port opened by device name, raw 8N1.
	/// </summary>
	public class SerialPort
	{
		// The device name, its file descriptor (-1 while closed) and settings
		private string portName;
		private int fd = -1;
		private int baudRate;
		private int writeTimeout = -1;
		private Encoding encoding = Encoding.ASCII;

		// Bytes received and not yet read
		private Queue<byte> received = new Queue<byte>();

		// The thread reading the device while open
		private Thread reader;

		/// <summary>
		/// Raised on the reader thread after bytes have been received.
		/// </summary>
		public event SerialDataReceivedEventHandler DataReceived;

		/// <summary>
		/// Initializes a new instance of the <see cref="SerialPort"/> class (8 data bits, no parity, one stop bit).
		/// </summary>
		public SerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
		{
			this.portName = portName;
			this.baudRate = baudRate;
		}

		/// <summary>
		/// Gets whether the port is open.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return fd >= 0;
			}
		}

		/// <summary>
		/// Gets or sets the baud rate; applied at once while open.
		/// </summary>
		public int BaudRate
		{
			get
			{
				return baudRate;
			}
			set
			{
				baudRate = value;
				if (IsOpen)
				{
					Configure();
				}
			}
		}

		/// <summary>
		/// Gets or sets the time in ms a write may wait (-1 waits for ever).
		/// </summary>
		public int WriteTimeout
		{
			get
			{
				return writeTimeout;
			}
			set
			{
				writeTimeout = value;
			}
		}

		/// <summary>
		/// Gets the encoding of text written and read (ASCII).
		/// </summary>
		public Encoding Encoding
		{
			get
			{
				return encoding;
			}
		}

		/// <summary>
		/// Opens the device, sets raw mode and the baud rate and starts the reader thread.
		/// </summary>
		public void Open()
		{
			// Don't wait for carrier while opening, then block again
			int handle = open(portName, O_RDWR | O_NOCTTY | O_NONBLOCK);
			if (handle < 0)
			{
				throw new IOException("Cannot open " + portName + " (errno " + Marshal.GetLastWin32Error() + ")");
			}
			fcntl(handle, F_SETFL, 0);
			fd = handle;
			try
			{
				Configure();
			}
			catch
			{
				Close();
				throw;
			}

			// Start reading
			lock (received)
			{
				received.Clear();
			}
			reader = new Thread(new ThreadStart(ReadProc));
			reader.IsBackground = true;
			reader.Start();
		}

		/// <summary>
		/// Stops the reader thread and closes the device.
		/// </summary>
		public void Close()
		{
			int handle = fd;
			if (handle < 0)
			{
				return;
			}
			fd = -1;

			// The reader polls every 100 ms, so it sees the port closed soon
			if (reader != null && reader != Thread.CurrentThread)
			{
				reader.Join();
			}
			reader = null;
			close(handle);
		}

		/// <summary>
		/// Writes text in the port's encoding.
		/// </summary>
		public void Write(string text)
		{
			byte[] bytes = encoding.GetBytes(text);
			Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Writes bytes, waiting at most WriteTimeout for the device to take them.
		/// </summary>
		public unsafe void Write(byte[] buffer, int offset, int count)
		{
			int handle = fd;
			if (handle < 0)
			{
				throw new InvalidOperationException("The port is closed.");
			}
			while (count > 0)
			{
				PollFd[] fds = { new PollFd(handle, POLLOUT) };
				if (poll(fds, 1, writeTimeout) == 0)
				{
					throw new TimeoutException("The write timed out.");
				}
				long written;
				fixed (byte* data = &buffer[offset])
				{
					written = (long) write(handle, data, (IntPtr) count);
				}
				if (written < 0)
				{
					int errno = Marshal.GetLastWin32Error();
					if (errno == EINTR || errno == EAGAIN)
					{
						continue;
					}
					throw new IOException("Write to " + portName + " failed (errno " + errno + ")");
				}
				offset += (int) written;
				count -= (int) written;
			}
		}

		/// <summary>
		/// Gets the number of received bytes not yet read.
		/// </summary>
		public int BytesToRead
		{
			get
			{
				lock (received)
				{
					return received.Count;
				}
			}
		}

		/// <summary>
		/// Reads one received byte, or -1 if none is waiting.
		/// </summary>
		public int ReadByte()
		{
			lock (received)
			{
				return received.Count > 0 ? received.Dequeue() : -1;
			}
		}

		/// <summary>
		/// Reads up to count received bytes and returns how many were read.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count)
		{
			lock (received)
			{
				int n = Math.Min(count, received.Count);
				for (int i = 0; i < n; i++)
				{
					buffer[offset + i] = received.Dequeue();
				}
				return n;
			}
		}

		/// <summary>
		/// Sets raw 8N1 mode, local line (no modem control) and the baud rate.
		/// </summary>
		private void Configure()
		{
			uint speed;
			switch (baudRate)
			{
				case 1200: speed = 9; break;
				case 2400: speed = 11; break;
				case 4800: speed = 12; break;
				case 9600: speed = 13; break;
				case 19200: speed = 14; break;
				case 38400: speed = 15; break;
				case 57600: speed = 0x1001; break;
				case 115200: speed = 0x1002; break;
				default: throw new ArgumentOutOfRangeException("BaudRate");
			}

			// struct termios is handled as bytes; c_cflag sits at offset 8
			byte[] termios = new byte[128];
			if (tcgetattr(fd, termios) != 0)
			{
				throw new IOException(portName + " is not a terminal device (errno " + Marshal.GetLastWin32Error() + ")");
			}
			cfmakeraw(termios);
			uint cflag = BitConverter.ToUInt32(termios, 8);
			cflag = (cflag | CLOCAL | CREAD) & ~CSTOPB;
			BitConverter.GetBytes(cflag).CopyTo(termios, 8);
			cfsetispeed(termios, speed);
			cfsetospeed(termios, speed);
			if (tcsetattr(fd, 0, termios) != 0)
			{
				throw new IOException("Cannot configure " + portName + " (errno " + Marshal.GetLastWin32Error() + ")");
			}
		}

		/// <summary>
		/// Moves bytes from the device into the buffer and raises DataReceived until the port closes.
		/// </summary>
		private void ReadProc()
		{
			byte[] chunk = new byte[4096];
			int handle = fd;
			while (fd == handle)
			{
				PollFd[] fds = { new PollFd(handle, POLLIN) };
				if (poll(fds, 1, 100) <= 0)
				{
					continue;
				}
				int n = (int) read(handle, chunk, (IntPtr) chunk.Length);
				if (n <= 0)
				{
					// Hang-up (no peer on a pty) or error: wait for the line to come back
					Thread.Sleep(10);
					continue;
				}
				lock (received)
				{
					for (int i = 0; i < n; i++)
					{
						received.Enqueue(chunk[i]);
					}
				}
				SerialDataReceivedEventHandler handler = DataReceived;
				if (handler != null)
				{
					handler(this, new SerialDataReceivedEventArgs());
				}
			}
		}

		#region libc

		private const int O_RDWR = 2, O_NOCTTY = 0x100, O_NONBLOCK = 0x800, F_SETFL = 4;
		private const short POLLIN = 1, POLLOUT = 4;
		private const int EINTR = 4, EAGAIN = 11;
		private const uint CSTOPB = 0x40, CREAD = 0x80, CLOCAL = 0x800;

		[StructLayout(LayoutKind.Sequential)]
		private struct PollFd
		{
			public int fd;
			public short events;
			public short revents;

			public PollFd(int fd, short events)
			{
				this.fd = fd;
				this.events = events;
				this.revents = 0;
			}
		}

		[DllImport("libc", SetLastError = true)]
		private static extern int open(string path, int flags);
		[DllImport("libc", SetLastError = true)]
		private static extern int close(int fd);
		[DllImport("libc", SetLastError = true)]
		private static extern int fcntl(int fd, int cmd, int arg);
		[DllImport("libc", SetLastError = true)]
		private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
		[DllImport("libc", SetLastError = true)]
		private static extern unsafe IntPtr write(int fd, byte* buffer, IntPtr count);
		[DllImport("libc", SetLastError = true)]
		private static extern int poll([In, Out] PollFd[] fds, uint count, int timeout);
		[DllImport("libc", SetLastError = true)]
		private static extern int tcgetattr(int fd, byte[] termios);
		[DllImport("libc", SetLastError = true)]
		private static extern int tcsetattr(int fd, int actions, byte[] termios);
		[DllImport("libc")]
		private static extern void cfmakeraw(byte[] termios);
		[DllImport("libc")]
		private static extern int cfsetispeed(byte[] termios, uint speed);
		[DllImport("libc")]
		private static extern int cfsetospeed(byte[] termios, uint speed);

		#endregion
	}
}

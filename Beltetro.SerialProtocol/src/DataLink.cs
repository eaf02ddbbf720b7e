using System;
using System.Text;
using Beltetro.IO.Ports;
using System.IO;

namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// An abstraction that gathers packets coming in over a serial connection.
	/// </summary>
	public class DataLink : IDisposable
	{
		/// <summary>
		/// A reference to the underlying serial port.
		/// </summary>
		private SerialPort port;

		/// <summary>
		/// Returns a loader object for boot loader related activities.
		/// </summary>
		public Loader Loader
		{
			get 
			{
				return loader;
			}
		}

		/// <summary>
		/// True if the port was opened by this instance of the class.
		/// </summary>
		private bool closePort;

		/// <summary>
		/// While true this instance is receiving and decoding data from the serial port.
		/// </summary>
		private bool receivingPacket;

		/// <summary>
		/// True if the instance is expected to format and parse data in manual mode.
		/// </summary>
		private bool manualMode = true;

		// A memory stream for gathering data
		private MemoryStream receiveStream = new MemoryStream();

		// The boot loader utility class
		private Loader loader = new Loader();

		/// <summary>
		/// The event used to process received packets.
		/// </summary>
		public event ReceiveHandler PacketReceived;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataLink"/> class.
		/// </summary>
		public DataLink()
		{
		}

		/// <summary>
		/// Finalize the instance of the <see cref="DataLink"/> class.
		/// </summary>
		~DataLink()
		{
			Dispose();
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="DataLink"/> is reclaimed by garbage collection.
		/// </summary>
		public void Dispose()
		{
			// Close the port
			Disconnect();
		}

		/// <summary>
		/// Opens a serial port interface.
		/// </summary>
		/// <param name="portName"></param>
		public void Connect(string portName)
		{
			// Open the specified port
			SerialPort port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
			// Application traffic runs at 9600 8N1. An unopened port goes through the loader's
			// handshake in ConnectApp. Only ports opened that way have closePort set, so
			// Disconnect closes only those; a port opened by the caller stays open.
			Connect(port);
		}

		/// <summary>
		/// Opens a serial port interface.
		/// </summary>
		/// <param name="port"></param>
		public void Connect(SerialPort port)
		{
			// If port already open
			if (Connected)
			{
				// Connected only means a port reference is held, so a second Connect is refused
				// until Disconnect.
				throw new InvalidOperationException("Connection is already open.");
			}

			// If port not already open
			if (!port.IsOpen)
			{
				// Open it and wait for it to come up
				loader.ConnectApp(port);

				// Set the flag for the close function
				closePort = true;
			}

			// Set the write timeout
			port.WriteTimeout = 5000;

			// Watch for received data
			port.DataReceived += new SerialDataReceivedEventHandler(OnDataReceived);

			// OK, all set
			this.port = port;
		}

		/// <summary>
		/// Checks whether the connection is currently open.
		/// </summary>
		public bool Connected
		{
			get
			{
				// This is true once Connect has stored the port, whether or not this instance
				// opened it.
				return port != null;
			}
		}

		/// <summary>
		/// Closes the serial port interface.
		/// </summary>
		public void Disconnect()
		{
			// If port is open
			if (port != null)
			{
				// Stop watching for received bytes
				port.DataReceived -= new SerialDataReceivedEventHandler(OnDataReceived);

				// If we need to close it
				if (closePort)
				{
					// Close it down
					port.Close();

					// Clear the flag
					closePort = false;
				}
					
				// Close down port
				port = null;
			}
		}

		/// <summary>
		/// Returns null while disconnected.
		/// </summary>
		public SerialPort SerialPort
		{
			get
			{
				return port;
			}
		}

		/// <summary>
		/// Gets or sets whether the class is to send checksum data and verify it on incoming packets.
		/// </summary>
		public bool ManualMode
		{
			// Defaults to true. While true, no CRC is appended to sent packets and incoming
			// checksums are not checked.
			get
			{
				return manualMode;
			}
			set
			{
				manualMode = value;
			}
		}

		/// <summary>
		/// Sends text preceded by the packet header (':') and followed by with the given checksum and a line feed.
		/// </summary>
		/// <param name="data">The data to be sent excluding the header and line terminator.</param>
		public void SendPacket(string data)
		{
			// A frame is ':' + data + CRC + "\r\n". Outside manual mode the CRC is 4 uppercase hex
			// digits over the data bytes only, excluding the ':' and the terminator.
			log4net.ILog logger = log4net.LogManager.GetLogger(typeof(DataLink));

			// Earlier we've insisted on this, so this exception should never appear
			if (!Connected)
			{
				throw new InvalidOperationException("Connection is not open.");
			}

			// Create a string builder to hold the packet contents
			StringBuilder sendString = new StringBuilder(data.Length+8);

			// Add the header
			sendString.Append(":");
		
			// Append the data
			sendString.Append(data);

			// Calculate the CRC if we can
			if (!manualMode)
			{
				// Convert the string to bytes
				byte[] dataBytes = port.Encoding.GetBytes(data);

				// Calculate the CRC
				string crc = Checksum(dataBytes, 0, dataBytes.Length);
		          
				// Append the checksum
				sendString.Append(crc);
			}

			// Append the terminator
			sendString.Append("\r\n");

			// Write out the packet and return
			port.Write(sendString.ToString());

			// Log that we sent it
			if (logger.IsDebugEnabled)
			{
				// The logged string includes the header, the CRC and the CRLF.
				logger.Debug("SENT: " + sendString);
			}
		}

		/// <summary>
		/// Called when new data has been received in the port.
		/// </summary>
		/// <param name="sender">The port object that received the data.</param>
		/// <param name="e">The event arguments describing the particular event.</param>
		private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			// Bytes outside a packet are ignored until a ':' appears. Inside a packet, a ':' is
			// kept as data. Either CR or LF ends the packet, so the LF of a CRLF arrives outside a
			// packet and is dropped.
			try
			{
				// While there are bytes to read
				while (port.BytesToRead > 0)
				{
					// Read the next byte
					byte b = (byte) port.ReadByte();

					// If in middle of a packet
					if (receivingPacket)
					{
						// If we've hit the end of a packet
						if (b == '\r' || b == '\n')
						{
							receivingPacket = false;

							// Send back buffer for processing
							byte[] buffer = receiveStream.GetBuffer();
							// The stream is reused without being truncated. GetBuffer may return a
							// longer array, so Position, not the array length, gives this packet's
							// size.
							int count = (int) receiveStream.Position;
							// Frames are handed on synchronously on the serial port's event
							// thread.
							OnFrameReceived(buffer, count);
						}
						else
						{
							// Just add to the buffer
							receiveStream.WriteByte(b);
						}
					}

						// Check for start of packet
					else if (b == ':')
					{
						// OK, we have a new packet so reset the stream
						receiveStream.Position = 0;
						// Resetting Position discards the previous frame, so each packet starts at
						// offset 0 of the buffer.
						receivingPacket = true;
					}

				}
			}
			catch (Exception)
			{
				// Never let it go to the caller
			}
		}

		/// <summary>
		/// Called once a frame has been gathered.
		/// </summary>
		/// <param name="buffer">The body of the packet received.</param>
		/// <param name="count">The number of bytes received.</param>
		private void OnFrameReceived(byte[] buffer, int count)
		{
			log4net.ILog logger = log4net.LogManager.GetLogger(typeof(DataLink));

			// With checksums on, the last 4 characters are the CRC and a packet shorter than that
			// is dropped silently. Example: "AB12C4" gives payload "AB" and checksum "12C4". The
			// comparison ignores case, so lowercase hex is also accepted.
			try
			{
				// Calculate number of bytes in checksum
				int crcLength = manualMode ? 0 : ChecksumLength;

				// We need enough characters in the packet to make up a checksum
				if (count >= crcLength)
				{
					// Compute the length of the data payload
					int payloadLength = count-crcLength;

					// Calculate the checksum of the body
					string crc = Checksum(buffer, 0, payloadLength);

					// Get the checksum in the packet
					string receivedChecksum = port.Encoding.GetString(buffer, payloadLength, crcLength);

					// If check sum is OK (always matches in manual mode)
					if (manualMode || String.Compare(crc, receivedChecksum, true) == 0)
					{
						// Get the packet body as a string
						string data = port.Encoding.GetString(buffer, 0, payloadLength);

						// Report what we received
						if (logger.IsDebugEnabled)
						{
							logger.Debug("RECEIVED: " + data);
						}

						// Send it up the line for processing
						if (PacketReceived != null)
						{
							// Handlers run on the serial event thread. Their exceptions are
							// swallowed by the catch below.
							PacketReceived(this, data);
						}
					}
				}
			}
			catch
			{
				// Never let exceptions hit the caller
			}
		}

		/// <summary>
		/// The algorithm checked against in checksums.
		/// </summary>
		private static CRC crc = CRC.CCITT;

		/// <summary>
		/// Returns checksum in hex as string for data passed in.
		/// </summary>
		/// <param name="buffer">The buffer containing the data to check.</param>
		/// <param name="offset">The offset into the buffer.</param>
		/// <param name="count">The number of bytes to check.</param>
		/// <returns></returns>
		protected string Checksum(byte[] buffer, int offset, int count)
		{
			// Format string
			string format = "X" + ChecksumLength.ToString();
			
			// Return uppercase hex of the check sum
			return crc.Calculate(buffer, offset, count).ToString(format);
		}

		/// <summary>
		/// Returns the length in hex digits of a checksum.
		/// </summary>
		protected int ChecksumLength
		{
			// A 16-bit CRC gives 4 hex digits. The "X4" format pads with zeros, e.g. 0xA3 becomes
			// "00A3".
			get
			{
				// CRC width is in bits, so convert to hex digits
				return crc.Width/4;
			}
		}

		/// <summary>
		/// Delegate for package received event.
		/// </summary>
		/// <param name="sender">The data link receiving the event.</param>
		/// <param name="data">The body received.</param>
		public delegate void ReceiveHandler(DataLink sender, string data);
	}
}

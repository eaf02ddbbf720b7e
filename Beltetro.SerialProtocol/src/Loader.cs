using System;
using System.Collections;
using System.IO;
using System.Threading;
using Beltetro.IO.Ports;
using System.Net;

namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// Utility class for boot loading.
	/// </summary>
	public class Loader: IDisposable
	{
		/// <summary>
		/// The connection speed when using the loader.
		/// </summary>
		const int LoaderRate = 57600;

		/// <summary>
		/// The maximum time to wait for a response from a boot loader command.
		/// </summary>
		const int responseTimeout = 300;

		/// <summary>
		/// The maximum time to wait for a response for the first command sent to a boot loader.
		/// </summary>
		const int loaderHandshakeTimeout = 800;

		/// <summary>
		/// The maximum time to wait for an ACK/NAK when the boot loader is flashing.
		/// </summary>
		const int busyTimeout = 3000;

		/// <summary>
		/// The time to wait after sending the application an attention sequence before switching to the boot loader rate.
		/// </summary>
		const int sendTimeout = 1000;


		/// <summary>
		/// The serial port to use.
		/// </summary>
		private SerialPort port;

		/// <summary>
		/// True if the .LF file is to be loaded.
		/// </summary>
		private bool loadLFFile = false;

		/// <summary>
		/// The version string returned by the boot loader.
		/// </summary>
		public string LoaderVersion;

		#region Handshake processing timers and local variables

		/// <summary>
		/// An event raised when a response is received from the boot loader.
		/// </summary>
		static ManualResetEvent receiveEvent = new ManualResetEvent(false);

		/// <summary>
		/// The timer used to determine when the boot loader has taken too long.
		/// </summary>
		Timer responseTimer;

		/// <summary>
		/// The type of response returned by the boot loader.
		/// </summary>
		enum responseState
		{
			/// <summary>
			/// The state is set to BUSY before each handshake. The ACK handlers or the response
			/// timer move it on.
			/// </summary>
			BUSY,
			ACK,
			NAK,
			TIMEOUT,
		};

		/// <summary>
		/// An enumeration of the response types.
		/// </summary>
		responseState response;

		/// <summary>
		/// A string representation of the files being received from the port.
		/// </summary>
		string inputString = "";

		/// <summary>
		/// A byte buffer to read characters from the port with.
		/// </summary>
		byte[] inputArray = new byte[4096];

		/// <summary>
		/// The string to look for in the response indicating that the boot loader is ready to receive another command.
		/// </summary>
		string loaderReadyStr = ":LST:01";

		/// <summary>
		/// The string to look for in the response indicating that the communication is working.
		/// </summary>
		string ackStr = ":OK";

		#endregion 

		/// <summary>
		/// Initializes a new instance of the <see cref="Loader"/> class.
		/// </summary>
		public Loader()
		{
			// The response timer
			responseTimer = new Timer(new TimerCallback(onResponseTimeout), null, Timeout.Infinite, Timeout.Infinite);
		}

		/// <summary>
		/// Sends a DFU command to enter the boot loader and checks that we are now connected at the loader rate.
		/// </summary>
		/// <param name="port"></param>
		public void ConnectApp(SerialPort port)
		{
			// Save port rate
			int savedBaudRate = port.BaudRate;

			// Open the port
			OpenPort(port);

			// A failed handshake is swallowed, so the port stays open at its saved rate either
			// way. Failures in OpenPort occur before this try and do propagate.
			try
			{
				// DFU Command
				byte[] bootCMD = { 0x09, 0x40, 0x1F, 0x00, 0x00, 0x00, 0x23, 0x37, 0x3E };
				// Resends until ACK, or gives up after the 800 ms handshake timeout.
				SendLoader(bootCMD);
			}
			catch
			{
			}
			finally
			{
				// Restore port configuration
				port.BaudRate = savedBaudRate;
				// Both handlers are removed so that, after the handshake, only the caller's own
				// DataReceived handler sees traffic. The baud rate is reset on the still-open
				// port.
				port.DataReceived -= new SerialDataReceivedEventHandler(OnDataReceived);
				port.DataReceived -= new SerialDataReceivedEventHandler(OnAckReceived);
			}
		}


		/// <summary>
		/// Opens the port after configuring it to the boot load rate.
		/// </summary>
		/// <param name="port"></param>
		private void OpenPort(SerialPort port)
		{
			// Configure the port
			port.BaudRate = LoaderRate;
			// 1000 ms applies only during loading. DataLink.Connect raises it to 5000 afterwards.
			port.WriteTimeout = sendTimeout;

			// Open the port
			port.Open();

			// Save the port
			this.port = port;
		}

		/// <summary>
		/// Resets the mode and repeatedly sends a command until the boot loader returns an ACK or the handshake times out.
		/// </summary>
		private void SendLoader(byte[] command)
		{
			// Set the initial response
			response = responseState.BUSY;

			// Switch to ACK processing mode
			port.DataReceived -= new SerialDataReceivedEventHandler(OnDataReceived);
			// Remove-then-add keeps exactly one OnAckReceived attached even across repeated calls.
			// Removing a handler that is not attached has no effect.
			port.DataReceived -= new SerialDataReceivedEventHandler(OnAckReceived);
			port.DataReceived += new SerialDataReceivedEventHandler(OnAckReceived);

			// Send the command until we get a response or timeout
			responseTimer.Change(loaderHandshakeTimeout, Timeout.Infinite);
			// Resends every 100 ms until OnAckReceived sets ACK or the timer sets TIMEOUT. At 800
			// ms that is about eight sends.
			while (response == responseState.BUSY)
			{
				// Send command
				port.Write(command, 0, command.Length);
				Thread.Sleep(100);
			}

			// Check for failure
			if (response != responseState.ACK)
			{
				// Reached on TIMEOUT, the only other state the loop can end with.
				throw new ProtocolViolationException("Boot loader handshake failed");
			}
		}

		/// <summary>
		/// Boot loads specified load description files.
		/// </summary>
		/// <param name="LDFFiles">An array of files names (with .LDF extension) containing data to load.</param>
		public void SendFiles(string portName, FileInfo[] LDFFiles, bool includeLFFile)
		{
			// SortLDFFiles reads this flag to decide whether LF.LDF is included. It is cleared
			// once the send returns.
			loadLFFile = includeLFFile;
			SendFiles(portName, LDFFiles);
			loadLFFile = false;
		}

		/// <summary>
		/// Opens its own port by name at the loader rate, so that port must not already be held
		/// open elsewhere.
		/// </summary>
		public void SendFiles(string portName, FileInfo[] LDFFiles)
		{
			// Build the DFU command to start programming
			byte[] programCMD = { 
				0x0C, 0x40, 0x1F, 0x00, 0x00, 0x00, 
				(byte) 'E', (byte) 'C', (byte) 'H', 
				(byte) 'O', (byte) '!', (byte) 'U'};

			// Create an empty serial port object
			SerialPort port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);

			// Open the port and handshake at the boot load rate
			OpenPort(port);
			try
			{
			// Throws ProtocolViolationException when no ACK arrives, before any file is read.
			SendLoader(programCMD);

			// Switch to the data processing mode
			port.DataReceived -= new SerialDataReceivedEventHandler(OnAckReceived);
			// From here on, replies are judged by OnDataReceived, which needs the ready marker as
			// well as the ACK.
			port.DataReceived += new SerialDataReceivedEventHandler(OnDataReceived);

			// Sort the files
			FileInfo[] sortedFiles = SortLDFFiles(LDFFiles);

			// For each file provided
			foreach (FileInfo file in sortedFiles)
			{
				// Open the file for reading
				FileStream stream = file.OpenRead();

				// Create a text reader
				StreamReader reader = new StreamReader(stream);
				// The reader is closed even when a command fails. The exception still propagates
				// and skips the remaining files.
				try
				{
					// For each line of data
					string sendLine = NextSendLine(reader);
					// Lines not starting with "send" are skipped by NextSendLine. Null marks the
					// end of the file.
					while (sendLine != null) 
					{

						// Send the send command to the loader
						SendCommand(BuildCommand(sendLine));

						// Read the next line
						sendLine = this.NextSendLine(reader);
					}
				}
				finally
				{
					// Ensure we close it
					if (reader != null)
					{
						// Closing the reader also closes the underlying stream.
						reader.Close();
					}
				}

				// Close the file
				stream.Close();

				// Wait some time so that the host adapter
				// can power cycle and reset
				System.Threading.Thread.Sleep(sendTimeout);
			}

			}
			finally
			{
				// Shut down the port
				Disconnect();
			}
		}

		/// <summary>
		/// Sorts LDF files into the programming order (force config first, application files last).
		/// </summary>
		/// <param name="LDFFiles"></param>
		/// <returns></returns>
		public FileInfo[] SortLDFFiles(FileInfo[] LDFFiles)
		{
			// Create a collection to hold the answer
			ArrayList files = new ArrayList();

			// Find force config first
			foreach (FileInfo file in LDFFiles)
			{
				// Files are ordered FC, then LF (only with the flag set), then FF, then AF. Names
				// are compared without regard to case. Any other file is left out, and duplicates
				// keep their input order.
				if (file.Name.ToUpper() == "FC.LDF")
				{
					files.Add(file);
				}
			}

			// Load console config Second
			if (loadLFFile)
			{
				foreach (FileInfo file in LDFFiles)
				{
					if (file.Name.ToUpper() == "LF.LDF")
					{
						files.Add(file);
					}
				}
			}

			// Find factory files third
			foreach (FileInfo file in LDFFiles)
			{
				if (file.Name.ToUpper() == "FF.LDF")
				{
					files.Add(file);
				}
			}

			// Find the application files last
			foreach (FileInfo file in LDFFiles)
			{
				if (file.Name.ToUpper() == "AF.LDF")
				{
					files.Add(file);
				}
			}

			// Return an answer
			return (FileInfo[]) files.ToArray(typeof(FileInfo));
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

				// Close down port
				port.Close();
				// Clearing the reference lets a later Disconnect, or Dispose, do nothing.
				port = null;
			}
		}
	
		/// <summary>
		/// Compiles an array of unsigned bytes given a DFU boot loader command.
		/// </summary>
		/// <param name="sendLine">A space separated list of bytes.</param>
		/// <returns>The byte array described in the line passed in.</returns>
		private byte[] BuildCommand(string sendLine)
		{
			// Fields must be decimal values from 0 to 255 separated by single spaces. A double
			// space yields an empty field, and byte.Parse throws FormatException.
			byte[] command = null;

			// Drop the send command
			sendLine = sendLine.Substring(5);

			// Map the occurrences of 256 to 0.
			sendLine = sendLine.Replace("256","0");

			// Split the command up
			string[] fields = sendLine.Split(' ');
			// Example: "send 1 256 255" becomes "1 256 255", then "1 0 255", then bytes {1, 0,
			// 255}.
			if (fields.Length > 0)
			{
				command = new byte[fields.Length];

				// For each field split out
				for (int i = 0; i < fields.Length; i++)
				{
					// Add the new byte to the array
					command[i] = byte.Parse(fields[i]);
				}
			}

			// Return the array
			return command;
		}

		/// <summary>
		/// Finds the next line to send to the boot loader given a .LDF file.
		/// </summary>
		/// <param name="reader">The reader to read the contents of the .LDF file from.</param>
		/// <returns></returns>
		private string NextSendLine(StreamReader reader)
		{
			string sendLine;

			// Read lines until we find one that starts with send or reach the end of file
			while ((sendLine = reader.ReadLine()) != null)
			{

				// The match is case-sensitive and against the start of the line only. Returns null
				// at end of file.
				if (sendLine.StartsWith("send"))
				{
					break;
				}
			}

			// Return what we found
			return sendLine;
		}

		/// <summary>
		/// Sends a boot loader command and waits for a response.
		/// </summary>
		/// <param name="command">The command to send.</param>
		private void SendCommand(byte[] command)
		{
			// A NAK is retried up to 3 times in total. A TIMEOUT throws at once without retrying.
			int maxTries = 3;
			int tries = 0;

			// Ignore .LDF delimiters
			if (command == null)
			{
				return;
			}

			// While tries remain
			while (tries < maxTries)
			{
				// Initialize the event and write the command
				receiveEvent.Reset();
				// Resetting before the write ensures that a reply to this write is what sets the
				// event.
				port.Write(command, 0, command.Length);

				// Wait for a response, timing out after a bit
				responseTimer.Change(sendTimeout, Timeout.Infinite);
				// WaitOne has no timeout of its own. The armed response timer is what guarantees a
				// wake-up. The event is static, so it is shared by every Loader instance.
				receiveEvent.WaitOne();
				// The timer is stopped before response is read, so a late tick cannot overwrite
				// the result that was just received.
				responseTimer.Change(Timeout.Infinite, Timeout.Infinite);

				// If command acknowledged
				if (response == responseState.ACK)
				{
					// Return
					return;
				}
				else if (response == responseState.TIMEOUT)
				{
					// Failure due to a hung loader
					throw new Exception("Boot loader send command timeout");
				}
				// Else, the loader answered with a NAK

				// Try the send command again
				tries++;
			}

			// OK, no ACK -- throw exception
			throw new Exception("Boot loader send command failed");
		}

		/// <summary>
		/// Called whenever new data has been received in the port.
		/// </summary>
		/// <param name="sender">The port object that received the data.</param>
		/// <param name="e">The event arguments describing the particular event.</param>
		void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			// Text accumulates across events until the ready marker arrives. ACK versus NAK
			// depends on whether ":OK" appears anywhere in the accumulated text. A '.' at any
			// position after the first extends the deadline to 3000 ms while the flash is written.
			try
			{
				// Read all the data
				int bytesToRead = port.BytesToRead;
				// Whatever is buffered is read into the 4096-byte array. Exceptions here are
				// swallowed by the catch.
				port.Read(inputArray, 0, bytesToRead);

				// Put in a string buffer
				inputString +=	port.Encoding.GetString(inputArray, 0, bytesToRead);

				// If we found the boot loader ready message
				if (inputString.IndexOf(loaderReadyStr) >= 0)
				{
					// If the command was acknowledged
					if (inputString.IndexOf(ackStr) >= 0)
					{
						response = responseState.ACK;
					}
					else
					{
						// No acknowledgement -- so signal NAK
						response = responseState.NAK;
					}

					// Discard the rest
					inputString = string.Empty;

					// Signal the response complete event
					receiveEvent.Set();
				}
				else if (inputString.IndexOf('.') > 0)
				{
					// Give the flash write more time to process
					responseTimer.Change(busyTimeout, Timeout.Infinite);
				}
			}
			catch (Exception)
			{
				// Never let an exception hit the caller
			}
		}

		/// <summary>
		/// Called whenever new data has been received in the port.
		/// </summary>
		/// <param name="sender">The port object that received the data.</param>
		/// <param name="e">The event arguments describing the particular event.</param>
		void OnAckReceived(object sender, SerialDataReceivedEventArgs e)
		{
			try
			{
				// Read all the data
				int bytesToRead = port.BytesToRead;
				port.Read(inputArray, 0, bytesToRead);

				// Put in a string buffer
				inputString +=	port.Encoding.GetString(inputArray, 0, bytesToRead);

				// If we found an ACK
				if (inputString.IndexOf(ackStr) >= 0)
				{
					// Wake up the boot loader connection process
					response = responseState.ACK;
					// The version is taken from the full text accumulated up to and including the
					// ACK.
					ParseVersion(inputString);
					inputString = string.Empty;
					receiveEvent.Set();
				}
			}
			catch (Exception)
			{
				// Never let an exception hit the caller
			}
		}

		/// <summary>
		/// Extracts the version string from the response.
		/// </summary>
		/// <param name="responseStr"></param>
		private void ParseVersion(string responseStr)
		{
			// Splits on ':', takes the first field containing "loader", and appends the field
			// after it. Example: "x:loader v:1.2:OK" gives "loader v1.2". The result stays empty
			// when no field contains "loader".
			LoaderVersion = string.Empty;
			string[] responseFields = responseStr.Split(':');
			bool loaderFound = false;
			foreach (string responseField in responseFields)
			{
				if (loaderFound)
				{
					LoaderVersion += responseField;
					break;
				}
				if (responseField.IndexOf("loader") >= 0)
				{
					loaderFound = true;
					LoaderVersion = responseField;
				}
			}
		}


		/// <summary>
		/// Raised when a timeout occurs while waiting for a response.
		/// </summary>
		/// <param name="state"></param>
		private void onResponseTimeout(object state)
		{
			// Signal a timeout
			response = responseState.TIMEOUT;
			// Runs on a timer thread. It wakes both SendCommand's wait and SendLoader's polling
			// loop with TIMEOUT.
			receiveEvent.Set();
		}


		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="Loader"/> is reclaimed by garbage collection.
		/// </summary>
		public void Dispose()
		{
			// Close the port
			Disconnect();
		}

	}
}

using System;
using System.Collections;
using System.Threading;
using Beltetro.IO.Ports;

namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// The session layer of a server (the device end): gathers requests from a data link and sends
	/// responses back.
	/// </summary>
	public class SessionServer : IDisposable
	{
		// The data link carrying the packets
		private DataLink dataLink = new DataLink();

		// The port opened by this server
		private SerialPort port;

		// Requests received and not yet taken
		private Queue requests = new Queue();

		/// <summary>
		/// Initializes a new instance of the <see cref="SessionServer"/> class.
		/// </summary>
		public SessionServer()
		{
			// Watch for received packets
			dataLink.PacketReceived += new DataLink.ReceiveHandler(dataLink_PacketReceived);
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="SessionServer"/> is reclaimed by garbage collection.
		/// </summary>
		public void Dispose()
		{
			Disconnect();
		}

		/// <summary>
		/// Gets the underlying data link (e.g. to set ManualMode).
		/// </summary>
		public DataLink DataLink
		{
			get
			{
				return dataLink;
			}
		}

		/// <summary>
		/// Opens the named serial port at 9600 8N1 and listens for requests.
		/// </summary>
		/// <param name="portName"></param>
		public void Connect(string portName)
		{
			// The device end opens the port itself, so the data link skips the loader handshake
			SerialPort port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
			port.Open();
			try
			{
				dataLink.Connect(port);
			}
			catch
			{
				port.Close();
				throw;
			}
			this.port = port;
		}

		/// <summary>
		/// Gets whether a port is connected.
		/// </summary>
		public bool Connected
		{
			get
			{
				return dataLink.Connected;
			}
		}

		/// <summary>
		/// Closes the port and wakes any receiver.
		/// </summary>
		public void Disconnect()
		{
			dataLink.Disconnect();
			if (port != null)
			{
				port.Close();
				port = null;
			}
			lock (requests)
			{
				Monitor.PulseAll(requests);
			}
		}

		/// <summary>
		/// Gets whether a request is available.
		/// </summary>
		public bool RequestAvailable
		{
			get
			{
				lock (requests)
				{
					return requests.Count > 0;
				}
			}
		}

		/// <summary>
		/// Waits for the next request.
		/// </summary>
		/// <returns>The request text.</returns>
		public string ReceiveRequest()
		{
			lock (requests)
			{
				while (requests.Count == 0)
				{
					if (!Connected)
					{
						throw new InvalidOperationException("Connection is not open.");
					}
					Monitor.Wait(requests);
				}
				return (string) requests.Dequeue();
			}
		}

		/// <summary>
		/// Sends a response.
		/// </summary>
		/// <param name="message">The response text.</param>
		public void SendResponse(string message)
		{
			dataLink.SendPacket(message);
		}

		/// <summary>
		/// Queues a received request. A 'forget' drops the requests still waiting, and an empty
		/// packet (a client's terminator) asks for nothing.
		/// </summary>
		private void dataLink_PacketReceived(DataLink sender, string data)
		{
			lock (requests)
			{
				if (data == SessionClient.ForgetRequest)
				{
					requests.Clear();
				}
				else if (data.Length > 0)
				{
					requests.Enqueue(data);
					Monitor.PulseAll(requests);
				}
			}
		}
	}
}

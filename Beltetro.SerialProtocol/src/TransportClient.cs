using System;
using System.Collections;
using System.Threading;

namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// The transport layer of a client: sends requests over a data link and waits for their
	/// responses, resending a request whose response does not arrive in time.
	/// </summary>
	public class TransportClient : IDisposable
	{
		/// <summary>
		/// The time in ms to wait for a response before resending the request.
		/// </summary>
		const int responseTimeout = 1000;

		// The data link carrying the packets
		private DataLink dataLink = new DataLink();

		// The number of times a request is resent before giving up
		private int retryMaximum = 3;

		// Responses received and not yet taken
		private Queue responses = new Queue();

		// The last request sent, kept for resending
		private string request;

		/// <summary>
		/// Initializes a new instance of the <see cref="TransportClient"/> class.
		/// </summary>
		public TransportClient()
		{
			// Watch for received packets
			dataLink.PacketReceived += new DataLink.ReceiveHandler(dataLink_PacketReceived);
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="TransportClient"/> is reclaimed by garbage collection.
		/// </summary>
		public void Dispose()
		{
			Disconnect();
		}

		/// <summary>
		/// Gets the underlying data link (built with the transport, so it can be set up before Connect).
		/// </summary>
		public DataLink DataLink
		{
			get
			{
				return dataLink;
			}
		}

		/// <summary>
		/// Gets or sets how many times a request is resent when its response does not arrive.
		/// </summary>
		public int RetryMaximum
		{
			get
			{
				return retryMaximum;
			}
			set
			{
				retryMaximum = value;
			}
		}

		/// <summary>
		/// Opens the named serial port.
		/// </summary>
		/// <param name="portName"></param>
		public void Connect(string portName)
		{
			// Forget anything left from an earlier connection
			lock (responses)
			{
				responses.Clear();
			}
			dataLink.Connect(portName);
		}

		/// <summary>
		/// Gets whether the port is open.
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
			lock (responses)
			{
				Monitor.PulseAll(responses);
			}
		}

		/// <summary>
		/// Sends a request.
		/// </summary>
		/// <param name="data">The request text.</param>
		public void Send(string data)
		{
			request = data;
			dataLink.SendPacket(data);
		}

		/// <summary>
		/// Gets whether a response is waiting.
		/// </summary>
		public bool Available
		{
			get
			{
				lock (responses)
				{
					return responses.Count > 0;
				}
			}
		}

		/// <summary>
		/// Waits for the next response, resending the last request up to RetryMaximum times.
		/// </summary>
		/// <returns>The response text.</returns>
		public string Receive()
		{
			int retries = 0;
			lock (responses)
			{
				while (responses.Count == 0)
				{
					if (!Connected)
					{
						throw new InvalidOperationException("Connection is not open.");
					}
					if (!Monitor.Wait(responses, responseTimeout) && responses.Count == 0)
					{
						// No answer in time: the request or its response was lost
						if (retries >= retryMaximum || request == null)
						{
							throw new TimeoutException("No response to '" + request + "'.");
						}
						retries++;
						dataLink.SendPacket(request);
					}
				}
				return (string) responses.Dequeue();
			}
		}

		/// <summary>
		/// Queues a packet received by the data link.
		/// </summary>
		private void dataLink_PacketReceived(DataLink sender, string data)
		{
			lock (responses)
			{
				responses.Enqueue(data);
				Monitor.PulseAll(responses);
			}
		}
	}
}

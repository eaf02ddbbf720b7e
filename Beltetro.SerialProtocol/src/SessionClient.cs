using System;

namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// The session layer of a client: opens and closes the connection and passes requests and
	/// responses through the transport layer.
	/// </summary>
	public class SessionClient : IDisposable
	{
		/// <summary>
		/// The request telling the server to forget what is left of this session.
		/// </summary>
		internal const string ForgetRequest = "forget";

		/// <summary>
		/// Delegate for the disconnect event.
		/// </summary>
		public delegate void DisconnectHandler(SessionClient sender);

		/// <summary>
		/// Raised after the connection has been closed.
		/// </summary>
		public event DisconnectHandler Disconnected;

		// The transport layer
		private TransportClient transportClient = new TransportClient();

		/// <summary>
		/// Initializes a new instance of the <see cref="SessionClient"/> class.
		/// </summary>
		public SessionClient()
		{
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="SessionClient"/> is reclaimed by garbage collection.
		/// </summary>
		public void Dispose()
		{
			Disconnect(false);
		}

		/// <summary>
		/// Gets the underlying transport client.
		/// </summary>
		public TransportClient TransportClient
		{
			get
			{
				return transportClient;
			}
		}

		/// <summary>
		/// Connects to a serial port.
		/// </summary>
		/// <param name="portName"></param>
		public void Connect(string portName)
		{
			transportClient.Connect(portName);
		}

		/// <summary>
		/// Gets whether this client is connected.
		/// </summary>
		public bool Connected
		{
			get
			{
				return transportClient.Connected;
			}
		}

		/// <summary>
		/// Releases the current port with orderly shut down.
		/// </summary>
		public void Disconnect()
		{
			Disconnect(true);
		}

		/// <summary>
		/// Releases the current port and optionally performs an orderly shutdown.
		/// </summary>
		/// <param name="orderlyShutdown">Performs a 'forget' command before disconnecting.</param>
		public void Disconnect(bool orderlyShutdown)
		{
			if (!Connected)
			{
				return;
			}

			// Tell the server to drop what is left of this session
			if (orderlyShutdown)
			{
				transportClient.Send(ForgetRequest);
			}
			transportClient.Disconnect();

			// Notify listeners
			if (Disconnected != null)
			{
				Disconnected(this);
			}
		}

		/// <summary>
		/// Sends a request message.
		/// </summary>
		/// <param name="message">The request text.</param>
		public void SendRequest(string message)
		{
			transportClient.Send(message);
		}

		/// <summary>
		/// Gets whether a response message is available.
		/// </summary>
		public bool ResponseAvailable
		{
			get
			{
				return transportClient.Available;
			}
		}

		/// <summary>
		/// Waits for the next response message.
		/// </summary>
		/// <returns>The response text.</returns>
		public string ReceiveResponse()
		{
			return transportClient.Receive();
		}
	}
}

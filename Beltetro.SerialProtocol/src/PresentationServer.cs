namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// An abstraction that uses the presentation layer to parse a serial command stream.
	/// </summary>
	public class PresentationServer
	{
		/// <summary>
		/// Owned by this instance. Dispose and the finalizer both disconnect it.
		/// </summary>
		private SessionServer sessionServer = new SessionServer();

		/// <summary>
		/// Initializes a new instance of the <see cref="PresentationServer"/> class.
		/// </summary>
		public PresentationServer()
		{
		}

		/// <summary>
		/// Finalize the instance of the <see cref="PresentationServer"/> class.
		/// </summary>
		~PresentationServer()
		{
			// The finalizer forwards to Dispose, so the port is disconnected even when Dispose is
			// never called.
			Dispose();
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="PresentationServer"/> is reclaimed by garbage collection.
		/// </summary>
		public void Dispose()
		{
			Disconnect();
		}

		/// <summary>
		/// Connects to and handles events from a serial port.
		/// </summary>
		/// <param name="portName"></param>
		public void Connect(string portName)
		{
			// Connect to port
			sessionServer.Connect(portName);
		}

		/// <summary>
		/// Gets whether a port is connected.
		/// </summary>
		public bool Connected
		{
			get
			{
				return sessionServer.Connected;
			}
		}

		/// <summary>
		/// Disconnects from the current port.
		/// </summary>
		public void Disconnect()
		{
			// Disconnect from port
			sessionServer.Disconnect();
		}

		/// <summary>
		/// Gets the underlying session server.
		/// </summary>
		public SessionServer SessionServer
		{
			get
			{
				return sessionServer;
			}
		}

		/// <summary>
		/// Gets whether a request is available.
		/// </summary>
		public bool RequestAvailable
		{
			get
			{
				// Check this before ReceiveRequest when the caller must not block waiting for a
				// request.
				return sessionServer.RequestAvailable;
			}
		}

		/// <summary>
		/// Receives a raw request message.
		/// </summary>
		/// <returns>The package received.</returns>
		public MessageReader ReceiveRequest()
		{
			// Wait for request
			string requestStr = sessionServer.ReceiveRequest();

			// Parse it
			return new MessageReader(requestStr);
		}

		/// <summary>
		/// Sends a response message.
		/// </summary>
		/// <param name="message">The response to send.</param>
		public void SendResponse(MessageWriter message)
		{
			// Get the message
			string messageStr = message.ToString();

			// Send it
			sessionServer.SendResponse(messageStr);
		}
	}
}

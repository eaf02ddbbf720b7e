using System;
using System.Collections;

namespace Beltetro.SerialProtocol
{
	/// <summary>
	/// An abstraction that uses the presentation layer to build a client end to a serial connection.
	/// </summary>
	public class PresentationClient
	{
		/// <summary>
		/// Handlers receive this client as source and either the port name or the raw message text
		/// sent or received. They are always raised through InvokePortMonitor, which swallows
		/// handler exceptions.
		/// </summary>
		public delegate void PortMonitor(object source, string data);

		// The name of the port this client is connected to
		private string portName;

		// Define the various port monitor events
		public event PortMonitor PortConnected;
		/// <summary>
		/// Raised from the session client's Disconnected event with the port name saved by the last
		/// Connect. The name is null if Connect never ran.
		/// </summary>
		public event PortMonitor PortDisconnected;
		public event PortMonitor DataSent;
		public event PortMonitor DataReceived;

		// A client for the session layer
		private SessionClient sessionClient = new SessionClient();

		/// <summary>
		/// Initializes a new instance of the <see cref="PresentationClient"/> class.
		/// </summary>
		public PresentationClient()
		{
			// Watch for session disconnect
			sessionClient.Disconnected += new SessionClient.DisconnectHandler(sessionClient_Disconnected);
		}

		/// <summary>
		/// Finalize the instance of the <see cref="PresentationClient"/> class.
		/// </summary>
		~PresentationClient()
		{
			Dispose();
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="PresentationClient"/> is reclaimed by garbage collection.
		/// </summary>
		public void Dispose()
		{
			sessionClient.Dispose();
		}

		/// <summary>
		/// Connects to a serial port.
		/// </summary>
		/// <param name="portName"></param>
		public void Connect(string portName)
		{
			// Save the port name
			this.portName = portName;

			// Connect to port
			sessionClient.Connect(portName);

			// Notify port monitor
			InvokePortMonitor(PortConnected, portName);
		}

		/// <summary>
		/// Gets whether this client is connected.
		/// </summary>
		public bool Connected
		{
			get
			{
				return sessionClient.Connected;
			}
		}

		/// <summary>
		/// Releases the current port with orderly shut down.
		/// </summary>
		public void Disconnect()
		{
			sessionClient.Disconnect();
		}

		/// <summary> 
		/// Releases the current port and optionally performs an orderly shutdown.
		/// </summary>
		/// <param name="orderlyShutdown">Performs a 'forget' command before disconnecting.</param>
		public void Disconnect(bool orderlyShutdown)
		{
			sessionClient.Disconnect(orderlyShutdown);
		}

		/// <summary>
		/// Returns the underlying session client (for exercising manual mode).
		/// </summary>
		public SessionClient SessionClient
		{
			get
			{
				return sessionClient;
			}
		}

		/// <summary>
		/// Gets the name of objects defining commands or queries as determined by the MessageNameAttribute.
		/// </summary>
		/// <param name="instance">An object whose MessageName attribute is read.</param>
		/// <returns>The attribute's MessageName.</returns>
		public string GetObjectName(object instance)
		{
			Type objectType = instance.GetType();
			return MessageNameAttribute.GetObjectName(objectType);
		}

		/// <summary>
		/// Sends a raw request message.
		/// </summary>
		/// <param name="message">The request message to send</param>
		/// <returns>The original message</returns>
		public MessageWriter SendRequest(MessageWriter message)
		{
			// Get the string
			string messageStr = message.ToString();

			// Notify port monitor
			InvokePortMonitor(DataSent, messageStr);

			// Send it on
			sessionClient.SendRequest(messageStr);

			// Return the message
			return message;
		}

		/// <summary>
		/// Starts a command request by adding the command name from an object.
		/// </summary>
		/// <param name="command">An object representing the command.</param>
		/// <returns>The message being constructed</returns>
		public MessageWriter SendCommandRequest(object command)
		{
			// Build the command message
			MessageWriter message = new MessageWriter();
			// A '!' prefix marks a command and a '?' prefix marks a query. The name comes from the
			// MessageNameAttribute on the object's runtime type.
			message.WriteName('!' + GetObjectName(command));
			// Field values follow the name, so the name must be written first.
			message.WriteFields(command);

			// Send it
			return SendRequest(message);
		}

		/// <summary>
		/// Starts a command request by adding the command name and parameters from an object instance.
		/// </summary>
		/// <param name="command">An object representing the command.</param>
		/// <param name="parameters">Parameters using Hungarian notation (d=int, x=hex, s=string and b=byte).</param>
		/// <returns>The message being constructed</returns>
		public MessageWriter SendCommandRequest(object command, IList parameters)
		{
			// Build the command message
			MessageWriter message = new MessageWriter();
			message.WriteName('!' + GetObjectName(command));
			// Only the given parameters are written after the name, not the object's own fields.
			message.WriteFields(command, parameters);

			// Send it
			return SendRequest(message);
		}

		/// <summary>
		/// Starts a command request by adding the command name and parameters from an object instance.
		/// </summary>
		/// <param name="command">An object representing the command.</param>
		/// <param name="parameters">Parameters using Hungarian notation (d=int, x=hex, s=string and b=byte).</param>
		/// <returns>The message being constructed</returns>
		public MessageWriter SendCommandRequest(object command, params object[] parameters)
		{
			// The cast is required. Passing the object[] directly would bind back to this params
			// overload and recurse without end.
			return SendCommandRequest(command, (IList) parameters);
		}

		/// <summary>
		/// Starts a query request by adding the query name and output field names from an object instance.
		/// </summary>
		/// <param name="query">An object representing the query.</param>
		/// <returns>The message being constructed.</returns>
		public MessageWriter SendQueryRequest(object query)
		{
			// Build the query message
			MessageWriter message = new MessageWriter();
			// A plain query sends only its name. Returned values are matched to the object's
			// fields when the response is read.
			message.WriteName('?' + GetObjectName(query));
			return SendRequest(message);
		}

		/// <summary>
		/// Sends a query request with received variable names.
		/// </summary>
		/// <param name="query">An object representing the query.</param>
		/// <param name="parameters">The name of the variable to store into.</param>
		/// <returns>The message being constructed.</returns>
		public MessageWriter SendQueryRequest(object query, IList parameters)
		{
			// Build the query message
			MessageWriter message = new MessageWriter();
			message.WriteName('?' + GetObjectName(query));
			// The parameter list names the variables the device should return.
			message.WriteNames(parameters);

			// Send the message
			return SendRequest(message);
		}

		/// <summary>
		/// Sends a query request with received variable names.
		/// </summary>
		/// <param name="query">An object representing the query.</param>
		/// <param name="parameters">The name of the variable to store into.</param>
		/// <returns>The message being constructed.</returns>
		public MessageWriter SendQueryRequest(object query, params object[] parameters)
		{
			// The cast picks the IList overload, for the same reason as the command overload
			// above.
			return SendQueryRequest(query, (IList) parameters);
		}

		/// <summary>
		/// Gets whether a response message is available.
		/// </summary>
		public bool ResponseAvailable
		{
			get
			{
				return sessionClient.ResponseAvailable;
			}
		}

		/// <summary>
		/// Receives a raw response message.
		/// </summary>
		/// <returns>The response package.</returns>
		public MessageReader ReceiveResponse()
		{
			// Wait for response
			string responseStr = sessionClient.ReceiveResponse();

			// Notify port monitor
			InvokePortMonitor(DataReceived, responseStr);

			// Parse the remaining response
			return new MessageReader(responseStr);
		}

		/// <summary>
		/// Receives a command response.
		/// </summary>
		/// <returns>The diagnostic value in the response.</returns>
		public int ReceiveCommandResponse()
		{
			// Receive the response
			MessageReader reader = ReceiveResponse();

			// Parse it
			return (int) reader.ReadValue(typeof(int));
		}

		/// <summary>
		/// Receives a query response.
		/// </summary>
		/// <param name="query">An object whose field variables will receive values returned.</param>
		/// <returns>The diagnostic value in the response.</returns>
		public int ReceiveQueryResponse(object query)
		{
			// The logger is taken under the SessionClient type, so failures are reported in that
			// logger's category.
			log4net.ILog logger = log4net.LogManager.GetLogger(typeof(SessionClient));

			// Only a FormatException sends the empty request before rethrowing. Any other
			// exception propagates without sending anything.
			try
			{
				// Receive the response
				MessageReader reader = ReceiveResponse();

				// Parse it
				int diagnostic = (int) reader.ReadValue(typeof(int));
				// The diagnostic int always comes first in a response, so fields are read only
				// after it.
				reader.ReadFields(query);
				return diagnostic;
			}
			catch (FormatException fe)
			{
				// Send a bogus terminator
				SessionClient.SendRequest("");

				// Report which packet failed
				if (logger.IsDebugEnabled)
				{
					logger.Debug(fe.Message);
				}

				// Allow exception to propagate
				throw fe;
			}
		}

		/// <summary>
		/// Executes a command with the specified name on the serial-connected device.
		/// </summary>
		/// <param name="command">An object representing the command.</param>
		/// <returns>The diagnostic value returned by the command.</returns>
		public int Command(object command)
		{
			// Locking pairs each request with its own response when several threads share this
			// client. SendRequest and ReceiveResponse called directly take no lock.
			lock (this)
			{
				// Issue the command
				SendCommandRequest(command);

				// Wait for response
				return ReceiveCommandResponse();
			}
		}

		/// <summary>
		/// Executes a command with the specified name and parameters on the receving serial interface.
		/// </summary>
		/// <param name="command">An object representing the command.</param>
		/// <param name="parameters">Parameters using Hungarian notation (d=int, x=hex, s=string and b=byte).</param>
		/// <returns>The diagnostic value returned by the command.</returns>
		public int Command(object command, IList parameters)
		{
			lock (this)
			{
				// Issue the command
				SendCommandRequest(command, parameters);

				// Wait for response
				return ReceiveCommandResponse();
			}
		}

		/// <summary>
		/// Executes a command with the specified name and parameters on the receving serial interface.
		/// </summary>
		/// <param name="command">An object representing the command.</param>
		/// <param name="parameters">Parameters using Hungarian notation (d=int, x=hex, s=string and b=byte).</param>
		/// <returns>The diagnostic value returned by the command.</returns>
		public int Command(object command, params object[] parameters)
		{
			// Cast for the same reason as in SendCommandRequest.
			return Command(command, (IList) parameters);
		}

		/// <summary>
		/// Executes a query with the specified name and parameters and returns the query results together with a diagnostic value.
		/// </summary>
		/// <param name="query">An object whose field variables will receive values returned.</param>
		/// <returns>The diagnostic value returned by the query.</returns>
		public int Query(object query)
		{
			// All Command and Query overloads lock on this same instance, so they serialise
			// against each other.
			lock (this)
			{
				// Issue the query
				SendQueryRequest(query);

				// Wait for response and store the results
				return ReceiveQueryResponse(query);
			}
		}

		/// <summary>
		/// Executes a query with the specified name and parameters and returns the query results together with a diagnostic value.
		/// </summary>
		/// <param name="query">An object whose field variables will receive values returned.</param>
		/// <param name="parameters">Parameters using Hungarian notation (d=int, x=hex, s=string and b=byte).</param>
		/// <returns>The diagnostic value returned by the query.</returns>
		public int Query(object query, IList parameters)
		{
			lock (this)
			{
				// Issue the query
				SendQueryRequest(query, parameters);

				// Wait for response and store the results
				return ReceiveQueryResponse(query);
			}
		}

		/// <summary>
		/// Executes a query with the specified name and parameters and returns the query results together with a diagnostic value.
		/// </summary>
		/// <param name="query">An object whose field variables will receive values returned.</param>
		/// <param name="parameters">Parameters using Hungarian notation (d=int, x=hex, s=string and b=byte).</param>
		/// <returns>The diagnostic value returned by the query.</returns>
		public int Query(object query, params object[] parameters)
		{
			// Cast for the same reason as in SendCommandRequest.
			return Query(query, (IList) parameters);
		}

		/// <summary>
		/// Handles disconnect events from the session layer.
		/// </summary>
		/// <param name="sender"></param>
		private void sessionClient_Disconnected(SessionClient sender)
		{
			// Notify port monitor
			InvokePortMonitor(PortDisconnected, portName);
		}

		/// <summary>
		/// Invokes the specified port monitor event.
		/// </summary>
		/// <param name="monitor"></param>
		/// <param name="data"></param>
		private void InvokePortMonitor(PortMonitor monitor, string data)
		{
			// If a handler throws, later handlers in the invocation list are not called. The
			// exception is dropped.
			try
			{
				// The event is null when nothing has subscribed.
				if (monitor != null)
				{
					monitor(this, data);
				}
			}
			catch 
			{
				// No reporting if port monitor fails, otherwise we might cause an infinite loop
			}
		}
	}
}

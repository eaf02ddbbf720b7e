/*
 * Exercises the serial protocol stack over pseudo-terminals. A PresentationClient and a
 * PresentationServer talk across a bridged Pty pair, in both manual and CRC modes. DataLink
 * framing is checked character for character, a lost response makes the client resend, and the
 * loader handshake and LDF download run against a Pty whose Reply answers each write. Serve plays
 * the instrument on a background thread, and Frame builds the exact text a framed packet should
 * have.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Beltetro.IO.Ports;
using Beltetro.LLC.Structures;
using Beltetro.SerialProtocol;
using Xunit;

namespace Modulus.Tests.SerialProtocol
{
	public class SerialLinkTests
	{
		/// <summary>
		/// Plays the instrument: a command stores the named fields in the object of that name, a
		/// query answers with diagnostic 2 and the asked (or all) fields.
		/// </summary>
		static void Serve(PresentationServer server, params object[] state)
		{
			// A background thread does not keep the test run alive. The loop ends when
			// ReceiveRequest throws InvalidOperationException after a disconnect.
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						MessageReader request = server.ReceiveRequest();
						// The first value names the message, for example "!INSTRUM" or
						// "?EXCEPTION". The text after the first character picks the state object
						// by type name, and First throws if none matches.
						string name = (string) request.ReadValue(typeof(string));
						object target = state.First(o => o.GetType().Name == name.Substring(1));
						MessageWriter response = new MessageWriter();
						if (name[0] == '!')
						{
							request.ReadFields(target);
							// A command is answered with diagnostic 0 and no fields.
							response.WriteValue(0);
						}
						else
						{
							ArrayList names = new ArrayList();
							object field;
							// Field names are read until ReadValue returns null. An empty list
							// means every field of the object is sent back.
							while ((field = request.ReadValue(typeof(string))) != null)
								names.Add(field);
							response.WriteValue(2);
							if (names.Count == 0)
								response.WriteFields(target);
							else
								response.WriteFields(target, names);
						}
						server.SendResponse(response);
					}
				}
				catch (InvalidOperationException)
				{
					// Disconnected
				}
			}) { IsBackground = true }.Start();
		}

		static string Frame(string payload)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(payload);
			// The frame is ':', then the payload, then the four uppercase hex digits of its CCITT
			// CRC, then CRLF. The tests compare what the client writes against this.
			return ":" + payload + CRC.CCITT.Calculate(bytes, 0, bytes.Length).ToString("X4") + "\r\n";
		}

		static DataLink OpenLink(Pty pty, bool manualMode)
		{
			// 9600 baud, 8 data bits, no parity, one stop bit. ManualMode is set before Connect.
			SerialPort port = new SerialPort(pty.Name, 9600, Parity.None, 8, StopBits.One);
			port.Open();
			DataLink link = new DataLink();
			link.ManualMode = manualMode;
			link.Connect(port);
			return link;
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void CommandAndQueryCrossPtyPair(bool manualMode)
		{
			Pty a = new Pty(), b = new Pty();
			// Bridges the pair, so what one end writes reaches the other.
			Pty.Bridge(a, b);
			INSTRUM instrum = new INSTRUM { pn = "1234-56", sn = "old", pump = 3 };
			RESULT result = new RESULT { si = 42, r = 0.125f, sts = 1 };
			EXCEPTION exception = new EXCEPTION { code = -24, s = "Door \"A\" open, x=1" };
			PresentationServer server = new PresentationServer();
			// Both ends use the same ManualMode, or each would refuse the other's frames.
			server.SessionServer.DataLink.ManualMode = manualMode;
			server.Connect(b.Name);
			Serve(server, instrum, result, exception);
			PresentationClient client = new PresentationClient();
			client.SessionClient.TransportClient.DataLink.ManualMode = manualMode;
			try
			{
				client.Connect(a.Name);

				// Only sn and hix are sent, so the server's pn stays "1234-56" and the client's
				// "other" is never applied.
				Assert.Equal(0, client.Command(new INSTRUM { pn = "other", sn = "S/N 9", hix = 2 }, "sn", "hix"));
				Assert.Equal(("1234-56", "S/N 9", (short) 2), (instrum.pn, instrum.sn, instrum.hix));

				INSTRUM readInstrum = new INSTRUM { pn = "kept", head = "gone" };
				// Unasked fields keep their local values, as pn does here. head comes back null
				// because the server's INSTRUM never set it.
				Assert.Equal(2, client.Query(readInstrum, "sn", "pump", "head"));
				Assert.Equal(("kept", "S/N 9", (short) 3, null), (readInstrum.pn, readInstrum.sn, readInstrum.pump, readInstrum.head));

				RESULT readResult = new RESULT();
				EXCEPTION readException = new EXCEPTION();
				// A query with no field names returns every field.
				Assert.Equal(2, client.Query(readResult));
				Assert.Equal(2, client.Query(readException, "code", "s"));
				Assert.Equal((42, 0.125f, (short) 1), (readResult.si, readResult.r, readResult.sts));
				Assert.Equal((exception.code, exception.s), (readException.code, readException.s));
			}
			finally
			{
				client.Disconnect();
				server.Disconnect();
			}
		}

		[Theory]
		[InlineData(true, ":?LLC\r\n")]
		[InlineData(false, ":?LLC240D\r\n")]
		public void SendsFrameWithCrcUnlessManualMode(bool manualMode, string frame)
		{
			Pty pty = new Pty();
			DataLink link = OpenLink(pty, manualMode);
			// In manual mode the frame carries no CRC. Otherwise four hex digits follow the
			// payload.
			link.SendPacket("?LLC");
			Assert.Equal(frame, pty.ReadText());
			link.SerialPort.Close();
		}

		[Theory]
		[InlineData(true, "\0x:?LLC\r\n", "?LLC")]
		[InlineData(false, "\0x:?LLC240D\n", "?LLC")]
		[InlineData(false, ":?LLC240E\r\n", null)]
		[InlineData(false, ":?LL\r\n", null)]
		public void ReceivesFrameRefusingBadCrc(bool manualMode, string wire, string expected)
		{
			Pty pty = new Pty();
			DataLink link = OpenLink(pty, manualMode);
			BlockingCollection<string> packets = new BlockingCollection<string>();
			link.PacketReceived += (sender, data) => packets.Add(data);
			pty.Write(wire);
			string packet;
			// Waits up to 500 ms. packet stays null when nothing arrives, which is what the
			// refused cases expect.
			packets.TryTake(out packet, 500);
			Assert.Equal(expected, packet);
			link.SerialPort.Close();
		}

		[Fact]
		public async Task LostResponseResendsRequestUntilRetriesRunOut()
		{
			Pty pty = new Pty();
			PresentationClient client = new PresentationClient();
			client.SessionClient.TransportClient.DataLink.ManualMode = false;
			client.Connect(pty.Name);
			try
			{
				// Discards what Connect wrote, so the next read is the query alone.
				pty.ReadText();
				EXCEPTION exception = new EXCEPTION();
				// The query blocks until it gets a response, so it runs on its own long-running
				// thread while this one plays the other end.
				Task<int> query = Task.Factory.StartNew(() => client.Query(exception, "code"), TaskCreationOptions.LongRunning);
				string request = pty.ReadText();
				Assert.Equal(Frame("?EXCEPTION code"), request);
				// A response that fails the CRC check is ignored, so the identical request must be
				// written again within 1.5 s.
				pty.Write(":0 code=5FFFF\r\n");
				Assert.Equal(request, pty.ReadText(1500));
				pty.Write(Frame("-1 code=5"));
				// The diagnostic in the response, here -1, becomes the result of Query.
				Assert.Equal(-1, await query);
				Assert.Equal(5, exception.code);

				// With no retries left, an unanswered query throws TimeoutException instead of
				// resending.
				client.SessionClient.TransportClient.RetryMaximum = 0;
				Assert.Throws<TimeoutException>(() => client.Query(exception, "code"));
			}
			finally
			{
				client.Disconnect();
			}
		}

		[Fact]
		public void ConnectHandshakesWithLoaderAndReadsItsVersion()
		{
			Pty pty = new Pty();
			// Every write is answered with the loader's version line.
			pty.Reply = chunk => ":loader v:1.2:OK\r\n";
			DataLink link = new DataLink();
			link.Connect(pty.Name);
			try
			{
				// The first nine bytes the link writes must match this fixed sequence.
				Assert.Equal(new byte[] { 0x09, 0x40, 0x1F, 0x00, 0x00, 0x00, 0x23, 0x37, 0x3E }, pty.ReadText().Take(9).Select(c => (byte) c));
				// The version reply "loader v:1.2" is read as "loader v1.2".
				Assert.Equal("loader v1.2", link.Loader.LoaderVersion);
				Assert.Equal(9600, link.SerialPort.BaudRate);
			}
			finally
			{
				link.Disconnect();
			}
		}

		[Fact]
		public void SendFilesDownloadsLdfFilesInOrderToAcknowledgingLoader()
		{
			Pty pty = new Pty();
			// A write ending in ECHO!U gets a plain OK. Any other write gets the OK:LST:01 reply.
			pty.Reply = chunk => Encoding.ASCII.GetString(chunk).EndsWith("ECHO!U") ? ":OK\r\n" : ":OK:LST:01\r\n";
			DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
			File.WriteAllText(Path.Combine(dir.FullName, "AF.LDF"), "send 3 4\n");
			// This file starts with a comment line before its send line.
			File.WriteAllText(Path.Combine(dir.FullName, "FC.LDF"), "; config\nsend 1 256 2\n");
			File.WriteAllText(Path.Combine(dir.FullName, "XX.LDF"), "send 9\n");

			new Loader().SendFiles(pty.Name, dir.GetFiles());

			string sent = pty.ReadText();
			// Only the tail of what was written, after the last ECHO!U, is compared.
			Assert.EndsWith("ECHO!U\x01\x00\x02\x03\x04", sent);
			dir.Delete(true);
		}
	}
}

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Modulus.Tests.SerialProtocol
{
	/// <summary>
	/// A pseudo-terminal: the code under test opens Name (the slave), the test talks on the master.
	/// Bytes from the slave go to a bridged peer, or are kept (and answered by Reply). The master
	/// stays open until the test process ends.
	/// </summary>
	sealed class Pty
	{
		public readonly string Name;
		public Pty Peer;
		public Func<byte[], string> Reply;
		private readonly int master;
		private readonly BlockingCollection<byte> received = new BlockingCollection<byte>();

		public Pty()
		{
			master = posix_openpt(2 | 0x100);
			grantpt(master);
			unlockpt(master);
			byte[] termios = new byte[128];
			tcgetattr(master, termios);
			cfmakeraw(termios);
			tcsetattr(master, 0, termios);
			Name = Marshal.PtrToStringAnsi(ptsname(master));
			new Thread(Pump) { IsBackground = true }.Start();
		}

		public static void Bridge(Pty a, Pty b)
		{
			a.Peer = b;
			b.Peer = a;
		}

		public void Write(string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			write(master, bytes, (IntPtr) bytes.Length);
		}

		/// <summary>Returns what arrives within waitMs and until the line is quiet for 100 ms.</summary>
		public string ReadText(int waitMs = 1000)
		{
			StringBuilder text = new StringBuilder();
			byte b;
			for (int wait = waitMs; received.TryTake(out b, wait); wait = 100)
				text.Append((char) b);
			return text.ToString();
		}

		private void Pump()
		{
			byte[] buffer = new byte[4096];
			while (true)
			{
				int n = (int) read(master, buffer, (IntPtr) buffer.Length);
				if (n <= 0)
				{
					// No slave open yet, or it was closed
					Thread.Sleep(10);
					continue;
				}
				byte[] chunk = buffer.Take(n).ToArray();
				if (Peer != null)
				{
					write(Peer.master, chunk, (IntPtr) n);
					continue;
				}
				foreach (byte b in chunk)
					received.Add(b);
				string answer = Reply == null ? null : Reply(chunk);
				if (answer != null)
					Write(answer);
			}
		}

		[DllImport("libc")] static extern int posix_openpt(int flags);
		[DllImport("libc")] static extern int grantpt(int fd);
		[DllImport("libc")] static extern int unlockpt(int fd);
		[DllImport("libc")] static extern IntPtr ptsname(int fd);
		[DllImport("libc")] static extern int tcgetattr(int fd, byte[] termios);
		[DllImport("libc")] static extern int tcsetattr(int fd, int actions, byte[] termios);
		[DllImport("libc")] static extern void cfmakeraw(byte[] termios);
		[DllImport("libc")] static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
		[DllImport("libc")] static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
	}
}

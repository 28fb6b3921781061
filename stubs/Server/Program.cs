/*
 * Stand-in for the game's HTTP server: the start program. Starts GameServer on 127.0.0.1 at the
 * port given by --port N (a free one by default), prints "listening on URL" and serves until it
 * is killed or its standard input closes (standard input at /dev/null is not waited on).
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Server
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 0;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port) && port >= 0 && port <= 65535)
				{
					i++;
					continue;
				}
				Console.Error.WriteLine("usage: Server [--port N]");
				return 2;
			}

			using (GameServer server = GameServer.Start(port))
			{
				Console.WriteLine("listening on " + server.Url);
				Console.Out.Flush();

				var done = new ManualResetEventSlim(false);
				using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; done.Set(); }))
				using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; done.Set(); }))
				{
					if (!StdinIsNull())
					{
						var reader = new Thread(() => {
							try
							{
								while (Console.In.ReadLine() != null)
								{
								}
							}
							catch (Exception)
							{
							}
							done.Set();
						});
						reader.IsBackground = true;
						reader.Start();
					}
					done.Wait();
				}
			}
			return 0;
		}

		static bool StdinIsNull()
		{
			try
			{
				return new FileInfo("/proc/self/fd/0").LinkTarget == "/dev/null";
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}

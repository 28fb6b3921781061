/*
 * Stand-in for the game's HTTP server, on loopback (127.0.0.1). A plain HTTP/1.1 server over a
 * TcpListener, one request per connection. It answers in the JSON shapes of HTTPClient's models
 * (code, msg, data): /config/ts with the current Unix time, /play/challenge?date=yyyy-MMM-dd with
 * a deal chosen from the date, /theme/lists with the themes it holds, /theme/hide/lists?name=FLAG
 * with a campaign flag's backgrounds, and serves the thumbnails, backgrounds and theme zips that
 * those answers link to. Links are absolute URLs on the server's own address.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
	/// <summary>
	/// Start loads the served files, binds a TcpListener on loopback and runs AcceptLoop on a
	/// background thread, which hands each accepted connection to Serve on a pool task until Stop
	/// sets the flag and stops the listener. Serve reads the request line with ReadHead, gets
	/// status, content type and body from Handle, writes one response with Send and then closes the
	/// connection. Handle routes a path to the JSON builders, which wrap their data through Json,
	/// or else to the file table, with 404 as the fallback.
	/// </summary>
	public class GameServer : IDisposable
	{
		const int CODE_OK = 0;
		const int CODE_BAD_DATE = 1;
		const int CODE_UNKNOWN_FLAG = 2;
		const int CODE_NOT_FOUND = 404;
		const int CODE_BAD_METHOD = 405;

		TcpListener listener;
		Dictionary<string, byte[]> files;
		volatile bool stopped;

		public string Url { get; private set; }
		public int Port { get; private set; }

		GameServer()
		{
		}

		/// <summary>
		/// Listens on 127.0.0.1 at port, or at a free port when port is 0.
		/// </summary>
		public static GameServer Start(int port = 0)
		{
			var server = new GameServer();
			server.files = Content.BuildFiles();
			server.listener = new TcpListener(IPAddress.Loopback, port);
			server.listener.Start();
			server.Port = ((IPEndPoint)server.listener.LocalEndpoint).Port;
			server.Url = "http://127.0.0.1:" + server.Port;
			var thread = new Thread(server.AcceptLoop);
			thread.IsBackground = true;
			thread.Name = "GameServer";
			thread.Start();
			return server;
		}

		public void Stop()
		{
			if (stopped)
				return;
			stopped = true;
			listener.Stop();
		}

		public void Dispose()
		{
			Stop();
		}

		void AcceptLoop()
		{
			while (!stopped)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					break;	// stopped
				}
				Task.Run(() => Serve(client));
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			{
				try
				{
					client.ReceiveTimeout = 10000;
					client.SendTimeout = 10000;
					NetworkStream stream = client.GetStream();
					string requestLine = ReadHead(stream);
					if (requestLine == null)
						return;
					string[] parts = requestLine.Split(' ');
					if (parts.Length < 2)
					{
						Send(stream, 400, "Bad Request", "text/plain", Encoding.ASCII.GetBytes("bad request"), true);
						return;
					}
					string method = parts[0];
					string target = parts[1];
					int status;
					string contentType;
					byte[] body = Handle(method, target, out status, out contentType);
					Send(stream, status, status == 200 ? "OK" : status == 404 ? "Not Found" : "Method Not Allowed",
						contentType, body, method != "HEAD");
				}
				catch (Exception)
				{
					// the client went away
				}
			}
		}

		/// <summary>
		/// Reads the request head up to the blank line; returns the request line.
		/// </summary>
		static string ReadHead(Stream stream)
		{
			var head = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) >= 0)
			{
				head.Append((char)b);
				if (head.Length > 16384)
					return null;
				int n = head.Length;
				if (n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n')
					break;
				if (n >= 2 && head[n - 2] == '\n' && head[n - 1] == '\n')
					break;
			}
			string text = head.ToString();
			int end = text.IndexOf('\n');
			if (end < 0)
				return null;
			return text.Substring(0, end).TrimEnd('\r');
		}

		static void Send(Stream stream, int status, string reason, string contentType, byte[] body, bool withBody)
		{
			string head = "HTTP/1.1 " + status + " " + reason + "\r\n" +
				"Content-Type: " + contentType + "\r\n" +
				"Content-Length: " + body.Length + "\r\n" +
				"Connection: close\r\n\r\n";
			byte[] headBytes = Encoding.ASCII.GetBytes(head);
			stream.Write(headBytes, 0, headBytes.Length);
			if (withBody)
				stream.Write(body, 0, body.Length);
			stream.Flush();
		}

		/// <summary>
		/// Computes the reply to one request: its status, content type and body.
		/// </summary>
		public byte[] Handle(string method, string target, out int status, out string contentType)
		{
			status = 200;
			contentType = "application/json; charset=utf-8";
			if (method != "GET" && method != "HEAD")
			{
				status = 405;
				return Json(CODE_BAD_METHOD, "method not allowed", null);
			}

			string path = target;
			string query = string.Empty;
			int q = target.IndexOf('?');
			if (q >= 0)
			{
				path = target.Substring(0, q);
				query = target.Substring(q + 1);
			}
			Dictionary<string, string> args = ParseQuery(query);

			switch (path)
			{
			case "/config/ts":
				return Json(CODE_OK, "ok", new Dictionary<string, object> { { "ts", DateTimeOffset.UtcNow.ToUnixTimeSeconds() } });
			case "/play/challenge":
				return Challenge(args);
			case "/theme/lists":
				return ThemeList();
			case "/theme/hide/lists":
				return FlagList(args);
			}

			byte[] file;
			if (files.TryGetValue(path, out file))
			{
				contentType = path.EndsWith(".zip") ? "application/zip" : "image/png";
				return file;
			}
			status = 404;
			return Json(CODE_NOT_FOUND, "not found", null);
		}

		byte[] Challenge(Dictionary<string, string> args)
		{
			string dateString;
			DateTime date;
			if (!args.TryGetValue("date", out dateString) ||
				!DateTime.TryParseExact(dateString, "yyyy-MMM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
			{
				return Json(CODE_BAD_DATE, "bad date, expected yyyy-MMM-dd", null);
			}
			int dayNumber = (int)(date.Date.Ticks / TimeSpan.TicksPerDay);
			string deck = Content.Deals[dayNumber % Content.Deals.Length];
			long id = date.Year * 10000L + date.Month * 100 + date.Day;
			return Json(CODE_OK, "ok", new Dictionary<string, object> {
				{ "id", id },
				{ "deck", deck },
				{ "ranks", new object[0] },
			});
		}

		byte[] ThemeList()
		{
			var themes = new List<object>();
			foreach (ThemeDefinition theme in Content.Themes)
			{
				themes.Add(new Dictionary<string, string> {
					{ "id", theme.id },
					{ "thumbnail", Url + Content.ThumbnailPath(theme.id) },
					{ "link", Url + Content.ZipPath(theme.id) },
				});
			}
			return Json(CODE_OK, "ok", new Dictionary<string, object> { { "themes", themes } });
		}

		byte[] FlagList(Dictionary<string, string> args)
		{
			string flag;
			uint[] colors;
			if (!args.TryGetValue("name", out flag) || !Content.Flags.TryGetValue(flag, out colors))
			{
				return Json(CODE_UNKNOWN_FLAG, "unknown flag", null);
			}
			var themes = new List<object>();
			for (int i = 0; i < colors.Length; i++)
			{
				themes.Add(new Dictionary<string, string> {
					{ "id", i == 0 ? flag : flag + "_" + i },
					{ "background", Url + Content.FlagImagePath(flag, i) },
				});
			}
			return Json(CODE_OK, "ok", new Dictionary<string, object> { { "id", flag }, { "themes", themes } });
		}

		static Dictionary<string, string> ParseQuery(string query)
		{
			var args = new Dictionary<string, string>();
			foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				args[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
			}
			return args;
		}

		static byte[] Json(int code, string msg, object data)
		{
			var reply = new Dictionary<string, object> { { "code", code }, { "msg", msg } };
			if (data != null)
				reply["data"] = data;
			return Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply));
		}
	}
}

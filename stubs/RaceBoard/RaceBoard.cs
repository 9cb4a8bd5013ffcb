// Stand-in for the game's race-board web server (addscoredroid.php, addscorepostdroid.php, displaydroid.php).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace RaceBoard
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 8750;
			string env = Environment.GetEnvironmentVariable("RACEBOARD_PORT");
			if (args.Length > 0) port = int.Parse(args[0]);
			else if (!string.IsNullOrEmpty(env)) port = int.Parse(env);
			RaceBoardServer server = RaceBoardServer.Start(port);
			Console.WriteLine("RaceBoard listening on http://127.0.0.1:" + server.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}

	// one stored race: what the game posted last for that player
	public class Race
	{
		public string id, score, format, race;
	}

	public class RaceBoardServer : IDisposable
	{
		// the key HSController hashes with (its secretKey)
		const string SecretKey = "YOUR_SECRET_KEY";

		readonly TcpListener listener;
		readonly Dictionary<string, Race> races = new Dictionary<string, Race>();

		public int Port { get; }

		RaceBoardServer(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			Task.Run(AcceptLoop);
		}

		// port 0 picks a free port (see Port)
		public static RaceBoardServer Start(int port)
		{
			return new RaceBoardServer(port);
		}

		public void Stop()
		{
			listener.Stop();
		}

		public void Dispose() { Stop(); }

		async Task AcceptLoop()
		{
			while (true) {
				TcpClient c;
				try { c = await listener.AcceptTcpClientAsync(); } catch { return; }
				_ = Task.Run(() => Serve(c));
			}
		}

		void Serve(TcpClient c)
		{
			using (c) {
				try {
					NetworkStream s = c.GetStream();
					string head = ReadHead(s);
					if (head == null) return;
					string[] lines = head.Split("\r\n");
					string[] rl = lines[0].Split(' ');
					if (rl.Length < 2) return;
					int len = 0;
					foreach (string l in lines) {
						int k = l.IndexOf(':');
						if (k > 0 && l.Substring(0, k).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
							len = int.Parse(l.Substring(k + 1).Trim());
					}
					byte[] body = new byte[len];
					for (int got = 0; got < len;) {
						int n = s.Read(body, got, len - got);
						if (n <= 0) return;
						got += n;
					}
					int status;
					string reply = Handle(rl[0], rl[1], Encoding.UTF8.GetString(body), out status);
					byte[] rb = Encoding.UTF8.GetBytes(reply);
					string rh = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") +
						"\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + rb.Length + "\r\nConnection: close\r\n\r\n";
					byte[] hb = Encoding.ASCII.GetBytes(rh);
					s.Write(hb, 0, hb.Length);
					s.Write(rb, 0, rb.Length);
				} catch (Exception e) {
					Console.WriteLine("RaceBoard: connection error " + e.Message);
				}
			}
		}

		// reads up to the blank line after the headers
		static string ReadHead(Stream s)
		{
			MemoryStream m = new MemoryStream();
			int prev = 0;
			while (true) {
				int b = s.ReadByte();
				if (b < 0) return null;
				m.WriteByte((byte)b);
				prev = prev << 8 | b;
				if (prev == 0x0d0a0d0a) return Encoding.ASCII.GetString(m.ToArray(), 0, (int)m.Length - 4);
				if (m.Length > 65536) return null;
			}
		}

		// answers one request; target is an absolute URL (proxy form) or a plain path
		string Handle(string method, string target, string body, out int status)
		{
			status = 200;
			if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
				int p = target.IndexOf('/', target.IndexOf("//") + 2);
				target = p < 0 ? "/" : target.Substring(p);
			}
			int q = target.IndexOf('?');
			string path = q < 0 ? target : target.Substring(0, q);
			Dictionary<string, string> f = ParseForm(q < 0 ? "" : target.Substring(q + 1));
			if (method == "POST")
				foreach (var kv in ParseForm(body)) f[kv.Key] = kv.Value;
			string script = path.Substring(path.LastIndexOf('/') + 1);
			string reply;
			switch (script) {
			case "addscoredroid.php":
				reply = Add(Get(f, "userid"), Get(f, "score"), Get(f, "formatscore"), Get(f, "bestrace"), Get(f, "hash"));
				break;
			case "addscorepostdroid.php":
				// the game escapes each posted value once more before the form encodes it
				foreach (string k in new[] { "userid", "formatscore", "bestrace" })
					if (f.ContainsKey(k)) f[k] = Unescape(f[k]);
				goto case "addscoredroid.php";
			case "displaydroid.php":
				reply = Display(Get(f, "userid"));
				break;
			default:
				status = 404;
				reply = "not found";
				break;
			}
			Console.WriteLine("RaceBoard: " + method + " " + script + " userid=" + Get(f, "userid") + " score=" + Get(f, "score") +
				" racelen=" + (Get(f, "bestrace") ?? "").Length + " -> " + (reply.Length > 40 ? reply.Substring(0, 40) + "... (" + reply.Length + " chars)" : reply));
			return reply;
		}

		string Add(string userid, string score, string format, string race, string hash)
		{
			int sc;
			if (string.IsNullOrEmpty(userid) || race == null || !int.TryParse(score, out sc)) return "fail";
			// HSController: hash = Md5Sum(EscapeURL(userid) + score + secretKey)
			if (hash != Md5(Escape(userid) + score + SecretKey)) return "fail";
			lock (races) races[userid] = new Race { id = userid, score = score, format = format ?? "", race = race };
			return "ok";
		}

		string Display(string userid)
		{
			Race r;
			lock (races) if (userid == null || !races.TryGetValue(userid, out r)) return "fail";
			return Escape(r.id) + "|" + r.score + "|" + Escape(r.format) + "|" + Escape(r.race);
		}

		static string Get(Dictionary<string, string> f, string k)
		{
			string v;
			return f.TryGetValue(k, out v) ? v : null;
		}

		static Dictionary<string, string> ParseForm(string s)
		{
			Dictionary<string, string> f = new Dictionary<string, string>();
			foreach (string pair in s.Split('&')) {
				if (pair.Length == 0) continue;
				int e = pair.IndexOf('=');
				if (e < 0) f[Unescape(pair)] = "";
				else f[Unescape(pair.Substring(0, e))] = Unescape(pair.Substring(e + 1));
			}
			return f;
		}

		static string Unescape(string s)
		{
			return s == null ? null : WebUtility.UrlDecode(s);
		}

		// the engine's WWW.EscapeURL: UTF-8, space as '+', reserved and non-printable bytes as lowercase %xx
		static string Escape(string s)
		{
			const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s)) {
				if (b == ' ') sb.Append('+');
				else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0) sb.Append('%').Append(b.ToString("x2"));
				else sb.Append((char)b);
			}
			return sb.ToString();
		}

		static string Md5(string s)
		{
			byte[] h = MD5.HashData(Encoding.UTF8.GetBytes(s));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in h) sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}
}

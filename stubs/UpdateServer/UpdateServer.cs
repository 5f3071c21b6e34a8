// Stand-in for the program's update server, which can't be had here. It listens on a loopback port,
// reads the posted product and version (form-encoded) and answers
// <pritatra><response>yes</response></pritatra> when the product is the one it serves and the
// posted version is older than the latest version it was started with, else "no". The program
// reaches it through the http_proxy environment variable, which Mono's HttpWebRequest honours.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RenveRel.KeepWeightin.Stubs
{
	/// <summary>
	/// Update server on a loopback port.
	/// </summary>
	public class UpdateServer
	{
		private TcpListener listener;
		private string product;
		private Version latest;

		/// <summary>
		/// Usage: UpdateServer.exe port product latest-version
		/// </summary>
		static void Main(string[] args)
		{
			if (args.Length != 3)
			{
				Console.Error.WriteLine("Usage: UpdateServer.exe port product latest-version");
				Environment.Exit(2);
			}
			new UpdateServer(Convert.ToInt32(args[0]), args[1], args[2]).Start();
			Console.WriteLine("Update server on 127.0.0.1:{0}, {1} {2}", args[0], args[1], args[2]);
			Thread.Sleep(Timeout.Infinite);
		}

		/// <param name="port">Loopback port to listen on</param>
		/// <param name="inProduct">Product name that is served</param>
		/// <param name="inLatest">Latest version of that product</param>
		public UpdateServer(int port, string inProduct, string inLatest)
		{
			product = inProduct;
			latest = new Version(inLatest);
			listener = new TcpListener(IPAddress.Loopback, port);
		}

		/// <summary>
		/// Starts answering requests in the background.
		/// </summary>
		public void Start()
		{
			listener.Start();
			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Stops listening.
		/// </summary>
		public void Stop()
		{
			listener.Stop();
		}

		private void Serve()
		{
			while (true)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				using (client)
				{
					Answer(client.GetStream());
				}
			}
		}

		/// <summary>
		/// Reads one HTTP request (request line, headers, body) and writes the reply.
		/// </summary>
		private void Answer(NetworkStream stream)
		{
			int length = 0;
			string line;
			while ((line = ReadLine(stream)) != "")
			{
				string[] header = line.Split(new char[] {':'}, 2);
				if (header.Length < 2) continue;
				if (header[0].Trim().ToLower() == "content-length") length = Convert.ToInt32(header[1].Trim());
				if (header[0].Trim().ToLower() == "expect") Write(stream, "HTTP/1.1 100 Continue\r\n\r\n");
			}
			byte[] body = new byte[length];
			for (int read = 0; read < length; )
			{
				int count = stream.Read(body, read, length - read);
				if (count == 0) return;
				read += count;
			}
			string reply = String.Format("<pritatra><response>{0}</response></pritatra>",
				IsNewer(ParseForm(Encoding.UTF8.GetString(body))) ? "yes" : "no");
			Write(stream, String.Format("HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nContent-Length: {0}\r\nConnection: close\r\n\r\n{1}",
				Encoding.UTF8.GetByteCount(reply), reply));
		}

		private static string ReadLine(NetworkStream stream)
		{
			StringBuilder line = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) != -1 && b != '\n')
			{
				if (b != '\r') line.Append((char)b);
			}
			return line.ToString();
		}

		private static void Write(NetworkStream stream, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Reads name=value pairs of an application/x-www-form-urlencoded body.
		/// </summary>
		private static Dictionary<string, string> ParseForm(string body)
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in body.Split('&'))
			{
				int equals = pair.IndexOf('=');
				if (equals > 0)
				{
					fields[WebUtility.UrlDecode(pair.Substring(0, equals))] = WebUtility.UrlDecode(pair.Substring(equals + 1));
				}
			}
			return fields;
		}

		/// <summary>
		/// A newer version is out when the posted product is served and its version is older.
		/// </summary>
		private bool IsNewer(Dictionary<string, string> fields)
		{
			string postedProduct, postedVersion;
			Version version;
			if (!fields.TryGetValue("product", out postedProduct) || postedProduct != product) return false;
			if (!fields.TryGetValue("version", out postedVersion) || !Version.TryParse(postedVersion, out version)) return false;
			return version < latest;
		}
	}
}

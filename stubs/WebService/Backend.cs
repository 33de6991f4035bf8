// Stand-in for the game's web backend: the server loop and the routing. It listens on 127.0.0.1
// at the given port and answers "<base>/<Endpoint>.php?key=value&..." with plain text, one request
// at a time, from records kept in memory for as long as it runs. An unknown endpoint answers 404,
// a missing or malformed argument 400.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WebService
{
	public sealed class Backend
	{
		public const int DefaultPort = 8099;

		HttpListener m_listener;
		Thread m_thread;
		Dictionary<string, Func<Request, Reply>> m_routes;

		/// <summary>
		/// Called with one line for each request answered ("GET /GetNews.php -> 200"), when set.
		/// </summary>
		public Action<string> Log;

		public int Port { get; private set; }

		/// <summary>
		/// The address to give the game as GAME_BACKEND_URL.
		/// </summary>
		public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

		/// <summary>
		/// The folder beside the assembly that holds news.txt and build.txt.
		/// </summary>
		public static string DefaultDataDirectory
		{
			get { return Path.Combine(AppContext.BaseDirectory, "WebServiceData"); }
		}

		/// <summary>
		/// Starts listening with empty records. Port 0 picks a free loopback port (see Port). The news
		/// and the build version are read from dataDirectory (default: DefaultDataDirectory).
		/// </summary>
		public void Start(int port, string dataDirectory = null)
		{
			if (m_listener != null)
			{
				throw new InvalidOperationException("The backend is already running.");
			}

			Port = port == 0 ? FreePort() : port;

			m_routes = new Dictionary<string, Func<Request, Reply>>();
			Avatars avatars = new Avatars();
			avatars.Register(m_routes);
			new WorldObjects(avatars).Register(m_routes);
			new Universes().Register(m_routes);
			new Menus(dataDirectory ?? DefaultDataDirectory).Register(m_routes);

			m_listener = new HttpListener();
			m_listener.Prefixes.Add(BaseUrl);
			m_listener.Start();

			m_thread = new Thread(Serve);
			m_thread.IsBackground = true;
			m_thread.Name = "WebService";
			m_thread.Start();
		}

		public void Stop()
		{
			if (m_listener == null)
			{
				return;
			}
			m_listener.Stop();
			m_listener.Close();
			m_thread.Join();
			m_listener = null;
			m_thread = null;
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Serve()
		{
			HttpListener listener = m_listener;
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				Answer(context);
			}
		}

		void Answer(HttpListenerContext context)
		{
			string rawUrl = context.Request.RawUrl ?? "/";
			int question = rawUrl.IndexOf('?');
			string path = question < 0 ? rawUrl : rawUrl.Substring(0, question);
			string query = question < 0 ? string.Empty : rawUrl.Substring(question + 1);

			Reply reply = Route(path, query);

			if (Log != null)
			{
				Log(context.Request.HttpMethod + " " + rawUrl + " -> " + reply.Status);
			}

			try
			{
				byte[] body = Encoding.UTF8.GetBytes(reply.Text);
				context.Response.StatusCode = reply.Status;
				context.Response.ContentType = "text/plain; charset=utf-8";
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.OutputStream.Close();
			}
			catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
			{
				// The caller went away before the answer was written.
			}
		}

		/// <summary>
		/// The endpoint is the last segment of the path without its ".php".
		/// </summary>
		Reply Route(string path, string query)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Func<Request, Reply> handler;
			if (!name.EndsWith(".php", StringComparison.Ordinal) || !m_routes.TryGetValue(name.Substring(0, name.Length - 4), out handler))
			{
				return Reply.NotFound("Unknown endpoint: " + path);
			}

			try
			{
				return handler(new Request(query));
			}
			catch (ArgumentError e)
			{
				return Reply.BadRequest(e.Message);
			}
			catch (Exception e)
			{
				return new Reply(500, "Server error: " + e.Message);
			}
		}
	}
}

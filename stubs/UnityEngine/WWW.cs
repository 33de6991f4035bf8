// Stand-in for the Unity engine: WWW, an HTTP GET started when it is made. The request runs on a
// background task; a coroutine that yields the WWW resumes once it is done. error is null on
// success, else a message as Unity's gives it ("404 Not Found", "Cannot connect to destination
// host"); a request that takes more than 10 seconds ends with "Request timeout".
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);

		readonly string m_url;
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		// Written by the request's task before it sets m_done; read by the game thread after.
		byte[] m_bytes = new byte[0];
		string m_error;
		int m_done;

		public WWW(string url)
		{
			m_url = url;
			Task.Run(Fetch);
		}

		public bool isDone { get { return Volatile.Read(ref m_done) != 0; } }
		public override bool keepWaiting { get { return !isDone; } }

		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(m_bytes) : ""; } }

		public void Dispose() { m_cancel.Cancel(); }

		async Task Fetch()
		{
			byte[] body = new byte[0];
			string error = null;
			using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(m_cancel.Token))
			{
				timeout.CancelAfter(RequestTimeout);
				try
				{
					using (HttpResponseMessage response = await s_client.GetAsync(m_url, timeout.Token))
					{
						body = await response.Content.ReadAsByteArrayAsync(timeout.Token);
						int status = (int)response.StatusCode;
						if (status < 200 || status > 299) error = status + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
					}
				}
				catch (OperationCanceledException)
				{
					error = m_cancel.IsCancellationRequested ? "Aborted" : "Request timeout";
				}
				catch (HttpRequestException e)
				{
					error = Describe(e);
				}
				catch (Exception e)
				{
					error = e is InvalidOperationException || e is UriFormatException ? "<url> malformed" : e.Message;
				}
			}
			m_bytes = body;
			m_error = error;
			Volatile.Write(ref m_done, 1);
		}

		static string Describe(HttpRequestException e)
		{
			var socket = e.InnerException as SocketException;
			if (socket != null && (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.NoData || socket.SocketErrorCode == SocketError.TryAgain))
				return "Cannot resolve destination host";
			if (e.HttpRequestError == HttpRequestError.NameResolutionError) return "Cannot resolve destination host";
			if (e.HttpRequestError == HttpRequestError.ConnectionError || socket != null) return "Cannot connect to destination host";
			return e.Message;
		}

		// Form-url-encoding of UTF-8: letters, digits and -_.!*() stay, a space becomes '+',
		// every other byte %XX.
		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}
	}
}

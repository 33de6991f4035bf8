// Stand-in for the game's web backend: a request's arguments (its query string) and the plain-text
// reply to it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;

namespace WebService
{
	/// <summary>
	/// The arguments of one request, read from "key=value&amp;..." with each key and value
	/// form-url-decoded ('+' is a space, %XX a byte of UTF-8). A later key replaces an earlier one.
	/// The typed getters throw ArgumentError, which answers 400, when the argument is missing or not
	/// of that type.
	/// </summary>
	sealed class Request
	{
		readonly List<KeyValuePair<string, string>> m_pairs = new List<KeyValuePair<string, string>>();
		readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

		public Request(string query)
		{
			foreach (string pair in query.Split('&'))
			{
				if (pair.Length == 0)
				{
					continue;
				}
				int equals = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
				string value = equals < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(equals + 1));
				m_pairs.Add(new KeyValuePair<string, string>(key, value));
				m_values[key] = value;
			}
		}

		/// <summary>
		/// Every argument in the order given.
		/// </summary>
		public List<KeyValuePair<string, string>> Pairs { get { return m_pairs; } }

		public bool Has(string key)
		{
			return m_values.ContainsKey(key);
		}

		/// <summary>
		/// The argument as given; it may be empty but must be there.
		/// </summary>
		public string Text(string key)
		{
			string value;
			if (!m_values.TryGetValue(key, out value))
			{
				throw new ArgumentError("Missing argument: " + key);
			}
			return value;
		}

		public ulong ULong(string key)
		{
			ulong value;
			if (!ulong.TryParse(Text(key), NumberStyles.None, CultureInfo.InvariantCulture, out value))
			{
				throw new ArgumentError("Not a whole number: " + key);
			}
			return value;
		}

		public uint UInt(string key)
		{
			uint value;
			if (!uint.TryParse(Text(key), NumberStyles.None, CultureInfo.InvariantCulture, out value))
			{
				throw new ArgumentError("Not a whole number: " + key);
			}
			return value;
		}

		public int Int(string key)
		{
			int value;
			if (!int.TryParse(Text(key), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value))
			{
				throw new ArgumentError("Not a whole number: " + key);
			}
			return value;
		}
	}

	sealed class Reply
	{
		public readonly int Status;
		public readonly string Text;

		public Reply(int status, string text)
		{
			Status = status;
			Text = text;
		}

		public static Reply Ok(string text)
		{
			return new Reply(200, text);
		}

		public static Reply Ok(ulong number)
		{
			return new Reply(200, number.ToString(CultureInfo.InvariantCulture));
		}

		public static Reply Lines(IEnumerable<string> lines)
		{
			return new Reply(200, string.Join("\n", lines));
		}

		public static Reply NotFound(string text)
		{
			return new Reply(404, text);
		}

		public static Reply BadRequest(string text)
		{
			return new Reply(400, text);
		}
	}

	/// <summary>
	/// A missing or malformed argument; answered with 400 and its message.
	/// </summary>
	sealed class ArgumentError : Exception
	{
		public ArgumentError(string message) : base(message)
		{
		}
	}
}

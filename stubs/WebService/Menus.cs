// Stand-in for the game's web backend: what the menus show, read from the data folder when the
// backend starts. news.txt holds the stories that GetNews serves, one "title|detail|date" a line;
// build.txt the version number that GetLatestBuildVersion serves. In both, blank lines and lines
// starting with '#' are skipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WebService
{
	sealed class Menus
	{
		readonly List<string> m_news;
		readonly string m_buildVersion;

		public Menus(string dataDirectory)
		{
			m_news = ReadLines(Path.Combine(dataDirectory, "news.txt"));
			m_buildVersion = ReadLines(Path.Combine(dataDirectory, "build.txt")).FirstOrDefault();
		}

		public void Register(Dictionary<string, Func<Request, Reply>> routes)
		{
			routes["GetNews"] = r => Reply.Lines(m_news);
			routes["GetLatestBuildVersion"] = r => m_buildVersion == null ? Reply.NotFound("No build version published") : Reply.Ok(m_buildVersion);
		}

		/// <summary>
		/// The file's lines that hold data, trimmed; none when the file is missing.
		/// </summary>
		static List<string> ReadLines(string path)
		{
			if (!File.Exists(path))
			{
				return new List<string>();
			}
			return File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#", StringComparison.Ordinal)).ToList();
		}
	}
}

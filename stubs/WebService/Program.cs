// Stand-in for the game's web backend: the console program. Usage: WebService [PORT] [DATA_DIR].
// Listens on 127.0.0.1 at PORT (default 8099) until Ctrl+C or a termination signal, printing a line
// for each request; DATA_DIR holds news.txt and build.txt (default: WebServiceData beside it).
using System;
using System.Globalization;
using System.Threading;

namespace WebService
{
	static class Program
	{
		static int Main(string[] args)
		{
			int port = Backend.DefaultPort;
			if (args.Length > 0 && (!int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port < 1 || port > 65535))
			{
				Console.Error.WriteLine("Usage: WebService [PORT] [DATA_DIR]");
				return 2;
			}
			string dataDirectory = args.Length > 1 ? args[1] : null;

			Backend backend = new Backend();
			backend.Log = Console.WriteLine;
			backend.Start(port, dataDirectory);
			Console.WriteLine("Web backend stand-in listening on " + backend.BaseUrl);

			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) =>
			{
				e.Cancel = true;
				stop.Set();
			};
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
			stop.WaitOne();

			backend.Stop();
			return 0;
		}
	}
}

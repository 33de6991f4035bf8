using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using UnityEngine;
using Xunit.Sdk;

// What the menu tests share: the main menu loaded from the host's scene table and signed in, the
// web backend started on a free port, and frames run until a web request's result shows.
static class MenuWorld
{
	// Nothing listens here, so requests fail at once.
	public const string NoBackend = "http://127.0.0.1:9/";

	static readonly HttpClient s_http = new HttpClient();

	public static void Reset()
	{
		TestWorld.Reset();
		Environment.SetEnvironmentVariable("GAME_BACKEND_URL", NoBackend);
	}

	// The menu past its start screen: the start button signs in.
	public static MainMenu Load()
	{
		TestWorld.Load("MainMenu");
		MainMenu.Me.BringInLogin();
		StandIn.Step(StandIn.FrameTime);
		return MainMenu.Me;
	}

	public static MainMenu Open()
	{
		Reset();
		return Load();
	}

	public static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	// Runs frames until done, for at most 10 s of wall time (web requests take real time).
	public static void Until(Func<bool> done, string what)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			if (clock.Elapsed.TotalSeconds > 10) throw new XunitException("Timed out waiting for " + what);
			StandIn.Step(StandIn.FrameTime);
			Thread.Sleep(1);
		}
	}

	// Avatar creation as the player goes through it: name, Outlanders, engineer, then the given
	// secondary colour from the swatch grid, and Finish.
	public static void CreateAvatar(string name, int secondaryColor = 0)
	{
		global::CreateAvatar create = Find<global::CreateAvatar>();
		create.SetName(name);
		create.SetFaction_Outlanders();
		create.SetClass_Engineer();
		create.BringInSpecificFeaturesPanel();
		StandIn.Step(StandIn.FrameTime);
		UIColorSwatchGrid grid = create.GetComponentInChildren<UIColorSwatchGrid>(true);
		grid.Activate(create.colorSecondary);
		grid.SetColor(secondaryColor);
		create.FinishCreateAvatar();
		StandIn.Step(StandIn.FrameTime);
	}

	// The web backend on a free loopback port, with the given build version and news lines; the
	// game's requests go to it until it is disposed.
	public sealed class Server : IDisposable
	{
		readonly WebService.Backend m_backend = new WebService.Backend();

		public Server(string build, params string[] news)
		{
			string data = Path.Combine(TestWorld.DataPath, "backend");
			Directory.CreateDirectory(data);
			File.WriteAllText(Path.Combine(data, "build.txt"), build);
			File.WriteAllLines(Path.Combine(data, "news.txt"), news);
			m_backend.Start(0, data);
			Environment.SetEnvironmentVariable("GAME_BACKEND_URL", m_backend.BaseUrl);
		}

		// The backend's answer to "Endpoint.php?query".
		public string Get(string request)
		{
			return s_http.GetStringAsync(m_backend.BaseUrl + request).Result;
		}

		public void Dispose()
		{
			m_backend.Stop();
			Environment.SetEnvironmentVariable("GAME_BACKEND_URL", NoBackend);
		}
	}
}

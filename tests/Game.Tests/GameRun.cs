using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example program, as its users start it, against one server stand-in shared by the tests:
/// each run gets its own PlayerPrefs file (Prefs) unless a test hands one on to play a restart, and no
/// script may throw (the engine logs exceptions as errors).
/// </summary>
public static class GameRun
{
	static readonly Lazy<GameServer.Server> sServer = new Lazy<GameServer.Server>(() => GameServer.Server.Start(0));

	public static GameServer.Server Server
	{
		get { return sServer.Value; }
	}

	/// <summary>
	/// What the server stand-ins in this process print (mails, push subscriptions, Open Graph actions) while the run goes.
	/// </summary>
	public static string ServerPrinted(Action run)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			run();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	public static string NewPrefs()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		return Path.Combine(folder, "playerprefs.json");
	}

	public static string Play(params string[] commands)
	{
		return PlayWith(NewPrefs(), Server.BaseUrl, commands);
	}

	public static string PlayWith(string prefs, string server, params string[] commands)
	{
		return PlayWith(prefs, server, new string[0], commands);
	}

	/// <summary>
	/// The same with more program arguments (e.g. "--language", "German").
	/// </summary>
	public static string PlayWith(string prefs, string server, string[] args, params string[] commands)
	{
		string example = typeof(ExampleGame).Assembly.Location;
		ProcessStartInfo start = new ProcessStartInfo("dotnet")
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			WorkingDirectory = Path.GetDirectoryName(prefs),
		};
		start.ArgumentList.Add(example);
		foreach(string arg in new[] { "--server", server, "--prefs", prefs }.Concat(args))
			start.ArgumentList.Add(arg);
		using(Process run = Process.Start(start))
		{
			var error = run.StandardError.ReadToEndAsync();
			var output = run.StandardOutput.ReadToEndAsync();
			foreach(string command in commands)
				run.StandardInput.WriteLine(command);
			run.StandardInput.WriteLine("quit");
			run.StandardInput.Close();
			Assert.True(run.WaitForExit(120000), "the example program did not quit");
			Assert.DoesNotContain("Exception", output.Result + error.Result);
			return output.Result + error.Result;
		}
	}
}

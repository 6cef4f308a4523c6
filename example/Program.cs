// Example program: plays the Unity engine's part for the game's scripts, and no more. It registers the
// two scenes the code loads ("Menu" and "Gameplay", built in code in Scenes.cs), loads "Menu", runs the
// frame loop and takes typed commands from standard input (see README.md).
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		string server = "http://127.0.0.1:5080/";
		string prefs = "playerprefs.json";
		for(int i = 0; i + 1 < args.Length; i += 2)
		{
			if(args[i] == "--server")
				server = args[i + 1];
			else if(args[i] == "--prefs")
				prefs = args[i + 1];
			else if(args[i] == "--language")
				UnityEngine.Application.systemLanguage = (UnityEngine.SystemLanguage)Enum.Parse(typeof(UnityEngine.SystemLanguage), args[i + 1], true);
		}
		Console.WriteLine(ExampleGame.Start(server, prefs));
		Console.WriteLine("commands: show, tap <path> [n], type <path> <text>, wait <seconds>, swipe <x1> <y1> <x2> <y2> [seconds], key <KeyCode> [times], net off|on, gui <label>, quit");
		string line;
		while(!ExampleGame.HasQuit && (line = Console.ReadLine()) != null)
		{
			if(line.Trim().Length > 0)
				Console.WriteLine(ExampleGame.Execute(line));
		}
		return 0;
	}
}

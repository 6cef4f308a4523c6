// Example program: the typed commands, and what is on screen, for the frame loop that stands in for
// the engine. Each command prints what changed on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class ExampleGame
{
	public static bool HasQuit
	{
		get { return Application.HasQuit; }
	}

	/// <summary>
	/// Points the game and its fixed content addresses at the server stand-in, registers the scenes and
	/// loads the menu.
	/// </summary>
	public static string Start(string server, string prefsFile)
	{
		Environment.SetEnvironmentVariable("http_proxy", server);
		Environment.SetEnvironmentVariable("https_proxy", server);
		PlayerPrefs.FilePath = prefsFile;
		PlayerPrefs.Reload();
		Scenes.ServerURL = server;
		Host.RegisterLevel("Menu", Scenes.BuildMenu);
		Host.RegisterLevel("Gameplay", Scenes.BuildGameplay);
		Host.LoadLevel("Menu");
		Host.Run(3f);
		return string.Join("\n", Snapshot());
	}

	public static string Execute(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string command = words[0].ToLowerInvariant();
		if(command == "show")
			return string.Join("\n", Snapshot());
		List<string> before = Snapshot();
		try
		{
			switch(command)
			{
			case "tap":
				Control<AutoSpriteControlBase>(words[1], words.Length > 2 ? int.Parse(words[2]) : 1).Tap();
				Host.Run(1f);
				break;
			case "type":
				Control<UITextField>(words[1], 1).Text = string.Join(" ", words.Skip(2));
				break;
			case "wait":
				Host.Run(Number(words[1]));
				break;
			case "swipe":
				Swipe(new Vector3(Number(words[1]), Number(words[2]), 0f), new Vector3(Number(words[3]), Number(words[4]), 0f), words.Length > 5 ? Number(words[5]) : 0.2f);
				break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				for(int i = words.Length > 2 ? int.Parse(words[2]) : 1; i > 0; i--)
				{
					Input.SetKey(key, true);
					Host.Step(1f / 30f);
					Input.SetKey(key, false);
					Host.Step(1f / 30f);
				}
				Host.Run(1f);
				break;
			case "net":
				Application.internetReachability = words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
				break;
			case "gui":
				GUI.PressButton(string.Join(" ", words.Skip(1)));
				Host.Run(1f);
				break;
			case "quit":
				Application.Quit();
				return "bye";
			default:
				return "unknown command: " + command;
			}
		}
		catch(Exception e) when (e is IndexOutOfRangeException || e is ArgumentException || e is FormatException || e is InvalidOperationException)
		{
			return "error: " + e.Message;
		}
		List<string> after = Snapshot();
		IEnumerable<string> changes = before.Except(after).Select(s => "- " + s).Concat(after.Except(before).Select(s => "+ " + s));
		string result = string.Join("\n", changes);
		return result.Length == 0 ? "(nothing changed)" : result;
	}

	/// <summary>
	/// Drags the mouse from one screen point to another over the given time, frame by frame.
	/// </summary>
	public static void Swipe(Vector3 from, Vector3 to, float seconds)
	{
		int frames = Math.Max(2, (int)(seconds * 30f));
		for(int i = 0; i <= frames; i++)
		{
			Input.SetMouse(Vector3.Lerp(from, to, i / (float)frames), true);
			Host.Step(1f / 30f);
		}
		Input.SetMouse(to, false);
		Host.Step(1f / 30f);
		Host.Run(0.5f);
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The control on the n-th active object at that path (copies of a template share one path).
	/// </summary>
	static T Control<T>(string path, int n) where T : Component
	{
		GameObject found = Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Where(t => t.gameObject.activeInHierarchy && PathOf(t) == path).Select(t => t.gameObject).Skip(n - 1).FirstOrDefault();
		if(found == null)
			throw new ArgumentException("no active object at " + path);
		T control = found.GetComponent<T>();
		if(control == null)
			throw new ArgumentException("no " + typeof(T).Name + " at " + path);
		return control;
	}

	/// <summary>
	/// What a player sees: the active menu screens, the open popups, the visible texts, the images shown,
	/// the URLs opened, the Facebook posts made and the OnGUI labels.
	/// </summary>
	public static List<string> Snapshot()
	{
		List<string> lines = new List<string>();
		lines.Add("scene: " + Application.loadedLevelName);
		foreach(MenuManager menu in Object.FindObjectsOfType(typeof(MenuManager)))
		{
			foreach(Transform screen in menu.transform)
			{
				if(screen.gameObject.activeSelf)
					lines.Add("screen: " + screen.name);
			}
		}
		foreach(Popup popup in Object.FindObjectsOfType(typeof(Popup)))
			lines.Add("popup: " + PathOf(popup.transform));
		foreach(SpriteText text in Object.FindObjectsOfType(typeof(SpriteText)))
		{
			if(!string.IsNullOrEmpty(text.Text))
				lines.Add("text: " + PathOf(text.transform) + " = " + text.Text.Replace("\n", " | "));
		}
		foreach(ArrowHandler arrows in Object.FindObjectsOfType(typeof(ArrowHandler)))
		{
			if(arrows.mArrow.activeInHierarchy)
			{
				Vector3 direction = arrows.mArrow.transform.rotation * Vector3.right;
				int eighth = ((int)Math.Round(Math.Atan2(direction.y, direction.x) * 4 / Math.PI) + 8) % 8;
				lines.Add("arrow: " + new[] { "right", "up-right", "up", "up-left", "left", "down-left", "down", "down-right" }[eighth]);
			}
		}
		foreach(Renderer shown in Object.FindObjectsOfType(typeof(Renderer)))
		{
			if(shown.enabled && shown.material.mainTexture != null)
				lines.Add("image: " + PathOf(shown.transform) + " = " + shown.material.mainTexture.name);
		}
		foreach(string url in Application.OpenedURLs)
			lines.Add("opened: " + url);
		foreach(Dictionary<string, string> post in Facebook.Posts)
			lines.Add("posted: " + post["message"] + " | " + post["name"] + " " + post["link"]);
		foreach(string label in GUI.LastLabels)
			lines.Add("gui: " + label);
		lines.Sort(StringComparer.Ordinal);
		return lines;
	}

	public static string PathOf(Transform transform)
	{
		return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
	}
}

using UnityEngine;

/// <summary>
/// Writes tagged log lines to the console through Debug.
/// </summary>
public class DebugManager
{
	public static void Log(string tag, string message)
	{
		Debug.Log(tag + " " + message);
	}

	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void Error(string tag, string message)
	{
		Debug.LogError(tag + " " + message);
	}
}

using UnityEngine;

/// <summary>
/// Loads a scene by name ("Menu", "Gameplay") through the engine.
/// </summary>
public class LoadingController
{
	public static void Load(string level)
	{
		Application.LoadLevel(level);
	}
}

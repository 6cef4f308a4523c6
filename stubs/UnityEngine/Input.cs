// Stand-in for the Unity engine's input and screen: keys and the mouse are set by the host program, presses
// and releases are the change between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Menu = 319,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> sKeys = new HashSet<KeyCode>(), sLastKeys = new HashSet<KeyCode>();
		static bool sMouse, sLastMouse;

		public static Vector3 mousePosition { get; private set; }

		/// <summary>Holds a key down (true) or lets it go (false) from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				sKeys.Add(key);
			else
				sKeys.Remove(key);
		}

		/// <summary>Moves the mouse (finger) to a screen position and holds the left button down or not.</summary>
		public static void SetMouse(Vector3 position, bool down)
		{
			mousePosition = position;
			sMouse = down;
		}

		public static bool GetKey(KeyCode key) => sKeys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => sKeys.Contains(key) && !sLastKeys.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !sKeys.Contains(key) && sLastKeys.Contains(key);
		public static bool GetMouseButton(int button) => button == 0 && sMouse;
		public static bool GetMouseButtonDown(int button) => button == 0 && sMouse && !sLastMouse;
		public static bool GetMouseButtonUp(int button) => button == 0 && !sMouse && sLastMouse;

		/// <summary>Called by the host at the end of each frame: the current state becomes the one to compare against.</summary>
		internal static void EndFrame()
		{
			sLastKeys.Clear();
			sLastKeys.UnionWith(sKeys);
			sLastMouse = sMouse;
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 800;
		public static int height { get; set; } = 480;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}
}

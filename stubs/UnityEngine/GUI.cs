// Stand-in for the Unity engine's immediate-mode GUI (OnGUI): controls record their labels, and buttons the host
// program pressed return true.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly HashSet<string> sPressed = new HashSet<string>();
		static List<string> sDrawing = new List<string>();

		/// <summary>Labels of the buttons, boxes and text fields drawn in the last OnGUI pass.</summary>
		public static List<string> LastLabels { get; private set; } = new List<string>();

		public static GUISkin skin { get; } = new GUISkin();

		/// <summary>In the next OnGUI pass, the button with this label returns true once.</summary>
		public static void PressButton(string label) => sPressed.Add(label);

		public static bool Button(Rect position, string text)
		{
			sDrawing.Add(text);
			return sPressed.Remove(text);
		}

		public static void Box(Rect position, string text) => sDrawing.Add(text);

		/// <summary>Returns the text unchanged (nothing types into it).</summary>
		public static string TextField(Rect position, string text)
		{
			sDrawing.Add(text);
			return text;
		}

		/// <summary>Called by the host before the OnGUI calls of a frame.</summary>
		internal static void BeginPass() => sDrawing = new List<string>();

		/// <summary>Called by the host after the OnGUI calls of a frame; presses not taken in it lapse.</summary>
		internal static void EndPass()
		{
			LastLabels = sDrawing;
			sPressed.Clear();
		}
	}

	public class GUISkin
	{
		public GUIStyle box = new GUIStyle(), button = new GUIStyle();
	}

	public class GUIStyle
	{
		public bool wordWrap;
	}
}

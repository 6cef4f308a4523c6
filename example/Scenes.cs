// Example program: the two scenes the game loads, built in code as the editor would have built them.
// Every object and component that the jobs use is here, with the values that choose behaviour set;
// references the editor would wire get a blank placeholder carrying the component the field names.
// No art: placeholders stay blank. The parts are in MenuScene.cs, MenuChallenges.cs and GameplayScene.cs.
using System;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The game server stand-in's base address, set by the program before the first load.
	/// </summary>
	public static string ServerURL = "http://127.0.0.1:5080/";

	public static void BuildMenu()
	{
		BuildMenuCore();
		BuildMenuChallenges();
	}

	public static void BuildGameplay()
	{
		BuildGameplayScene();
	}

	public static GameObject Obj(string name, GameObject parent)
	{
		GameObject made = new GameObject(name);
		if(parent != null)
			made.transform.parent = parent.transform;
		return made;
	}

	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	public static SpriteText Text(GameObject parent, string name, string text)
	{
		SpriteText made = Add<SpriteText>(parent, name);
		made.Text = text;
		return made;
	}

	public static AnimationClip Clip(string name, float length, params string[] endEvents)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		foreach(string method in endEvents)
		{
			AnimationEvent end = new AnimationEvent();
			end.time = length;
			end.functionName = method;
			clip.AddEvent(end);
		}
		return clip;
	}

	/// <summary>
	/// A popup of the given type whose hide animation ends in PopupDisappear.PopupDisappears.
	/// </summary>
	public static T Popup<T>(GameObject parent, string name) where T : Popup
	{
		GameObject made = Obj(name, parent);
		Animation animation = made.AddComponent<Animation>();
		T popup = made.AddComponent<T>();
		popup.mActivateAnimation = Clip(name + "_show", 0.25f);
		popup.mDeactivateAnimation = Clip(name + "_hide", 0.25f, "PopupDisappears");
		animation.AddClip(popup.mActivateAnimation, popup.mActivateAnimation.name);
		animation.AddClip(popup.mDeactivateAnimation, popup.mDeactivateAnimation.name);
		made.AddComponent<PopupDisappear>().mPopup = popup;
		return popup;
	}
}

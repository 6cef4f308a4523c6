using UnityEngine;

/// <summary>
/// Shows a random hint on the score screen between shots; keep it on an object that stays active.
/// </summary>
public class HintController : MonoBehaviour
{
	public SpriteText mHintText;

	private static HintController Local;

	void Awake()
	{
		Local = this;
	}

	/// <summary>
	/// Challenge and practice draw from the same hints.
	/// </summary>
	public static void ShowHint(bool isChallenge)
	{
		if( Local == null)
		{
			return;
		}
		Local.mHintText.Text = NeoLanguageManager.GetRandomHint();
		ActiveRecursively.Set(Local.mHintText.gameObject, true);
	}

	public static void Hide()
	{
		if( Local == null)
		{
			return;
		}
		ActiveRecursively.Set(Local.mHintText.gameObject, false);
	}
}

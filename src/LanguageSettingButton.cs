using UnityEngine;

/// <summary>
/// One language in the language popup; the object is named by the language ("English", ...) and
/// a tap hands that language to the settings manager.
/// </summary>
public class LanguageSettingButton : ButtonAction
{
	public SpriteText mText;
	public GameObject mSelected;

	private LanguageSettingsManager mManager;
	private bool mIsSelected;

	public void Initiate(LanguageSettingsManager manager, int index, bool selected)
	{
		mManager = manager;
		UpdateState(selected);
	}

	public void SetLanguage(string language)
	{
		name = language;
		if( mText != null)
		{
			mText.Text = language;
		}
	}

	/// <summary>
	/// Showing the popup activates every child, so the mark is set again on enable.
	/// </summary>
	void OnEnable()
	{
		UpdateState(mIsSelected);
	}

	public void UpdateState(bool selected)
	{
		mIsSelected = selected;
		if( mSelected != null)
		{
			ActiveRecursively.Set(mSelected, selected);
		}
	}

	public override void InputAction(ref POINTER_INFO ptr)
	{
		if( ptr.evt == mEvent && ptr.targetObj == mButton)
		{
			mManager.SetLanguage(name);
		}
	}
}

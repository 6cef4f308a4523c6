using UnityEngine;

/// <summary>
/// This component will try to change screen resolution through the array of resolutions.
/// </summary>
public class ScreenResolutionTesting : MonoBehaviour
{
	public Vector2[] mResolution = null;
	int mCurrentActive = 0;
	string[] mNames = null;
	/// <summary>
	/// Builds one label per resolution from its index and size, then applies the first entry, so
	/// the array must hold at least one entry here.
	/// </summary>
	void Awake ()
	{
		// Generate names for presented buttons
		mNames = new string[mResolution.Length];
		for (int i = 0; i < mResolution.Length; i++)
			mNames[i] = i.ToString() + ": " + mResolution[i].ToString();
		
		// go to first resolution
		SetActive(0);
	}
	void OnGUI ()
	{
		if (mResolution.Length == 0)
			return;
		
		GUI.skin.box.wordWrap = true;
		GUI.skin.button.wordWrap = true;
		
		// Draw buttons
		float width = Screen.width / (float)mResolution.Length;
		float height = Screen.height / 10f;
		float left = 0;
		for (int i = 0; i < mResolution.Length; i++)
		{
			// The current resolution is drawn as a box rather than a button so it cannot be
			// reselected.
			if (mCurrentActive == i)
				GUI.Box(new Rect(left, 0, width, height), mNames[i]);
			else
			{
				if (GUI.Button(new Rect(left, 0, width, height), mNames[i]))
					SetActive(i);
			}
			left += width;
		}
	}
	void SetActive (int index)
	{
		mCurrentActive = index;
		// Each component is rounded to whole pixels and the resolution is always applied
		// fullscreen.
		Screen.SetResolution(Mathf.RoundToInt(mResolution[mCurrentActive].x), Mathf.RoundToInt(mResolution[mCurrentActive].y), true);
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shrinks a text so that its longest line fits mMaxCharacters characters of its original size;
/// all live instances are tracked so that FitAllTexts can refit them after a language change.
/// </summary>
public class FitSpriteTextFontSize : MonoBehaviour
{
	public SpriteText mText;
	public int mMaxCharacters = 20;

	private Vector3 mBaseScale;
	private static List<FitSpriteTextFontSize> instances = new List<FitSpriteTextFontSize>();

	void Awake()
	{
		if( mText == null)
		{
			mText = GetComponent<SpriteText>();
		}
		mBaseScale = mText.transform.localScale;
	}

	void Start()
	{
		instances.Add(this);
		Fit();
	}

	void OnDestroy()
	{
		instances.Remove(this);
	}

	public void Fit()
	{
		int longest = 0;
		string[] lines = mText.Text.Split('\n');
		for( int i = 0; i < lines.Length; i++)
		{
			longest = Mathf.Max(longest, lines[i].Length);
		}

		float factor = longest > mMaxCharacters ? (float)mMaxCharacters / longest : 1f;
		mText.transform.localScale = mBaseScale * factor;
	}

	public static void FitAllTexts()
	{
		for( int i = 0; i < instances.Count; i++)
		{
			instances[i].Fit();
		}
	}
}

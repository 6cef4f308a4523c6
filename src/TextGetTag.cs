/*
 * Sets a sprite text to the translation of its tag. Each instance registers itself in a static
 * array in Start and leaves it in OnDestroy, so UpdateAllTexts can refresh every registered text
 * at once.
 */
using UnityEngine;

public class TextGetTag : MonoBehaviour {
	public SpriteText mText;
	public string mTag;
	/// <summary>
	/// The shared array of registered instances, created empty on first use.
	/// </summary>
	private static TextGetTag[] instances;
	
	void Start () {
		if(instances == null)
		{
			instances = new TextGetTag[0];
		}
		UpdateText();
		AddMe();
	}

	void OnDestroy()
	{
		RemoveMe();	
	}

	void AddMe()
	{
		if(instances == null)
		{
			instances = new TextGetTag[0];
		}
		
		ArrayHelper.AddObjectToArray(this, instances, out instances);
	}
	
	void RemoveMe()
	{
		if(instances == null)
		{
			instances = new TextGetTag[0];
		}
		
		ArrayHelper.RemoveObjectFromArray(this, instances, out instances);
	}
	
	public void UpdateText()
	{
		if(mText == null)
		{
			// Falls back to a SpriteText on the same object when none was linked.
			mText = GetComponent<SpriteText>();
		}
		if(mText != null)
		{
			mText.Text = NeoLanguageManager.Get(mTag);
		}
	}
	
	public static void UpdateAllTexts()
	{
		if(instances == null)
		{
			return;
		}
		for(int i=0;i<instances.Length;i++)
		{
			// Null entries are skipped.
			if(instances[i]!=null)
			{
				instances[i].UpdateText();
			}
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// A text asset for one language, picked by its code ("en", "fr", ...).
/// </summary>
[Serializable]
public class I18NTextAsset
{
	public string LanguageCode;
	public TextAsset Asset;
}

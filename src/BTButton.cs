using UnityEngine;

/// <summary>
/// A button whose tint can be changed, e.g. to blink it.
/// </summary>
public class BTButton : UIButton
{
	public Color Color = Color.white;
}

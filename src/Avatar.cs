using System;

/// <summary>
/// How a player looks on the pitch: the texture (a Resources path) that AvatarHandler puts on the
/// kicker. Plain data, so GameLogic can keep it across the load of the Gameplay scene.
/// </summary>
[Serializable]
public class Avatar
{
	public string mTextureName;
}

using UnityEngine;

/// <summary>
/// The kicker on the pitch: shows the chosen player's Avatar texture for the shot, hidden between
/// shots.
/// </summary>
public class AvatarHandler : MonoBehaviour
{
	public Renderer mRenderer;
	
	static AvatarHandler Instance;
	
	void Awake()
	{
		Instance = this;
	}
	
	public static void Initiate(Avatar avatar)
	{
		Instance.mRenderer.material.mainTexture = Resources.Load(avatar.mTextureName) as Texture;
		Instance.mRenderer.enabled = true;
	}
	
	public static void Hide()
	{
		Instance.mRenderer.enabled = false;
	}
}

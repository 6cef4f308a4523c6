/*
 * Scrolls the offsets of the main texture and the lightmap, each at its own velocity in UV units
 * per second, on whichever of the two properties the material has.
 */
using UnityEngine;

public class UVAnimationElf : MonoBehaviour
{
	public Vector2 mMainTextureVelocity = Vector2.right;
	public Vector2 mLightmapVelocity = Vector2.right;

	Material mMaterial;

	void Awake()
	{
		// Accessing renderer.material gives this renderer its own material instance, so the
		// scrolling does not affect other objects that share the material.
		mMaterial = renderer.material;
	}

	void Update()
	{
		if (mMaterial.HasProperty("_MainTex"))
			UpdateAnimation("_MainTex", mMainTextureVelocity);
		if (mMaterial.HasProperty("_LightMap"))
			UpdateAnimation("_LightMap", mLightmapVelocity);
	}

	/// <summary>
	/// Adds velocity times frame time to the current offset; for example, a velocity of (1,0) over
	/// a 0.02 s frame moves the offset by 0.02 in x.
	/// </summary>
	void UpdateAnimation(string textureName, Vector2 speed)
	{
		mMaterial.SetTextureOffset(textureName, mMaterial.GetTextureOffset(textureName) + speed * Time.deltaTime);
	}
}

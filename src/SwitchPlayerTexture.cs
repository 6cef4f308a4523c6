/*
 * On wake, reads the last-used player index from PlayerPrefs (0 when unset) and puts the texture
 * of that name from Resources on this renderer's material.
 */
using UnityEngine;

public class SwitchPlayerTexture : MonoBehaviour
{
    public string[] mTextureNames;

    void Awake()
    {
        int textureToLoad = PlayerPrefs.GetInt("LastUsedPlayer");
        renderer.material.mainTexture = Resources.Load(mTextureNames[textureToLoad]) as Texture;

    }
}

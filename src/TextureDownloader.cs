/*
 * Fetches textures by URL through two caches, a static in-memory dictionary and PNG files under
 * persistentDataPath. GetTexture creates a persistent host object the first time it is called, so
 * coroutines can run on it. It then tries Load, which checks memory and then disk. On a miss,
 * DownloadTexture fetches the URL and passes the result to Save before invoking the callback. A
 * download error or null texture means the callback is never called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TextureDownloader : MonoBehaviour
{
	private static TextureDownloader Instance;
	private static Dictionary<string,Texture> mCache = new Dictionary<string, Texture>();
	
	public static void GetTexture(string url, Action<Texture> setAction)
	{
		if(Instance == null)
		{
			Instance = new GameObject("TextureDownloader").AddComponent<TextureDownloader>();
			DontDestroyOnLoad(Instance.gameObject);
		}
		
		Texture savedTexture = Load(url);
		if(savedTexture != null)
		{
			setAction.DynamicInvoke(new object[]{savedTexture});
		}
		else
		{
			Instance.StartCoroutine(Instance.DownloadTexture(url, setAction));
		}
	}
	
	private IEnumerator DownloadTexture(string url, Action<Texture> setAction)
	{
		WWW download = new WWW(url);
		yield return download;
		
		if(string.IsNullOrEmpty(download.error))
		{
			Texture2D texture = download.texture;
			if(texture != null)
			{
				// The name is set to the full URL, as Load also does for textures read from disk.
				texture.name = url;
				
				Save(url, texture);
				setAction.DynamicInvoke(new object[]{texture});
			}
		}
	}
	
	
	private static void Save(string url, Texture2D texture)
	{
		url = url.Replace("/", string.Empty).Replace(".", string.Empty).Replace(":", string.Empty);
		File.WriteAllBytes(Application.persistentDataPath + "/" + url + ".png", texture.EncodeToPNG());
		mCache[url] = texture;
	}
	
	private static Texture Load(string url)
	{
		string key = url.Replace("/", string.Empty).Replace(".", string.Empty).Replace(":", string.Empty);
		if(mCache.ContainsKey(key))
		{
			return mCache[key];
		}
		
		string filename = (Application.persistentDataPath + "/" + key + ".png");
		if(!File.Exists(filename))
		{
			return null;
		}
		
		byte[] bytes = File.ReadAllBytes(filename);
		// LoadImage resizes this 1x1 texture to the decoded image.
		Texture2D texture = new Texture2D(1,1);
		texture.LoadImage(bytes);
		texture.Apply();
		
		mCache[key] = texture;
		texture.name = url;
		return texture;
	}
}

// Stand-in for the Unity engine's services: PlayerPrefs (a JSON file), Debug (the console), Resources (files
// under Resources.Root), TextAsset and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Saved settings, kept in the JSON file at FilePath; every Set writes the file.</summary>
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		static string sFilePath = "playerprefs.json";
		static Store sStore;

		/// <summary>The file the values live in; setting it makes the next access read that file.</summary>
		public static string FilePath
		{
			get { return sFilePath; }
			set { sFilePath = value; sStore = null; }
		}

		static Store Data
		{
			get
			{
				if (sStore == null)
					Reload();
				return sStore;
			}
		}

		/// <summary>Re-reads the file (empty when there is none).</summary>
		public static void Reload()
		{
			sStore = File.Exists(sFilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(sFilePath)) : new Store();
		}

		public static void Save()
		{
			File.WriteAllText(sFilePath, JsonSerializer.Serialize(Data));
		}

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Data.Ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue) => Data.Floats.TryGetValue(key, out float v) ? v : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Data.Strings.TryGetValue(key, out string v) ? v : defaultValue;

		public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);

		/// <summary>A key holds one value: setting it under one type drops it under the others.</summary>
		static void Set<T>(Dictionary<string, T> into, string key, T value)
		{
			DeleteKey(key);
			into[key] = value;
			Save();
		}

		public static void SetInt(string key, int value) => Set(Data.Ints, key, value);
		public static void SetFloat(string key, float value) => Set(Data.Floats, key, value);
		public static void SetString(string key, string value) => Set(Data.Strings, key, value);

		public static void DeleteKey(string key)
		{
			Data.Ints.Remove(key);
			Data.Floats.Remove(key);
			Data.Strings.Remove(key);
		}

		public static void DeleteAll()
		{
			sStore = new Store();
			Save();
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	/// <summary>Assets loaded from files under Root: text (.txt/.bytes/.json), images (.png), sounds (.wav/.ogg).</summary>
	public static class Resources
	{
		public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

		/// <summary>The asset at path (without extension), the same object on each load; null when there is no file.</summary>
		public static Object Load(string path)
		{
			string name = Path.GetFileName(path);
			foreach (string ext in new[] { ".txt", ".bytes", ".json", ".png", ".wav", ".ogg" })
			{
				string file = Path.Combine(Root, path + ext);
				if (!File.Exists(file))
					continue;
				if (sLoaded.TryGetValue(file, out Object asset) && asset != null)
					return asset;
				byte[] bytes = File.ReadAllBytes(file);
				if (ext == ".png")
				{
					Texture2D texture = new Texture2D(1, 1);
					texture.LoadImage(bytes);
					asset = texture;
				}
				else if (ext == ".wav" || ext == ".ogg")
					asset = new AudioClip(AudioClip.LengthOf(bytes), name);
				else
					asset = new TextAsset(Encoding.UTF8.GetString(bytes), bytes, name);
				asset.name = name;
				return sLoaded[file] = asset;
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object => Load(path) as T;
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public byte[] bytes { get; private set; }

		public TextAsset(string text, byte[] bytes, string name)
		{
			this.text = text;
			this.bytes = bytes;
			this.name = name;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}
}

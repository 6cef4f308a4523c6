// Stand-in for the Unity engine's media components and assets: sound, renderers, materials, textures, camera,
// colliders and particles, kept as plain state (nothing is drawn or heard; the log tells each sound and particle
// effect that starts).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Seconds the clip lasts.</summary>
		public float length { get; private set; }

		public AudioClip(float length, string name)
		{
			this.length = length;
			this.name = name;
		}

		/// <summary>Seconds of sound in WAV or Ogg Vorbis file bytes; 0 when the header cannot be read.</summary>
		internal static float LengthOf(byte[] b)
		{
			string Tag(int at) => at + 4 <= b.Length ? Encoding.ASCII.GetString(b, at, 4) : "";
			if (Tag(0) == "RIFF")
			{
				int byteRate = 0;
				for (int at = 12; at + 8 <= b.Length; at += 8 + BitConverter.ToInt32(b, at + 4))
				{
					if (Tag(at) == "fmt ")
						byteRate = BitConverter.ToInt32(b, at + 16);
					else if (Tag(at) == "data" && byteRate > 0)
						return BitConverter.ToInt32(b, at + 4) / (float)byteRate;
				}
			}
			else if (Tag(0) == "OggS" && b.Length > 44)
			{
				int rate = BitConverter.ToInt32(b, 40); // identification header of the first page
				int last = b.AsSpan().LastIndexOf("OggS"u8);
				if (rate > 0 && last + 14 <= b.Length)
					return BitConverter.ToInt64(b, last + 6) / (float)rate;
			}
			return 0;
		}
	}

	/// <summary>Plays while the clip lasts (or until Stop when looping), measured in game time.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		float mPlayEnd = float.NegativeInfinity, mOneShotEnd = float.NegativeInfinity;

		static float Duration(AudioClip c, float pitch) => c == null ? 0 : c.length / Math.Max(Math.Abs(pitch), 0.01f);

		public bool isPlaying => (loop && mPlayEnd != float.NegativeInfinity) || mPlayEnd > Time.time || mOneShotEnd > Time.time;

		public void Play()
		{
			mPlayEnd = clip == null ? float.NegativeInfinity : Time.time + Duration(clip, pitch);
			if (clip != null)
				Debug.Log("Audio plays " + clip.name);
		}

		public void Stop()
		{
			mPlayEnd = mOneShotEnd = float.NegativeInfinity;
		}

		/// <summary>Plays the clip over whatever else plays, without changing the source's clip.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
				return;
			mOneShotEnd = Math.Max(mOneShotEnd, Time.time + Duration(clip, pitch));
			Debug.Log("Audio plays " + clip.name);
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	/// <summary>An image by its size; the pixels are not decoded.</summary>
	public class Texture2D : Texture
	{
		byte[] mPng;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Takes PNG bytes and their size; false (and a blank 8x8 image) for anything else.</summary>
		public bool LoadImage(byte[] data)
		{
			bool png = data != null && data.Length >= 24 && data.AsSpan(0, 8).SequenceEqual(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			mPng = png ? data : null;
			width = png ? BigEndian(data, 16) : 8;
			height = png ? BigEndian(data, 20) : 8;
			return png;
		}

		public void Apply()
		{
		}

		/// <summary>The loaded PNG, or a blank (transparent) PNG of the texture's size.</summary>
		public byte[] EncodeToPNG()
		{
			if (mPng != null)
				return mPng;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest))
				z.Write(new byte[(width * 4 + 1) * height]);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = new byte[13];
			PutBigEndian(header, 0, width);
			PutBigEndian(header, 4, height);
			header[8] = 8; // bit depth
			header[9] = 6; // RGBA
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
		static void PutBigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[data.Length + 12];
			PutBigEndian(b, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			PutBigEndian(b, data.Length + 8, (int)~crc);
			s.Write(b);
		}
	}

	/// <summary>A plain textured shader's properties: _Color, _MainTex, and any texture set by name.</summary>
	public class Material : Object
	{
		readonly Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
		public Color color = Color.white;
		internal Renderer mOwner;

		public Material()
		{
			mTextures["_MainTex"] = null;
		}

		public Material(Material source)
		{
			color = source.color;
			mTextures = new Dictionary<string, Texture>(source.mTextures);
			mOffsets = new Dictionary<string, Vector2>(source.mOffsets);
			name = source.name;
		}

		public Texture mainTexture
		{
			get { return mTextures["_MainTex"]; }
			set { mTextures["_MainTex"] = value; }
		}

		public bool HasProperty(string propertyName) => propertyName == "_Color" || mTextures.ContainsKey(propertyName);
		public void SetTexture(string propertyName, Texture texture) => mTextures[propertyName] = texture;
		public void SetTextureOffset(string propertyName, Vector2 offset) => mOffsets[propertyName] = offset;
		public Vector2 GetTextureOffset(string propertyName) => mOffsets.TryGetValue(propertyName, out Vector2 v) ? v : default;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mMaterial;

		/// <summary>This renderer's own material: the first read copies the one it was given (or makes a new one).</summary>
		public Material material
		{
			get
			{
				if (mMaterial == null || mMaterial.mOwner != this)
				{
					mMaterial = mMaterial == null ? new Material() : new Material(mMaterial);
					mMaterial.mOwner = this;
				}
				return mMaterial;
			}
			set { mMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		/// <summary>Seconds a trail point lasts.</summary>
		public float time = 5;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public float playbackSpeed = 1;
		public bool enableEmission = true;
		/// <summary>Particles emitted by Emit so far (nothing simulates them).</summary>
		public int particleCount { get; private set; }

		public void Play()
		{
			isPlaying = true;
			Debug.Log("Particles play at " + name);
		}

		public void Stop() => isPlaying = false;
		public void Emit(int count) => particleCount += count;
	}

	/// <summary>A camera looking along its transform's forward axis, orthographic or perspective.</summary>
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5;
		public float fieldOfView = 60;

		/// <summary>The first enabled camera on an active object.</summary>
		public static Camera main => FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled);

		/// <summary>The world point at screen position (x, y) and z units in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float halfHeight = orthographic ? orthographicSize : p.z * MathF.Tan(fieldOfView * MathF.PI / 360f);
			float nx = (p.x - Screen.width / 2f) / (Screen.height / 2f), ny = (p.y - Screen.height / 2f) / (Screen.height / 2f);
			return transform.position + transform.rotation * new Vector3(nx * halfHeight, ny * halfHeight, p.z);
		}
	}
}

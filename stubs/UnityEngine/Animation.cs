// Stand-in for the Unity engine's legacy animation: clips played by name for their length, whose curves set a
// float field or property of a component each frame and whose events call methods by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Legacy animation held as plain state that the host steps: clips keep their events sorted by
	/// time and keep named curves, and each Tick moves every enabled state forward, writes the
	/// curve values into components by reflection and calls event methods by name on the object's
	/// scripts.
	/// </summary>
	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	public sealed class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> mEvents = new List<AnimationEvent>();
		internal readonly List<(string path, Type type, string property, AnimationCurve curve)> mCurves = new List<(string, Type, string, AnimationCurve)>();
		float mLength;

		/// <summary>Seconds up to the last curve key or event, or longer when set.</summary>
		public float length
		{
			get
			{
				float end = mLength;
				foreach (AnimationEvent e in mEvents)
					end = Math.Max(end, e.time);
				foreach (var c in mCurves)
					if (c.curve.keys != null && c.curve.keys.Length > 0)
						end = Math.Max(end, c.curve.keys[c.curve.keys.Length - 1].time);
				return end;
			}
			// Settable here, while Unity's AnimationClip.length is read-only.
			set { mLength = value; }
		}

		public void AddEvent(AnimationEvent evt)
		{
			mEvents.Add(evt);
			mEvents.Sort((a, b) => a.time.CompareTo(b.time));
		}

		/// <summary>While playing, sets propertyName (a float field or property) of the type's component on the object at relativePath ("" = own object).</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			mCurves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == propertyName);
			if (curve != null)
				mCurves.Add((relativePath, type, propertyName, curve));
		}
	}

	public sealed class AnimationState
	{
		internal Animation mAnimation;
		internal float mTime, mFired = -1f;
		internal int mChanges;
		public string name;
		public AnimationClip clip;
		public float speed = 1f;
		public bool enabled;

		public float length { get { return clip.length; } }
		public float time { get { return mTime; } set { mTime = value; mChanges++; } }
		public float normalizedTime { get { return length > 0 ? mTime / length : 0f; } set { time = value * length; } }

		internal void Rewind()
		{
			mTime = 0f;
			mFired = -1f;
			mChanges++;
		}
	}

	public sealed class Animation : Behaviour
	{
		static readonly Dictionary<(Type, string), MemberInfo> sMembers = new Dictionary<(Type, string), MemberInfo>();
		List<AnimationState> mStates = new List<AnimationState>();

		/// <summary>The default clip, played by Play().</summary>
		public AnimationClip clip;

		public AnimationState this[string name] { get { return mStates.Find(s => s.name == name); } }
		public bool isPlaying { get { return mStates.Exists(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public void AddClip(AnimationClip clip, string newName)
		{
			mStates.RemoveAll(s => s.name == newName);
			mStates.Add(new AnimationState { mAnimation = this, clip = clip, name = newName });
		}

		public bool Play()
		{
			if (clip is null)
				return false;
			if (!mStates.Exists(s => s.clip == clip))
				AddClip(clip, clip.name);
			return Play(mStates.Find(s => s.clip == clip).name);
		}

		/// <summary>Plays the clip from where it stands (the start unless rewound or set) and stops the others.</summary>
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			foreach (AnimationState s in mStates)
				if (s != state && s.enabled)
					Stop(s);
			if (!state.enabled)
			{
				state.enabled = true;
				state.mFired = state.mTime > 0f ? state.mTime : -1f;
				state.mChanges++;
			}
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in mStates)
				Stop(s);
		}

		static void Stop(AnimationState s)
		{
			s.enabled = false;
			s.Rewind();
		}

		public void Rewind()
		{
			foreach (AnimationState s in mStates)
				s.Rewind();
		}

		public void Rewind(string name) { this[name]?.Rewind(); }

		// Advances playing clips: curves are sampled, events between the last and the new time are sent,
		// and a clip that reaches its end is sampled there and stops.
		internal void Tick(float dt)
		{
			foreach (AnimationState s in mStates.ToArray())
			{
				if (!s.enabled)
					continue;
				s.mTime += dt * s.speed;
				float length = s.length, t = Math.Min(s.mTime, length);
				int changes = s.mChanges;
				Sample(s.clip, t);
				foreach (AnimationEvent e in s.clip.mEvents.ToArray())
					if (e.time > s.mFired && e.time <= t && s.mChanges == changes)
						Fire(e);
				if (s.mChanges != changes)
					continue;
				s.mFired = t;
				if (s.mTime >= length)
					Stop(s);
			}
		}

		void Sample(AnimationClip clip, float t)
		{
			foreach (var c in clip.mCurves)
			{
				Transform target = c.path.Length == 0 ? transform : transform.Find(c.path);
				Component component = target == null ? null : target.GetComponent(c.type);
				if (component == null)
					continue;
				MemberInfo member = Member(component.GetType(), c.property);
				float value = c.curve.Evaluate(t);
				if (member is FieldInfo f)
					f.SetValue(component, Convert.ChangeType(value, f.FieldType));
				else if (member is PropertyInfo p)
					p.SetValue(component, Convert.ChangeType(value, p.PropertyType));
			}
		}

		static MemberInfo Member(Type type, string name)
		{
			if (sMembers.TryGetValue((type, name), out MemberInfo found))
				return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; found == null && t != null; t = t.BaseType)
				found = (MemberInfo)t.GetField(name, flags) ?? t.GetProperty(name, flags);
			return sMembers[(type, name)] = found;
		}

		/// <summary>
		/// An event that no script answers is skipped silently here, while Unity logs an error that
		/// the event has no receiver.
		/// </summary>
		void Fire(AnimationEvent e)
		{
			foreach (Component c in gameObject.mComponents.ToArray())
			{
				if (c is not MonoBehaviour mb || mb.mDestroyed)
					continue;
				if (Host.Find(mb, e.functionName, 0) != null)
				{
					Host.Call(mb, e.functionName);
					continue;
				}
				MethodInfo m = Host.Find(mb, e.functionName, 1);
				if (m == null)
					continue;
				Type p = m.GetParameters()[0].ParameterType;
				object arg = p == typeof(string) ? e.stringParameter : p == typeof(float) ? e.floatParameter : p == typeof(int) ? e.intParameter
					: p == typeof(AnimationEvent) ? e : (object)e.objectReferenceParameter;
				Host.Call(mb, e.functionName, arg);
			}
		}
	}
}

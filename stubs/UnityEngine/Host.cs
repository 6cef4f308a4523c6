// Stand-in for the Unity engine's player loop: Host runs frames (Awake, OnEnable, Start, Update, Invokes,
// coroutines, animations, LateUpdate, OnGUI, destroys, level loads) and builds levels; Time and Application
// are its clock and the device facts that the host program sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static class Host
	{
		sealed class Invocation
		{
			public MonoBehaviour mOwner;
			public string mMethod;
			public float mDue, mRate;
			public int mFrame;
			public bool mDead;
		}

		internal static readonly List<GameObject> sObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static readonly List<Animation> sAnimations = new List<Animation>();
		internal static int sSuspend;
		static readonly List<MonoBehaviour> sStarts = new List<MonoBehaviour>();
		static readonly List<Coroutine> sRoutines = new List<Coroutine>();
		static readonly List<Invocation> sInvokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<string> sLevelNames = new List<string>();
		static readonly List<Action> sLevelBuilders = new List<Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> sMethods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly List<Action> sNextFrame = new List<Action>();
		static string sPendingLevel;

		public static int FrameCount { get; private set; }
		public static bool InFrame { get; private set; }

		/// <summary>Adds a level; its index is the order of registration.</summary>
		public static void RegisterLevel(string name, Action build)
		{
			sLevelNames.Add(name);
			sLevelBuilders.Add(build);
		}

		internal static string LevelName(int index) { return sLevelNames[index]; }

		/// <summary>Replaces the scene by the level (at the end of the frame when called inside one).</summary>
		public static void LoadLevel(string name)
		{
			if (sLevelNames.IndexOf(name) < 0)
				throw new ArgumentException("no level named " + name);
			if (InFrame)
			{
				sPendingLevel = name;
				return;
			}
			int index = sLevelNames.IndexOf(name);
			FlushDestroys();
			foreach (GameObject go in sObjects.ToArray())
				if (!go.mDestroyed && go.transform.mParent is null && !go.mKeepOnLoad)
					DestroyNow(go);
			Compact();
			Application.loadedLevel = index;
			Application.loadedLevelName = name;
			Build(sLevelBuilders[index]);
			Send("OnLevelWasLoaded", index);
			FlushDestroys();
		}

		/// <summary>Runs code that creates objects; their Awake and OnEnable follow once it returns.</summary>
		public static void Build(Action build)
		{
			sSuspend++;
			try
			{
				build();
			}
			finally
			{
				sSuspend--;
			}
			if (sSuspend > 0)
				return;
			foreach (GameObject go in sObjects.ToArray())
				if (!go.mDestroyed && go.transform.mParent is null)
					Sync(go);
			if (!InFrame)
				FlushDestroys();
		}

		/// <summary>Runs the action in the next frame, before Update: how the device plugins' stand-ins answer,
		/// as a native plugin's messages reach the scripts in a later frame.</summary>
		public static void NextFrame(Action action) { sNextFrame.Add(action); }

		/// <summary>Sends OnApplicationPause(paused) to the scripts of active objects, as when the app goes to or leaves the background.</summary>
		public static void Pause(bool paused) { Send("OnApplicationPause", paused); }

		/// <summary>One frame of dt seconds.</summary>
		public static void Step(float dt)
		{
			FlushDestroys();
			InFrame = true;
			try
			{
				FrameCount++;
				Time.deltaTime = dt;
				Time.time += dt;
				RunStarts();
				Action[] due = sNextFrame.ToArray();
				sNextFrame.Clear();
				foreach (Action action in due)
				{
					try
					{
						action();
					}
					catch (Exception e)
					{
						Debug.LogError(e);
					}
				}
				Each("Update");
				RunInvokes();
				RunRoutines();
				foreach (Animation a in sAnimations.ToArray())
					if (!a.mDestroyed && a.enabled && a.gameObject.activeInHierarchy)
						a.Tick(dt);
				RunStarts();
				Each("LateUpdate");
				GUI.BeginPass();
				try
				{
					Each("OnGUI");
				}
				finally
				{
					GUI.EndPass();
				}
				Input.EndFrame();
				FlushDestroys();
			}
			finally
			{
				InFrame = false;
			}
			if (sPendingLevel != null)
			{
				string level = sPendingLevel;
				sPendingLevel = null;
				LoadLevel(level);
			}
		}

		/// <summary>Frames of 1/30 s; while a WWW is in flight, virtual time is held back to real time.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds * 30f);
			Stopwatch clock = Stopwatch.StartNew();
			double realStart = 0, virtualStart = 0, virtualNow = 0;
			for (int i = 0; i < frames; i++)
			{
				if (WWW.InFlight > 0)
				{
					double ahead = (virtualNow - virtualStart) - (clock.Elapsed.TotalSeconds - realStart);
					if (ahead > 0)
						Thread.Sleep(TimeSpan.FromSeconds(ahead));
				}
				else
				{
					realStart = clock.Elapsed.TotalSeconds;
					virtualStart = virtualNow;
				}
				Step(1f / 30f);
				virtualNow += 1.0 / 30.0;
			}
		}

		/// <summary>Destroys everything and clears the clock and host state; registered levels stay.</summary>
		public static void Reset()
		{
			foreach (GameObject go in sObjects.ToArray())
				if (!go.mDestroyed && go.transform.mParent is null)
					DestroyNow(go);
			sObjects.Clear();
			sBehaviours.Clear();
			sAnimations.Clear();
			sStarts.Clear();
			sRoutines.Clear();
			sInvokes.Clear();
			sDestroys.Clear();
			sNextFrame.Clear();
			sPendingLevel = null;
			sSuspend = 0;
			FrameCount = 0;
			InFrame = false;
			Time.time = 0f;
			Time.deltaTime = 0f;
			Application.Reset();
		}

		// Brings each script of the object and its children in line with its active and enabled state:
		// Awake the first time its object is active (not while building), OnEnable/OnDisable on change.
		// An animation stops when its object goes inactive or it is disabled, as Unity's does.
		internal static void Sync(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray())
				SyncComponent(c);
			foreach (Transform child in go.transform.mChildren.ToArray())
				Sync(child.gameObject);
		}

		internal static void SyncComponent(Component c)
		{
			if (c is Animation animation && !(animation.mEnabled && animation.mGameObject.activeInHierarchy))
				animation.Stop();
			if (c.mDestroyed || c is not MonoBehaviour mb)
				return;
			bool active = mb.mGameObject.activeInHierarchy;
			if (active && !mb.mAwoken && sSuspend == 0)
			{
				mb.mAwoken = true;
				Call(mb, "Awake");
				active = mb.mGameObject.activeInHierarchy;
			}
			bool on = active && mb.mEnabled && mb.mAwoken && !mb.mDestroyed;
			if (on && !mb.mOn)
			{
				mb.mOn = true;
				if (!mb.mStarted)
					sStarts.Add(mb);
				Call(mb, "OnEnable");
			}
			else if (!on && mb.mOn)
			{
				mb.mOn = false;
				Call(mb, "OnDisable");
			}
			if (!active)
				StopRoutines(mb);
		}

		static MethodInfo Method(Type type, string name, int args)
		{
			if (sMethods.TryGetValue((type, name, args), out MethodInfo found))
				return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (found == null && m.Name == name && m.GetParameters().Length == args)
						found = m;
			return sMethods[(type, name, args)] = found;
		}

		/// <summary>Calls the script's method of that name (public or not) if it has one; exceptions are logged, as Unity does.</summary>
		internal static object Call(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = Method(mb.GetType(), name, args.Length);
			if (m == null)
				return null;
			try
			{
				return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				return null;
			}
		}

		internal static MethodInfo Find(MonoBehaviour mb, string name, int args) { return Method(mb.GetType(), name, args); }

		static void Each(string message)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
				if (mb.mOn && mb.mStarted && !mb.mDestroyed)
					Call(mb, message);
		}

		static void Send(string message, object arg)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
				if (!mb.mDestroyed && mb.mGameObject.activeInHierarchy)
					Call(mb, message, arg);
		}

		static void RunStarts()
		{
			while (sStarts.Count > 0)
			{
				MonoBehaviour[] starting = sStarts.ToArray();
				sStarts.Clear();
				foreach (MonoBehaviour mb in starting)
				{
					if (!mb.mOn || mb.mStarted || mb.mDestroyed)
						continue;
					mb.mStarted = true;
					if (Call(mb, "Start") is IEnumerator routine)
						StartRoutine(mb, routine);
				}
			}
		}

		// An Invoke fires at its time but never in the frame that asked for it (a call between frames
		// belongs to the next frame).
		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
		{
			sInvokes.Add(new Invocation { mOwner = mb, mMethod = method, mDue = Time.time + time, mRate = rate, mFrame = FrameCount + (InFrame ? 1 : 2) });
		}

		internal static void CancelInvokes(MonoBehaviour mb, string method)
		{
			foreach (Invocation i in sInvokes)
				if (ReferenceEquals(i.mOwner, mb) && (method == null || i.mMethod == method))
					i.mDead = true;
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return sInvokes.Exists(i => !i.mDead && ReferenceEquals(i.mOwner, mb) && i.mMethod == method);
		}

		static void RunInvokes()
		{
			foreach (Invocation i in sInvokes.ToArray())
			{
				if (i.mDead || FrameCount < i.mFrame || Time.time < i.mDue)
					continue;
				if (i.mRate > 0f)
					i.mDue += i.mRate;
				else
					i.mDead = true;
				Call(i.mOwner, i.mMethod);
			}
			sInvokes.RemoveAll(i => i.mDead);
		}

		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine)
		{
			Coroutine co = new Coroutine { mOwner = mb, mRoutine = routine };
			sRoutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopRoutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in sRoutines)
				if (ReferenceEquals(co.mOwner, mb))
					co.mDone = true;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try
			{
				more = co.mRoutine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				more = false;
			}
			if (!more || co.mDone)
			{
				co.mDone = true;
				return;
			}
			co.mWait = co.mRoutine.Current;
			co.mFrame = FrameCount + 1;
			if (co.mWait is WaitForSeconds wait)
				co.mUntil = Time.time + wait.mSeconds;
			else if (co.mWait is IEnumerator inner)
				co.mWait = StartRoutine(co.mOwner, inner);
		}

		static void RunRoutines()
		{
			foreach (Coroutine co in sRoutines.ToArray())
			{
				if (co.mDone || FrameCount < co.mFrame)
					continue;
				bool ready = co.mWait is WaitForSeconds ? Time.time >= co.mUntil
					: co.mWait is WWW www ? www.isDone
					: co.mWait is Coroutine inner ? inner.mDone : true;
				if (ready)
					Advance(co);
			}
			sRoutines.RemoveAll(co => co.mDone);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			sDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		// Destroys those whose time has come, including those that their OnDestroy asks to destroy.
		static void FlushDestroys()
		{
			List<Object> due = new List<Object>();
			do
			{
				due.Clear();
				sDestroys.RemoveAll(d => d.Value <= Time.time + 1e-5f && Add(due, d.Key));
				foreach (Object obj in due)
					DestroyNow(obj);
			}
			while (due.Count > 0);
			Compact();
		}

		static bool Add(List<Object> list, Object obj)
		{
			list.Add(obj);
			return true;
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.mDestroyed)
				return;
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.mChildren.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.mComponents.ToArray())
					Kill(c);
				if (go.transform.mParent is not null)
					go.transform.mParent.mChildren.Remove(go.transform);
				go.mDestroyed = true;
			}
			else if (obj is Component c)
			{
				Kill(c);
				c.mGameObject.mComponents.Remove(c);
			}
			else
				obj.mDestroyed = true;
		}

		static void Kill(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				if (mb.mOn)
				{
					mb.mOn = false;
					Call(mb, "OnDisable");
				}
				if (mb.mAwoken)
					Call(mb, "OnDestroy");
				StopRoutines(mb);
				CancelInvokes(mb, null);
			}
			c.mDestroyed = true;
		}

		static void Compact()
		{
			sObjects.RemoveAll(o => o.mDestroyed);
			sBehaviours.RemoveAll(o => o.mDestroyed);
			sAnimations.RemoveAll(o => o.mDestroyed);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android
	}

	public enum NetworkReachability
	{
		NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		Catalan, Dutch, English, French, German, Italian, Portuguese, Spanish, Unknown
	}

	/// <summary>Device facts are settable by the host program; OpenURL and Quit are recorded.</summary>
	public static class Application
	{
		public static RuntimePlatform platform { get; set; }
		public static NetworkReachability internetReachability { get; set; }
		public static SystemLanguage systemLanguage { get; set; }
		public static List<string> OpenedURLs { get; } = new List<string>();
		public static bool HasQuit { get; private set; }
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string persistentDataPath { get; set; } = Environment.CurrentDirectory;

		static Application() { Reset(); }

		internal static void Reset()
		{
			platform = RuntimePlatform.Android;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			systemLanguage = SystemLanguage.English;
			OpenedURLs.Clear();
			HasQuit = false;
			loadedLevel = -1;
			loadedLevelName = "";
		}

		public static void LoadLevel(int index) { Host.LoadLevel(Host.LevelName(index)); }
		public static void LoadLevel(string name) { Host.LoadLevel(name); }
		public static void Quit() { HasQuit = true; }
		public static void OpenURL(string url) { OpenedURLs.Add(url); }
	}
}

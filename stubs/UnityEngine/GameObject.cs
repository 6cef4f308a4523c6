// Stand-in for the Unity engine's GameObject: a named node holding components (a Transform first), active
// state through the hierarchy, component look-up and AddComponent, and Find by name or path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[ThreadStatic] internal static GameObject sBuilding;
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		internal bool mKeepOnLoad;
		readonly Transform mTransform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			mTransform = (Transform)AddRaw(typeof(Transform));
			Host.sObjects.Add(this);
		}

		public Transform transform { get { return mTransform; } }
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy { get { return mActiveSelf && !mDestroyed && (mTransform.mParent is null || mTransform.mParent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (mActiveSelf == value)
				return;
			mActiveSelf = value;
			Host.Sync(this);
		}

		internal Component AddRaw(Type type)
		{
			GameObject outer = sBuilding;
			sBuilding = this;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			finally
			{
				sBuilding = outer;
			}
			c.mGameObject = this;
			mComponents.Add(c);
			if (c is MonoBehaviour mb)
				Host.sBehaviours.Add(mb);
			if (c is Animation a)
				Host.sAnimations.Add(a);
			return c;
		}

		public Component AddComponent(Type type)
		{
			Component c = AddRaw(type);
			// Inside a Host.Build the added script's Awake and OnEnable wait until the build
			// returns, unlike Unity, which runs them within AddComponent when the object is
			// active.
			Host.SyncComponent(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			foreach (Component c in go.mComponents)
				if (c is T t)
					found.Add(t);
			foreach (Transform child in go.mTransform.mChildren)
				Collect(child.gameObject, includeInactive, found);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		/// <summary>An active object by name, or by path from a root object ("a/b/c").</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in Host.sObjects)
			{
				if (go.mDestroyed || go.name != parts[0] || (parts.Length > 1 && go.mTransform.mParent is not null))
					continue;
				Transform found = go.mTransform.FindPath(parts, 1, true);
				if (found != null)
					return found.gameObject;
			}
			return null;
		}
	}
}

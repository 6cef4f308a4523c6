// Stand-in for the Unity engine's components: Component (shortcuts to the object's parts), Behaviour (enabled),
// MonoBehaviour (Invoke, coroutines; its messages are found by name by Host), Transform (hierarchy and
// placement) and the coroutine yield types.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject mGameObject;

		public Component() { mGameObject = GameObject.sBuilding; }

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

		public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
		public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }

		public Renderer renderer { get { return mGameObject.renderer; } }
		public Animation animation { get { return mGameObject.animation; } }
		public Camera camera { get { return mGameObject.camera; } }
		public Collider collider { get { return mGameObject.collider; } }
	}

	public class Behaviour : Component
	{
		internal bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
					return;
				mEnabled = value;
				Host.SyncComponent(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool mAwoken, mOn, mStarted;

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Host.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Host.CancelInvokes(this, methodName); }
		public bool IsInvoking(string methodName) { return Host.IsInvoking(this, methodName); }

		/// <summary>Runs the routine to its first yield now; as in Unity, not on an inactive object.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Host.StartRoutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.mDone = true; }
		public void StopAllCoroutines() { Host.StopRoutines(this); }
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float mSeconds;
		public WaitForSeconds(float seconds) { mSeconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mOwner;
		internal IEnumerator mRoutine;
		internal object mWait;
		internal float mUntil;
		internal int mFrame;
		internal bool mDone;
	}

	/// <summary>Place in the hierarchy; world placement is composed from the parents' position, rotation and scale.</summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		internal Vector3 mLocalPosition = Vector3.zero;
		internal Quaternion mLocalRotation = Quaternion.identity;
		internal Vector3 mLocalScale = Vector3.one;

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

		public Vector3 position
		{
			// World position here scales the local offset by each axis of the parent's lossyScale
			// and then turns it by the parent's rotation. This agrees with Unity's matrix
			// composition when no ancestor has a non-uniform scale with a rotation below it;
			// otherwise Unity's transform can skew, which this stub cannot show.
			get { return mParent is null ? mLocalPosition : mParent.position + mParent.rotation * Scale(mParent.lossyScale, mLocalPosition, false); }
			set { mLocalPosition = mParent is null ? value : Scale(mParent.lossyScale, Inverse(mParent.rotation) * (value - mParent.position), true); }
		}

		public Quaternion rotation
		{
			get { return mParent is null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent is null ? value : Inverse(mParent.rotation) * value; }
		}

		public Vector3 lossyScale { get { return mParent is null ? mLocalScale : Scale(mParent.lossyScale, mLocalScale, false); } }

		public Transform parent { get { return mParent; } set { SetParent(value, true); } }

		/// <summary>Moves under the new parent; by default the world position, rotation and scale stay.</summary>
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			if (ReferenceEquals(newParent, mParent))
				return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (mParent is not null)
				mParent.mChildren.Remove(this);
			mParent = newParent;
			if (newParent is not null)
				newParent.mChildren.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				mLocalScale = newParent is null ? scale : Scale(newParent.lossyScale, scale, true);
			}
			Host.Sync(gameObject);
		}

		public Transform root { get { return mParent is null ? this : mParent.root; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index) { return mChildren[index]; }
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

		/// <summary>A descendant by name or "a/b" path, active or not.</summary>
		public Transform Find(string name) { return FindPath(name.Split('/'), 0, false); }

		internal Transform FindPath(string[] parts, int index, bool activeOnly)
		{
			if (index == parts.Length)
				return activeOnly && !gameObject.activeInHierarchy ? null : this;
			foreach (Transform child in mChildren)
			{
				Transform found = child.name == parts[index] ? child.FindPath(parts, index + 1, activeOnly) : null;
				if (found is not null)
					return found;
			}
			return null;
		}

		/// <summary>Turns by angle degrees about the axis through point, moving the position along.</summary>
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Vector3 a = axis.normalized;
			float half = angle * MathF.PI / 360f, s = MathF.Sin(half);
			Quaternion q = new Quaternion(a.x * s, a.y * s, a.z * s, MathF.Cos(half));
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		static Vector3 Scale(Vector3 s, Vector3 v, bool divide)
		{
			return divide ? new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z) : new Vector3(v.x * s.x, v.y * s.y, v.z * s.z);
		}
	}
}

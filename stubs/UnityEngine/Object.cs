// Stand-in for the Unity engine's base object: Unity's fake null (a destroyed object compares equal to null),
// Instantiate as a deep copy of serialized state with references into the copied hierarchy remapped,
// Destroy at the end of the frame, DontDestroyOnLoad and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string mName = "";
		internal bool mDestroyed;

		public virtual string name { get { return mName; } set { mName = value; } }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return (o == null || o is Object) && this == (Object)o; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Uses the short type name, so an object named Player prints as "Player (GameObject)",
		/// whereas Unity prints the namespace-qualified name, "Player (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!Dead(obj)) Host.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!Dead(obj)) Host.DestroyNow(obj); }

		/// <summary>Marks an object so that level loads keep it (meant for root objects, as in Unity).</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			// A child object, or a component on one, is marked too, with no check; Unity only
			// applies this to root objects and logs a warning for the rest.
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!Dead(go))
				go.mKeepOnLoad = true;
		}

		/// <summary>Objects and components of the type on active objects.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Host.sObjects)
			{
				if (go.mDestroyed || !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.mComponents)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}

		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go is null)
			{
				// A shallow copy: reference fields, such as a Material's texture dictionaries,
				// stay shared with the original, whereas Unity's instantiated copy of an asset is
				// independent of it.
				Object copy = (Object)original.MemberwiseClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			Host.sSuspend++;
			try
			{
				root = CopyTree(go, null, map);
				root.name = go.name + "(Clone)";
				if (position.HasValue)
					root.transform.position = position.Value;
				if (rotation.HasValue)
					root.transform.rotation = rotation.Value;
				foreach (KeyValuePair<object, object> pair in map)
				{
					if (pair.Key is Component c && !(c is Transform))
					{
						CopyFields(c, pair.Value, map);
						if (c is Behaviour b)
							((Behaviour)pair.Value).mEnabled = b.mEnabled;
					}
				}
			}
			finally
			{
				Host.sSuspend--;
			}
			if (Host.sSuspend == 0)
				Host.Sync(root);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.mActiveSelf = source.mActiveSelf;
			Transform from = source.transform, to = copy.transform;
			map[source] = copy;
			map[from] = to;
			to.mLocalPosition = from.mLocalPosition;
			to.mLocalRotation = from.mLocalRotation;
			to.mLocalScale = from.mLocalScale;
			if (parent is not null)
			{
				to.mParent = parent;
				parent.mChildren.Add(to);
			}
			foreach (Component c in source.mComponents)
				if (!(c is Transform))
					map[c] = copy.AddRaw(c.GetType());
			foreach (Transform child in from.mChildren)
				CopyTree(child.gameObject, to, map);
			return copy;
		}

		// Engine classes are copied whole; game classes as Unity serializes them: public fields that are
		// not [NonSerialized] or readonly and whose type Unity can store.
		static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();
		static readonly HashSet<Type> sCore = new HashSet<Type> { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };

		static FieldInfo[] FieldsOf(Type type)
		{
			if (sFields.TryGetValue(type, out FieldInfo[] cached))
				return cached;
			List<FieldInfo> fields = new List<FieldInfo>();
			for (Type t = type; t != null && !sCore.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (t.Assembly == typeof(Object).Assembly || (f.IsPublic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Storable(f.FieldType)))
						fields.Add(f);
			return sFields[type] = fields.ToArray();
		}

		static bool Storable(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && Storable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Storable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly
				|| (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly);
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in FieldsOf(from.GetType()))
				f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			// A null field stays null in the copy; Unity's serializer instead fills a null field
			// of a plain serializable class with a new instance.
			if (value == null)
				return null;
			if (value is Object o)
				return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsValueType || value is string || !Storable(t))
				return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			object made = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(value, made, map);
			return made;
		}
	}
}

// Stand-in for the Unity engine: the base Object, with Unity's null semantics for destroyed objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// DontSave and HideAndDontSave are 4 and 13 here, but 52 and 61 in Unity, where DontSave also
	/// covers DontSaveInBuild and DontUnloadUnusedAsset.
	/// </summary>
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

	public class Object
	{
		static int nextId = 1;
		readonly int instanceId = nextId++;
		string objectName = "";
		internal bool destroyed;
		public HideFlags hideFlags;

		public Object()
		{
			if (!(this is GameObject) && !(this is Component))
				EngineLoop.looseObjects.Add(this);
		}

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID() { return instanceId; }

		public override int GetHashCode() { return instanceId; }

		public override bool Equals(object other)
		{
			if (other == null) return IsNull(this);
			Object o = other as Object;
			return o != null && ReferenceEquals(this, o);
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, position, rotation);
		}

		public static void Destroy(Object obj) { EngineLoop.ScheduleDestroy(obj, 0); }

		public static void Destroy(Object obj, float t) { EngineLoop.ScheduleDestroy(obj, t); }

		public static void DestroyObject(Object obj) { Destroy(obj); }

		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

		/// <summary>
		/// allowDestroyingAssets is ignored, while Unity refuses to destroy an asset unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { EngineLoop.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (go != null) go.transform.root.gameObject.persistent = true;
		}

		/// <summary>Components on active scene objects, live loose objects (ScriptableObjects...).</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
			{
				foreach (GameObject go in EngineLoop.sceneObjects.ToArray())
				{
					if (go.destroyed || !go.activeSelf) continue;
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in EngineLoop.sceneObjects)
					if (!go.destroyed && go.activeSelf) found.Add(go);
			}
			foreach (Object o in EngineLoop.looseObjects)
				if (!o.destroyed && type.IsInstanceOfType(o)) found.Add(o);
			Array typed = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) typed.SetValue(found[i], i);
			return (Object[])typed;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
	}
}

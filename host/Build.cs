using System;
using UnityEngine;

/// <summary>
/// Small helpers for building scene objects and prefabs in code, as a scene file would hold them.
/// </summary>
public static class Build
{
	/// <summary>A new object under parent (or at the root) with the given components.</summary>
	public static GameObject Object(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
		}
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static T Object<T>(string name, Transform parent) where T : Component
	{
		return Object(name, parent, typeof(T)).GetComponent<T>();
	}

	/// <summary>A prefab: built outside the scene, it gets no messages until it is instantiated.</summary>
	public static T Prefab<T>(Func<T> build)
	{
		return EngineLoop.BuildAsset(build);
	}

	/// <summary>Sets a field by name, public or not, as the scene data would (e.g. a [SerializeField]).</summary>
	public static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
		}
		throw new ArgumentException(target.GetType().Name + " has no field " + field);
	}
}

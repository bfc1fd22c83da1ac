// Stand-in for the Unity engine: Instantiate. Clones a hierarchy and its components' serialized fields,
// remapping references that point inside the clone, as Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		const int MaxDepth = 7;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject source = original as GameObject ?? (comp != null ? comp.gameObject : null);
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = null;
			int outerAssetScope = EngineLoop.assetScope;
			EngineLoop.assetScope = 0;
			try
			{
				EngineLoop.Deferred(delegate
				{
					clone = CloneObject(source, null, map);
					foreach (KeyValuePair<Object, Object> pair in map)
						if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
					clone.name = source.name + "(Clone)";
					if (position.HasValue) clone.transform.position = position.Value;
					if (rotation.HasValue) clone.transform.rotation = rotation.Value;
				});
			}
			finally { EngineLoop.assetScope = outerAssetScope; }
			return comp != null ? map[comp] : clone;
		}

		static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelf = source.activeSelf;
			map[source] = go;
			Transform st = source.transform, t = go.transform;
			map[st] = t;
			t.SetParentRaw(parent);
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed)
				{
					Component copy = go.AttachComponent(c.GetType());
					map[c] = copy;
					if (c is Behaviour) ((Behaviour)copy).enabledSelf = ((Behaviour)c).enabledSelf;
				}
			foreach (Transform child in st.children)
				if (!child.destroyed) CloneObject(child.gameObject, t, map);
			return go;
		}

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		/// <summary>Unity serializes public fields and [SerializeField] ones of serializable types.</summary>
		static bool Serialized(FieldInfo f, bool engine)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) return false;
			if (engine) return true;
			if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) return false;
			return SerializableType(f.FieldType);
		}

		static bool SerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			if (t.IsValueType) return IsEngineType(t) || t.IsSerializable;
			return t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			CopyFields(from, to, map, 0);
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(MonoBehaviour)
				&& t != typeof(Behaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
			{
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f, engine)) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth, engine));
			}
		}

		static object Copy(object value, Type declared, Dictionary<Object, Object> map, int depth, bool engine)
		{
			if (value == null)
			{
				// Unity's serializer never leaves a serializable class field null.
				if (!engine && depth < MaxDepth && !declared.IsArray && !declared.IsValueType && declared != typeof(string)
					&& !typeof(Object).IsAssignableFrom(declared) && SerializableType(declared)
					&& declared.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
					return Activator.CreateInstance(declared, true);
				// A null array field stays null here, whereas Unity's serializer gives an empty
				// array; a null List of a serializable element type is made empty above, as in
				// Unity.
				return null;
			}
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
			if (depth >= MaxDepth) return null;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), type.GetElementType(), map, depth + 1, engine), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && type.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				Type element = type.GetGenericArguments()[0];
				foreach (object item in list) copy.Add(Copy(item, element, map, depth + 1, engine));
				return copy;
			}
			IDictionary dict = value as IDictionary;
			if (dict != null && type.IsGenericType)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				Type element = type.GetGenericArguments()[1];
				foreach (DictionaryEntry e in dict) copy[e.Key] = Copy(e.Value, element, map, depth + 1, engine);
				return copy;
			}
			if (type.IsSerializable || IsEngineType(type))
			{
				// Builds a copy of the value's runtime type, so a derived instance stays derived;
				// Unity's serializer stores such a field by its declared type.
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}
	}
}

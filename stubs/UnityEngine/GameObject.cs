// Stand-in for the Unity engine: GameObject with components, tags, layers and Unity 3.5 active flags.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool isAsset;
		internal bool persistent;
		Transform cachedTransform;
		/// <summary>
		/// Any string is taken as a tag here, while Unity throws when a tag is set that is not
		/// defined in its tag manager.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = EngineLoop.assetScope > 0;
			EngineLoop.Register(this);
			cachedTransform = (Transform)AttachComponent(typeof(Transform));
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return cachedTransform; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>Unity 3.5: the object's own flag; children keep theirs.</summary>
		public bool active
		{
			get { return activeSelf && !destroyed; }
			set
			{
				if (activeSelf == value) return;
				activeSelf = value;
				EngineLoop.ActiveChanged(this);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.SetActiveRecursively(state);
		}

		internal Component AttachComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (needed != null && GetComponent(needed) == null) AddComponent(needed);
			Component c = AttachComponent(type);
			EngineLoop.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public Component GetComponentInChildren(Type type) { return transform.GetComponentInChildren(type); }

		public T[] GetComponentsInChildren<T>() where T : Component { return transform.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return transform.GetComponentsInChildren<T>(includeInactive);
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Light light { get { return GetComponent<Light>(); } }

		/// <summary>By name, or by a path from a root object such as "Audio/Music".</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Split(new char[] { '/' }, 2);
			foreach (GameObject go in EngineLoop.sceneObjects)
			{
				if (go.destroyed || go.name != path[0] || (path.Length > 1 && go.transform.parent != null)) continue;
				Transform t = path.Length > 1 ? go.transform.Find(path[1]) : go.transform;
				if (t != null && t.gameObject.activeSelf) return t.gameObject;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in EngineLoop.sceneObjects)
				if (!go.destroyed && go.activeSelf && go.tag == tag) found.Add(go);
			return found.ToArray();
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}
	}
}

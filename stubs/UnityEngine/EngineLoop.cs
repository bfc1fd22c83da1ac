// Stand-in for the Unity engine: the player loop. Not Unity API: the host and the tests call it to
// register and load scenes and to run frames. Messages follow Unity's order: Awake, OnEnable, Start
// before the first Update, Update, coroutines, LateUpdate, OnGUI, end of frame, then destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
		internal static readonly List<GameObject> assetObjects = new List<GameObject>();
		internal static readonly List<Object> looseObjects = new List<Object>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<float, Object>> pendingDestroy = new List<KeyValuePair<float, Object>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
		static List<GameObject> deferred;
		internal static int assetScope;
		static string pendingLevel;

		/// <summary>Seconds of game time per frame.</summary>
		public static float step = 1f / 60f;

		/// <summary>Exceptions thrown by scripts; Unity logs them and goes on.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		public static string loadedLevel { get; private set; }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static bool HasScene(string name) { return scenes.ContainsKey(name); }

		/// <summary>Objects created inside build are prefabs/assets: they get no messages and are not in the scene.</summary>
		public static T BuildAsset<T>(Func<T> build)
		{
			assetScope++;
			try { return build(); }
			finally { assetScope--; }
		}

		/// <summary>Unloads the scene (all but DontDestroyOnLoad roots), builds the named one, wakes it.</summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject go in sceneObjects.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.persistent) DestroyNow(go);
			loadedLevel = name;
			Deferred(scenes[name]);
		}

		internal static void RequestLoad(string name)
		{
			if (!scenes.ContainsKey(name)) { Debug.LogError("Level '" + name + "' is not in the build"); return; }
			pendingLevel = name;
		}

		/// <summary>Runs build with Awake held back until it is done, as a scene or a clone is woken whole.</summary>
		internal static void Deferred(Action build)
		{
			List<GameObject> outer = deferred;
			deferred = new List<GameObject>();
			List<GameObject> mine = deferred;
			try { build(); }
			finally { deferred = outer; }
			foreach (GameObject go in mine) if (!go.destroyed && go.activeSelf) Wake(go);
		}

		internal static void Register(GameObject go)
		{
			if (go.isAsset) { assetObjects.Add(go); return; }
			sceneObjects.Add(go);
			if (deferred != null) deferred.Add(go);
		}

		internal static bool IsDeferred(GameObject go) { return deferred != null && deferred.Contains(go); }

		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.gameObject;
			if (go.isAsset || IsDeferred(go) || !go.activeSelf) return;
			Wake(c);
		}

		/// <summary>Awake (once) and OnEnable for the scripts of an active object.</summary>
		static void Wake(GameObject go)
		{
			foreach (Component c in go.components.ToArray()) Wake(c);
		}

		static void Wake(Component c)
		{
			GameObject go = c.gameObject;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null)
			{
				if (c is AudioSource && !c.destroyed) ((AudioSource)c).EngineAwake();
				else if (c is ParticleSystem && !c.destroyed) ((ParticleSystem)c).EngineAwake();
				return;
			}
			if (mb.destroyed || !go.activeSelf) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				behaviours.Add(mb);
				Message(mb, "Awake");
			}
			if (mb.enabled && !mb.live && !mb.destroyed && go.activeSelf)
			{
				mb.live = true;
				Message(mb, "OnEnable");
			}
		}

		static void Sleep(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) Disable(mb);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.live) return;
			mb.live = false;
			Message(mb, "OnDisable");
		}

		internal static void ActiveChanged(GameObject go)
		{
			if (go.isAsset || IsDeferred(go)) return;
			if (go.activeSelf) Wake(go);
			else
			{
				Sleep(go);
				foreach (Component c in go.components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) { foreach (Coroutine co in mb.coroutines) co.done = true; mb.coroutines.Clear(); }
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.awoken || !mb.gameObject.activeSelf || mb.destroyed) return;
			if (mb.enabled && !mb.live) { mb.live = true; Message(mb, "OnEnable"); }
			else if (!mb.enabled) Disable(mb);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo cand in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (cand.Name == name && cand.GetParameters().Length <= 1 && (m == null || cand.GetParameters().Length == 0)) m = cand;
			methods[key] = m;
			return m;
		}

		/// <summary>Calls a message by name on a script, Unity style: a thrown exception is logged.</summary>
		public static void SendMessage(Object target, string name, params object[] args)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return;
			object[] call = m.GetParameters().Length == 0 ? null : new object[] { args.Length > 0 ? args[0] : null };
			try
			{
				object result = m.Invoke(target, call);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		static void Report(Exception e)
		{
			exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		static void Message(MonoBehaviour mb, string name) { SendMessage(mb, name); }

		/// <summary>Sends a message to every script of every active object (e.g. OnApplicationPause).</summary>
		public static void Broadcast(string name, params object[] args)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.live && !mb.destroyed) SendMessage(mb, name, args);
		}

		/// <summary>Moves a coroutine on to its next yield.</summary>
		internal static void Advance(Coroutine co)
		{
			co.resumeTime = 0;
			co.atEndOfFrame = false;
			co.waitingOn = null;
			co.waitingWWW = null;
			co.yieldedFrame = Time.frameCount;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more) { Finish(co); return; }
			object y = co.routine.Current;
			if (y is WaitForSeconds) co.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is WaitForEndOfFrame) co.atEndOfFrame = true;
			else if (y is Coroutine) co.waitingOn = (Coroutine)y;
			else if (y is WWW) co.waitingWWW = (WWW)y;
			else if (y is IEnumerator) co.waitingOn = co.owner.StartCoroutine((IEnumerator)y);
		}

		static void Finish(Coroutine co)
		{
			co.done = true;
			co.owner.coroutines.Remove(co);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed) continue;
				foreach (Coroutine co in mb.coroutines.ToArray())
				{
					if (co.done || co.atEndOfFrame != endOfFrame || (!endOfFrame && co.yieldedFrame == Time.frameCount)) continue;
					if (co.waitingOn != null && !co.waitingOn.done) continue;
					if (co.waitingWWW != null && !co.waitingWWW.isDone) continue;
					if (co.resumeTime > Time.time) continue;
					Advance(co);
				}
			}
		}

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			// A frame here runs no FixedUpdate or physics step, and game time moves by the fixed
			// step; Unity runs physics each frame and takes deltaTime from real time.
			Time.Advance(step);
			StartPending();
			Each("Update");
			RunCoroutines(false);
			RunInvokes();
			Each("LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once per frame here, while Unity calls it at least twice, for layout and
			// repaint, and again for each input event, so presses come through GUI.press instead.
			Each("OnGUI");
			RunCoroutines(true);
			DestroyPending();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadScene(level);
			}
			Input.EndFrame();
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		static void StartPending()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (mb.started || !mb.live || mb.destroyed) continue;
					mb.started = true;
					any = true;
					Message(mb, "Start");
				}
			}
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && mb.live && !mb.destroyed && FindMethod(mb.GetType(), message) != null) Message(mb, message);
		}

		static void RunInvokes()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || !mb.gameObject.activeSelf) continue;
				for (int i = 0; i < mb.invokes.Count; i++)
				{
					if (mb.invokes[i].Key > Time.time) continue;
					string name = mb.invokes[i].Value;
					mb.invokes.RemoveAt(i--);
					Message(mb, name);
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj == null) return;
			pendingDestroy.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
		}

		static void DestroyPending()
		{
			foreach (KeyValuePair<float, Object> entry in pendingDestroy.ToArray())
			{
				if (entry.Key > Time.time) continue;
				pendingDestroy.Remove(entry);
				DestroyNow(entry.Value);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				go.transform.SetParentRaw(null);
				go.destroyed = true;
				sceneObjects.Remove(go);
				assetObjects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			// Destroying a Transform takes its whole object with it here, while Unity refuses to
			// destroy a Transform and logs an error.
			if (comp is Transform) DestroyNow(comp.gameObject);
			else if (comp != null) { DestroyComponent(comp); comp.gameObject.components.Remove(comp); }
			else
			{
				obj.destroyed = true;
				looseObjects.Remove(obj);
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Disable(mb);
				if (mb.awoken) Message(mb, "OnDestroy");
				mb.coroutines.Clear();
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		/// <summary>OnApplicationQuit to every script, as the player does when it closes.</summary>
		public static void Quit()
		{
			Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>Destroys every object, assets included, and restarts the clock: a fresh player for tests.</summary>
		public static void Reset()
		{
			foreach (GameObject go in sceneObjects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			foreach (GameObject go in assetObjects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			foreach (Object o in looseObjects.ToArray()) DestroyNow(o);
			sceneObjects.Clear();
			assetObjects.Clear();
			behaviours.Clear();
			pendingDestroy.Clear();
			exceptions.Clear();
			pendingLevel = null;
			loadedLevel = null;
			Time.Reset();
			Input.EndFrame();
			Resources.Clear();
		}
	}
}

// A stand-in for the part of the Unity player that runs a game: the scene's objects, level loading,
// prefabs, Instantiate, deferred Destroy, the wake order, the 30-frame loop, coroutines and input.
// Written for this project; the host program drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const int FramesPerSecond = 30;
		public static Action<string> Output = Console.WriteLine;
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested;

		static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static List<Component> batch;
		static string pendingLevel;
		internal static string loadedLevel = "";

		internal static float time, deltaTime, timeScale = 1, realTime;
		internal static int frameCount;

		// input: what the host typed, applied at the start of the next frame
		static readonly HashSet<string> held = new HashSet<string>();
		internal static readonly HashSet<string> down = new HashSet<string>();
		internal static readonly HashSet<string> up = new HashSet<string>();
		static readonly List<string> toPress = new List<string>(), toHold = new List<string>(), toRelease = new List<string>(), releaseNext = new List<string>();
		static Vector2 nextMouse;
		static float nextWheel;
		internal static Vector2 mouseDelta;
		internal static float wheel;

		public static void RegisterLevel(string name, Action build)
		{
			levels[name] = build;
		}

		// starts a run anew, as a new start of the player: every object of the last run goes, the clock
		// starts at 0, the level is built
		public static void Boot(string level)
		{
			foreach (GameObject go in scene.ToArray()) DestroyNow(go);
			coroutines.Clear();
			destroyQueue.Clear();
			held.Clear(); down.Clear(); up.Clear(); toPress.Clear(); toHold.Clear(); toRelease.Clear(); releaseNext.Clear();
			nextMouse = Vector2.zero; nextWheel = 0;
			Errors.Clear();
			QuitRequested = false;
			time = realTime = 0;
			frameCount = 0;
			timeScale = 1;
			Played.Clear();
			Random.Reset();
			GUI.ResetInput();
			Build(level);
		}

		public static readonly List<string> Played = new List<string>();
		public static List<string> ScreenLines() { return GUI.lastScreen; }
		public static void Click(string caption) { GUI.Click(caption); }
		public static void Slider(int n, float value) { GUI.Slider(n, value); }
		public static void Type(string text) { GUI.Type(text); }
		public static void Hold(string key) { toHold.Add(key); }
		public static void Release(string key) { toRelease.Add(key); }
		public static void Press(string key) { toPress.Add(key); }
		public static void Mouse(float dx, float dy) { nextMouse = new Vector2(dx, dy); }
		public static void Wheel(float d) { nextWheel = d; }

		internal static bool IsHeld(string key) { return held.Contains(key); }

		// a prefab is an object outside the level: not woken, not updated, not found
		public static void MakePrefab(GameObject root)
		{
			MarkPrefab(root);
		}

		internal static void MarkPrefab(GameObject go)
		{
			go.isPrefab = true;
			scene.Remove(go);
			if (batch != null) batch.RemoveAll(c => c.owner == go);
			foreach (Transform child in go.transform.children) MarkPrefab(child.gameObject);
		}

		internal static void Register(GameObject go)
		{
			scene.Add(go);
		}

		internal static List<GameObject> SceneObjects()
		{
			return scene;
		}

		internal static void Added(Component c)
		{
			if (c.owner.isPrefab) return;
			if (batch != null) batch.Add(c);
			else Wake(c);
		}

		static void Wake(Component c)
		{
			if (c.awoken || c.destroyed || c.owner.isPrefab || !c.owner.active) return;
			c.awoken = true;
			c.OnWake();
			if (c is MonoBehaviour) Invoke(c, "Awake", null);
		}

		internal static void WakeObject(GameObject go)
		{
			if (batch != null || go.isPrefab) return;
			foreach (Component c in go.components.ToArray()) Wake(c);
		}

		static void WakeBatch(List<Component> list)
		{
			foreach (Component c in list) Wake(c);
		}

		static void Build(string level)
		{
			if (!levels.ContainsKey(level)) throw new Exception("Level '" + level + "' is not registered");
			loadedLevel = level;
			List<Component> saved = batch;
			batch = new List<Component>();
			levels[level]();
			List<Component> built = batch;
			batch = saved;
			WakeBatch(built);
		}

		internal static void LoadLevel(string name)
		{
			pendingLevel = name;
		}

		internal static GameObject Find(string name)
		{
			if (name.StartsWith("/"))
			{
				string[] parts = name.Substring(1).Split(new char[] { '/' }, 2);
				foreach (GameObject go in scene)
				{
					if (go.transform.parent != null || go.name != parts[0]) continue;
					Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
					if (t != null && t.gameObject.active) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in scene)
				if (go.active && go.name == name) return go;
			return null;
		}

		// Instantiate: copies the object with its children and components, references into the copied tree
		// pointing at the copies, then wakes the copy
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> saved = batch;
			batch = new List<Component>();
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (Object o in map.Values)
			{
				Component c = o as Component;
				if (c != null) { Remap(c, map); c.OnCloned(); }
			}
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			List<Component> made = batch;
			batch = saved;
			WakeBatch(made);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.active = source.active;
			map[source] = copy;
			Transform st = source.transform, ct = copy.transform;
			map[st] = ct;
			ct.localPosition = st.localPosition;
			ct.localRotation = st.localRotation;
			ct.localScale = st.localScale;
			if (parent != null) { ct.parentTransform = parent; parent.children.Add(ct); }
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)c.CloneShallow();
				cc.owner = copy;
				cc.awoken = false;
				cc.started = false;
				copy.components.Add(cc);
				map[c] = cc;
				batch.Add(cc);
			}
			foreach (Transform child in st.children.ToArray())
				if (!child.destroyed) CloneTree(child.gameObject, ct, map);
			return copy;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!typeof(Object).IsAssignableFrom(f.FieldType)) continue;
					Object value = f.GetValue(c) as Object;
					Object replacement;
					if (!ReferenceEquals(value, null) && map.TryGetValue(value, out replacement)) f.SetValue(c, replacement);
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, time + t));
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components) { c.destroyed = true; c.OnRemoved(); }
				Transform t = go.transform;
				if (t.parentTransform != null) t.parentTransform.children.Remove(t);
				scene.Remove(go);
			}
			else if (obj is Component)
			{
				Component c = (Component)obj;
				c.owner.components.Remove(c);
				c.OnRemoved();
			}
			obj.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.owner = owner;
			co.routine = routine;
			Step(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.wakeFrame = frameCount + 1;
			co.wakeTime = 0;
			co.waitFor = null;
			try
			{
				if (!co.routine.MoveNext()) { co.done = true; return; }
			}
			catch (Exception e)
			{
				co.done = true;
				Report(e);
				return;
			}
			object current = co.routine.Current;
			if (current is WaitForSeconds) co.wakeTime = time + ((WaitForSeconds)current).seconds;
			else if (current is Coroutine) co.waitFor = (Coroutine)current;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!co.owner || !co.owner.gameObject.active) { co.done = true; continue; }
				if (frameCount < co.wakeFrame || time < co.wakeTime || (co.waitFor != null && !co.waitFor.done)) continue;
				Step(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		static MethodInfo FindMethod(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
			methods[key] = m;
			return m;
		}

		internal static bool Has(Component c, string name)
		{
			return c is MonoBehaviour && FindMethod(c.GetType(), name) != null;
		}

		// calls a Unity message on a script: with its one parameter or with none
		internal static void Invoke(Component c, string name, object arg)
		{
			if (!(c is MonoBehaviour)) return;
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return;
			try
			{
				m.Invoke(c, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		static void Report(Exception e)
		{
			string line = e.GetType().Name + ": " + e.Message;
			Errors.Add(line + "\n" + e.StackTrace);
			string at = (e.StackTrace ?? "").Split('\n')[0].Trim();
			Output("exception: " + line + (at.Length > 0 ? " (" + at + ")" : ""));
		}

		static List<MonoBehaviour> Running()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in scene.ToArray())
			{
				if (!go.active || go.destroyed) continue;
				foreach (Component c in go.components)
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.awoken && b.enabled && !b.destroyed) list.Add(b);
				}
			}
			return list;
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour b in Running())
				if (b.started && b.enabled && !b.destroyed && b.owner.active) Invoke(b, message, null);
		}

		static void ApplyInput()
		{
			down.Clear();
			up.Clear();
			foreach (string k in releaseNext) { held.Remove(k); up.Add(k); }
			releaseNext.Clear();
			foreach (string k in toHold) { held.Add(k); down.Add(k); }
			foreach (string k in toPress) { held.Add(k); down.Add(k); releaseNext.Add(k); }
			foreach (string k in toRelease) { held.Remove(k); up.Add(k); }
			toHold.Clear(); toPress.Clear(); toRelease.Clear();
			mouseDelta = nextMouse;
			wheel = nextWheel;
			nextMouse = Vector2.zero;
			nextWheel = 0;
		}

		public static void Frame()
		{
			ApplyInput();
			// deltaTime is always a thirtieth of a second times timeScale, and realTime grows by a
			// thirtieth each frame whatever the wall clock does; in Unity both follow the real
			// time each frame took. At timeScale 0.5, for example, each frame adds about 0.0167 to
			// time and still about 0.0333 to realTime.
			deltaTime = timeScale / FramesPerSecond;
			time += deltaTime;
			realTime += 1f / FramesPerSecond;
			frameCount++;

			for (int round = 0; round < 10; round++)
			{
				List<MonoBehaviour> toStart = Running().FindAll(b => !b.started);
				if (toStart.Count == 0) break;
				foreach (MonoBehaviour b in toStart)
				{
					if (b.started || b.destroyed) continue;
					b.started = true;
					Invoke(b, "Start", null);
				}
			}
			Call("Update");
			RunCoroutines();
			// Physics advances once a frame here, by that frame's deltaTime, after Update and the
			// coroutines; Unity steps its physics in fixed-length steps before Update, so a Unity
			// frame may see zero or several of them.
			Physics.Step(deltaTime);
			Animation.Step(deltaTime);
			Call("LateUpdate");
			DestroyDue();
			GUI.Frame(Running().FindAll(b => b.started && Has(b, "OnGUI")));
			DestroyDue();
			LoadPendingLevel();
		}

		// like Unity, objects go after the Update loop and before the screen is drawn
		static void DestroyDue()
		{
			for (int i = 0; i < destroyQueue.Count; i++)
			{
				if (destroyQueue[i].Value > time) continue;
				Object obj = destroyQueue[i].Key;
				destroyQueue.RemoveAt(i--);
				if (obj) DestroyNow(obj);
			}
		}

		static void LoadPendingLevel()
		{
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				foreach (GameObject go in scene.ToArray())
					if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
				destroyQueue.RemoveAll(d => !d.Key);
				Build(level);
			}
		}
	}
}

// Stands in for the Unity engine's player loop: frames, the scripts' life cycle, coroutines, Invoke, destruction and scenes,
// driven by the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<(Object obj, double due)> doomed = new List<(Object, double)>();
		static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
		static readonly List<(int index, bool additive, AsyncOperation op)> loads = new List<(int, bool, AsyncOperation)>();
		static bool inFrame;
		static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		internal static int level = -1;

		public static bool QuitRequested { get; internal set; }

		/// <summary>The folder Resources.Load reads.</summary>
		public static string ResourcesPath {
			get => resourcesPath;
			set { resourcesPath = value; Resources.Forget(); }
		}

		/// <summary>Destroys every object (OnDisable, OnDestroy), forgets coroutines, invokes, pending loads and loaded prefabs,
		/// puts the clocks back to 0, then points Application.persistentDataPath (so PlayerPrefs) at the given folder.</summary>
		public static void Reset(string persistentDataPath) {
			for (int pass = 0; objects.Count > 0; pass++) {
				foreach (GameObject g in objects.ToArray()) if (pass > 4 || g.transform.parentT == null) DestroyNow(g, pass <= 4);
				objects.RemoveAll(g => g.destroyed);
			}
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			doomed.Clear();
			loads.Clear();
			Time.Reset();
			QuitRequested = inFrame = false;
			level = -1;
			Application.Reset(persistentDataPath);
			Resources.Forget();
			PlayerPrefs.ResetCache();
			Input.ResetState();
			GUI.ResetState();
			Social.ResetState();
			Random.ResetState();
		}

		/// <summary>What Application.LoadLevel(index or name) builds, after destroying every object not kept by DontDestroyOnLoad.</summary>
		public static void RegisterScene(int index, string name, Action build) => scenes[index] = (name, build);

		/// <summary>Frames until that much unscaled time has passed, or the game quits.</summary>
		public static void Run(float seconds) {
			double end = Time.unscaledNow + seconds - 1e-6;
			while (Time.unscaledNow < end && !QuitRequested) Frame();
		}

		/// <summary>One frame of 1/60 s: Start, fixed steps (FixedUpdate, triggers), Update, coroutines and invokes,
		/// animators, LateUpdate, OnGUI, then the destruction and scene loads asked for during the frame.</summary>
		public static void Frame() {
			inFrame = true;
			Time.frameCount++;
			Time.unscaledNow += 1.0 / 60;
			Time.delta = Time.timeScale / 60f;
			Time.now += Time.delta;
			Hook(Input.BeginFrame);
			RunStarts();
			while (Time.fixedDeltaTime > 0 && Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-7) {
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixed = true;
				Each(Msg.FixedUpdate);
				Hook(TriggerWorld.Step);
				Time.inFixed = false;
			}
			Each(Msg.Update);
			RunCoroutines();
			RunInvokes();
			Hook(() => Animator.TickAll(Time.deltaTime));
			Each(Msg.LateUpdate);
			Hook(GUI.BeginFrame);
			Each(Msg.OnGUI);
			Hook(GUI.EndFrame);
			for (int pass = 0; pass < 10; pass++) {
				List<(Object obj, double due)> due = doomed.FindAll(d => d.due <= Time.now);
				if (due.Count == 0) break;
				doomed.RemoveAll(d => d.due <= Time.now);
				foreach (var d in due) DestroyNow(d.obj, true);
			}
			RunLoads();
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			inFrame = false;
		}

		static void Hook(Action hook) {
			try { hook(); } catch (Exception e) { Debug.LogException(e); }
		}

		// ---- messages ----

		enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy }

		static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>A method of the script's class or a base class, any visibility, with that many parameters.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int parameters) {
			if (methods.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length == parameters) { found = m; break; }
				}
			}
			return methods[(type, name, parameters)] = found;
		}

		/// <summary>Calls a message; an exception is logged and the loop goes on. A message written as a coroutine runs as one.</summary>
		internal static void Call(MethodInfo m, object target, object[] args) {
			try {
				if (m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}

		static void Send(MonoBehaviour mb, Msg msg) {
			Type t = mb.GetType();
			if (!messages.TryGetValue(t, out MethodInfo[] found)) {
				messages[t] = found = Array.ConvertAll(Enum.GetNames(typeof(Msg)), n => FindMethod(t, n, 0));
			}
			if (found[(int)msg] != null) Call(found[(int)msg], mb, null);
		}

		static void Each(Msg msg) {
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.live && mb.started && !mb.destroyed) Send(mb, msg);
			}
		}

		/// <summary>Start for every live script not started yet, including those made by another's Start.</summary>
		static void RunStarts() {
			for (bool any = true; any;) {
				any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray()) {
					if (!mb.live || mb.started || mb.destroyed) continue;
					mb.started = any = true;
					Send(mb, Msg.Start);
				}
			}
		}

		/// <summary>Awake, OnEnable and OnDisable for the scripts of go and below whose state changed.</summary>
		internal static void Refresh(GameObject go) {
			if (go.asset || go.destroyed) return;
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
			foreach (Transform t in go.transform.children.ToArray()) Refresh(t.gameObject);
		}

		internal static void Refresh(MonoBehaviour mb) {
			GameObject go = mb.gameObject;
			if (go.asset || mb.destroyed) return;
			if (!mb.awoken && go.activeInHierarchy) {
				mb.awoken = true;
				Send(mb, Msg.Awake);
			}
			if (!go.activeInHierarchy) StopCoroutines(mb);
			bool on = mb.awoken && mb.enabledField && go.activeInHierarchy && !mb.destroyed;
			if (on == mb.live) return;
			mb.live = on;
			Send(mb, on ? Msg.OnEnable : Msg.OnDisable);
		}

		// ---- coroutines and invokes ----

		internal static void StopCoroutines(MonoBehaviour mb) {
			foreach (Coroutine c in coroutines) if (c.owner == mb) c.done = true;
		}

		/// <summary>Runs the coroutine to its next yield. When it ends, coroutines waiting for it go on at once.</summary>
		internal static void Step(Coroutine c) {
			c.stepFrame = Time.frameCount;
			bool more = false;
			try { more = c.routine.MoveNext(); } catch (Exception e) { Debug.LogException(e); }
			if (c.done) return;
			if (!more) {
				c.done = true;
				foreach (Coroutine w in coroutines.ToArray()) if (!w.done && w.wait == c && !w.owner.destroyed) Step(w);
				return;
			}
			c.wait = c.routine.Current;
			if (c.wait is WaitForSeconds s) c.until = Time.now + s.seconds;
		}

		static void RunCoroutines() {
			foreach (Coroutine c in coroutines.ToArray()) {
				if (c.done || c.stepFrame == Time.frameCount) continue;
				bool ready = c.wait switch {
					WaitForSeconds _ => Time.now >= c.until - 1e-7,
					Coroutine child => child.done,
					AsyncOperation op => op.done,
					IEngineWait wait => !wait.keepWaiting,
					_ => true
				};
				if (ready) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal sealed class Invocation {
			internal readonly MonoBehaviour owner;
			internal readonly string method;
			internal readonly float repeat;
			internal double due;

			internal Invocation(MonoBehaviour owner, string method, double due, float repeat) {
				this.owner = owner;
				this.method = method;
				this.due = due;
				this.repeat = repeat;
			}
		}

		static void RunInvokes() {
			foreach (Invocation i in invokes.ToArray()) {
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.now + 1e-7 < i.due) continue;
				if (i.repeat > 0) i.due += i.repeat; else invokes.Remove(i);
				MethodInfo m = FindMethod(i.owner.GetType(), i.method, 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else Call(m, i.owner, null);
			}
		}

		// ---- destruction and scenes ----

		/// <summary>OnDisable and OnDestroy (when messages), then the object, and for a GameObject all below it, is gone.</summary>
		internal static void DestroyNow(Object obj, bool messages) {
			if (obj.destroyed) return;
			if (obj is Transform) {
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. Destroy the game object instead.");
				return;
			}
			var dying = new List<Component>();
			if (obj is GameObject go) Collect(go, dying);
			else if (obj is Component c) dying.Add(c);
			else { obj.destroyed = true; return; }
			if (messages) {
				foreach (Component c in dying) {
					if (c is MonoBehaviour mb && mb.live && !mb.destroyed) { mb.live = false; Send(mb, Msg.OnDisable); }
				}
				foreach (Component c in dying) if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Send(mb, Msg.OnDestroy);
			}
			foreach (Component c in dying) {
				c.destroyed = true;
				if (c is MonoBehaviour mb) { mb.live = false; StopCoroutines(mb); }
				if (obj is GameObject) c.gameObject.destroyed = true;
				else c.gameObject.components.Remove(c);
			}
			if (obj is GameObject g) g.transform.parentT?.children.Remove(g.transform);
		}

		/// <summary>The components of go and of every object below it.</summary>
		internal static void Collect(GameObject go, List<Component> list) {
			list.AddRange(go.components);
			foreach (Transform t in go.transform.children) Collect(t.gameObject, list);
		}

		internal static int SceneIndex(string name) {
			foreach (var s in scenes) if (s.Value.name == name) return s.Key;
			return -1;
		}

		internal static string SceneName(int index) => scenes.TryGetValue(index, out var s) ? s.name : "";

		internal static int SceneCount {
			get { int n = 0; foreach (int i in scenes.Keys) n = Math.Max(n, i + 1); return n; }
		}

		/// <summary>Loads at the end of the frame (at once when no frame is running); the operation is done then.</summary>
		internal static AsyncOperation LoadScene(int index, bool additive) {
			var op = new AsyncOperation();
			if (!scenes.ContainsKey(index)) {
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				op.done = true;
				return op;
			}
			loads.Add((index, additive, op));
			if (!inFrame) RunLoads();
			return op;
		}

		static void RunLoads() {
			while (loads.Count > 0) {
				var (index, additive, op) = loads[0];
				loads.RemoveAt(0);
				if (!additive) {
					foreach (GameObject g in objects.ToArray()) {
						if (!g.destroyed && g.transform.parentT == null && !g.kept) DestroyNow(g, true);
					}
					level = index;
				}
				Hook(scenes[index].build);
				op.done = true;
			}
		}
	}
}

// Stand-in for Unity's engine (UnityEngine): the player loop. EngineHost is the host's handle on it (frames, taps, scenes,
// prefabs, the animation-event table); Engine holds the scene's objects, coroutines, timers and life calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public static class EngineHost {
		static string dataPath;
		public static string DataPath {
			get => dataPath ??= Environment.GetEnvironmentVariable("WIC_DATA") is string s && s != "" ? s : Path.Combine(Directory.GetCurrentDirectory(), "wic-data");
			set => dataPath = value;
		}
		public static bool Verbose { get; set; }

		public static void RegisterPrefab(string path, GameObject prefab) {
			Engine.MarkAsset(prefab);
			Engine.prefabs[path] = prefab;
		}
		public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
		// a row fires only while the bools `whileTrue` are true; a row without a message stands for a clip that switches its object off
		public static void AddAnimationEvent(string parameter, Type component, string message, float delay, params string[] whileTrue) =>
			Engine.animRows.Add((parameter, component, message, delay, whileTrue));

		public static void Frame(float deltaTime) => Engine.Frame(deltaTime);

		public static bool Tap(GameObject go) {
			if (!Tappable(go)) return false;
			go.SendMessage("OnMouseDown");
			go.SendMessage("OnMouseUpAsButton");
			go.SendMessage("OnMouseUp");
			return true;
		}
		/// <summary>
		/// The whole drag happens in this one call with a single OnMouseDrag, while Unity sends
		/// OnMouseDrag on every frame the button stays down. Input.mousePosition is left at the
		/// delta afterwards.
		/// </summary>
		public static bool Swipe(GameObject go, Vector2 delta) {
			if (!Tappable(go)) return false;
			Input.mousePosition = Vector3.zero;
			go.SendMessage("OnMouseDown");
			Input.mousePosition = new Vector3(delta.x, delta.y, 0);
			go.SendMessage("OnMouseDrag");
			go.SendMessage("OnMouseUp");
			return true;
		}
		/// <summary>
		/// Only an enabled BoxCollider2D makes an object tappable here, while Unity's mouse events
		/// also use its other 2D and 3D colliders.
		/// </summary>
		static bool Tappable(GameObject go) => go && go.activeInHierarchy && go.comps.Any(c => c is BoxCollider2D b && b && b.enabled);

		// the texts GUI.Label drew in the last frame's OnGUI calls
		public static IEnumerable<string> Labels() => GUI.labels.ToList();
		public static IEnumerable<GameObject> Roots() => Engine.objects.Where(o => o && !o.asset && o.transform.parent == null).ToList();
		public static void SendToAll(string message, object arg) {
			foreach (var mb in Engine.Behaviours()) Engine.Call(mb, message, arg, true);
		}
	}

	internal static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<(string param, Type type, string message, float delay, string[] when)> animRows = new List<(string, Type, string, float, string[])>();
		internal static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Pending> invokes = new List<Pending>();
		internal static readonly List<Pending> animEvents = new List<Pending>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static double time;
		internal static float dt;
		internal static int frame;
		const double Eps = 1e-6;

		internal class Pending {
			internal MonoBehaviour owner;
			internal GameObject target;
			internal string name;
			internal double at;
		}

		// ---- life calls by name (private too, the most derived declaration only) ----
		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static MethodInfo Method(Type type, string name, bool hasArg) {
			if (methods.TryGetValue((type, name, hasArg), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1)
					.OrderBy(x => x.GetParameters().Length == (hasArg ? 1 : 0) ? 0 : 1).FirstOrDefault();
			return methods[(type, name, hasArg)] = m;
		}
		internal static object Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false) {
			var m = Method(mb.GetType(), name, hasArg);
			if (m == null) return null;
			try { return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogError(mb.GetType().Name + "." + name + ": " + e.Message); }
			return null;
		}

		internal static void Wake(MonoBehaviour mb) {
			if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
			if (mb && mb._enabled && !mb.on && mb.gameObject.activeInHierarchy) { mb.on = true; Call(mb, "OnEnable"); }
		}
		internal static void Activate(GameObject go) {
			foreach (var c in go.comps.ToArray())
				if (c is MonoBehaviour mb && mb && go.activeInHierarchy) Wake(mb);
			foreach (var k in go.transform.kids.ToArray())
				if (go.activeInHierarchy && k.gameObject.self) Activate(k.gameObject);
		}
		internal static void Deactivate(GameObject go) {
			foreach (var c in go.comps.ToArray())
				if (c is MonoBehaviour mb && mb) Sleep(mb);
			foreach (var k in go.transform.kids.ToArray())
				if (k.gameObject.self) Deactivate(k.gameObject);
		}
		static void Sleep(MonoBehaviour mb) {
			if (mb.on) { mb.on = false; Call(mb, "OnDisable"); }
			StopRoutines(c => c.owner == mb);
		}
		internal static IEnumerable<MonoBehaviour> Behaviours() {
			foreach (var go in objects.ToArray())
				if (go && !go.asset && go.activeInHierarchy)
					foreach (var c in go.comps.ToArray())
						if (c is MonoBehaviour mb && mb) yield return mb;
		}
		internal static IEnumerable<Object> Find(Type type) {
			foreach (var go in objects.ToArray())
				if (go && !go.asset && go.activeInHierarchy) {
					if (type.IsInstanceOfType(go)) yield return go;
					foreach (var c in go.comps.ToArray())
						if (c && type.IsInstanceOfType(c)) yield return c;
				}
		}
		internal static void MarkAsset(GameObject go) {
			go.asset = true;
			objects.Remove(go);
			foreach (var k in go.transform.kids) MarkAsset(k.gameObject);
		}

		// ---- destroy ----
		internal static void DestroyNow(Object obj) {
			if (!obj) return;
			if (obj is GameObject go) {
				if (go.activeInHierarchy && !go.asset) Deactivate(go);
				Kill(go);
				go.transform._parent?.kids.Remove(go.transform);
			} else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (obj is Component c) {
				if (c is MonoBehaviour mb) {
					Sleep(mb);
					invokes.RemoveAll(i => i.owner == mb);
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				c.gameObject?.comps.Remove(c);
				c.destroyed = true;
			} else obj.destroyed = true;
		}
		static void Kill(GameObject go) {
			foreach (var c in go.comps.ToArray()) {
				if (c is MonoBehaviour mb && mb) {
					StopRoutines(r => r.owner == mb);
					invokes.RemoveAll(i => i.owner == mb);
					if (mb.awoken) Call(mb, "OnDestroy");
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			foreach (var k in go.transform.kids.ToArray()) Kill(k.gameObject);
		}

		// ---- coroutines ----
		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string name) {
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!mb.CanRun()) return null;
			var co = new Coroutine { owner = mb, routine = routine, name = name };
			routines.Add(co);
			Step(co);
			return co;
		}
		internal static void StopRoutines(Predicate<Coroutine> which) { foreach (var c in routines) if (which(c)) c.done = true; }
		static void Step(Coroutine co) {
			object y;
			try {
				if (!co.routine.MoveNext()) { co.done = true; return; }
				y = co.routine.Current;
			} catch (Exception e) { co.done = true; Debug.LogException(e); return; }
			co.frame = frame;
			co.wait = y;
			if (y is WaitForSeconds w) co.until = time + w.seconds;
			else if (y is IEnumerator nested && !co.done) co.wait = StartRoutine(co.owner, nested, null);
		}
		static bool Ready(Coroutine co) {
			switch (co.wait) {
				case Coroutine c: return c.done;
				case AsyncOperation a: return a.isDone;
				case WWW w: return w.isDone;
				case WaitForSeconds _: return frame > co.frame && time + Eps >= co.until;
				default: return frame > co.frame;
			}
		}

		// ---- Instantiate: deep copy of the hierarchy, references inside it point at the copy ----
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation) {
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) { var o = original.CloneRaw(); o.name = original.name + "(Clone)"; return o; }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CopyTree(src, null, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component from && !(from is Transform)) CopyComponent(from, (Component)pair.Value, map);
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.localRotation = rotation ?? src.transform.rotation;
			if (position == null) root.transform.localScale = src.transform.lossyScale;
			// A clone of a prefab is switched on even when the prefab itself is inactive, whereas
			// Unity gives the clone the original's active state.
			if (src.asset || src.self) root.SetActive(true);
			return (Object)map[original];
		}
		static GameObject CopyTree(GameObject s, GameObject parent, Dictionary<object, object> map) {
			var c = new GameObject(s.name) { tag = s.tag };
			c.self = parent != null && s.self;
			map[s] = c;
			if (s.transform is RectTransform sr) { c.MakeRect(); ((RectTransform)c.transform).sizeDelta = sr.sizeDelta; ((RectTransform)c.transform).pivot = sr.pivot; }
			c.transform.CopyLocal(s.transform);
			map[s.transform] = c.transform;
			foreach (var comp in s.comps)
				if (comp && !(comp is Transform)) {
					// The copy is made without running a constructor or field initializers, and
					// CopyComponent then copies every instance field, private or not. Unity
					// constructs the clone's scripts and copies only their serialized fields.
					var n = (Component)RuntimeHelpers.GetUninitializedObject(comp.GetType());
					n.Bind(c);
					map[comp] = n;
				}
			if (parent != null) { c.transform._parent = parent.transform; parent.transform.kids.Add(c.transform); }
			foreach (var k in s.transform.kids) CopyTree(k.gameObject, c, map);
			return c;
		}
		static void CopyComponent(Component from, Component to, Dictionary<object, object> map) {
			if (from is Behaviour b) ((Behaviour)to)._enabled = b._enabled;
			for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				CopyFields(from, to, t, map);
		}
		static void CopyFields(object from, object to, Type t, Dictionary<object, object> map) {
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				f.SetValue(to, CopyValue(f.GetValue(from), map));
		}
		static object CopyValue(object v, Dictionary<object, object> map) {
			switch (v) {
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Delegate _: return null;
			}
			var t = v.GetType();
			if (t.IsValueType) return v;
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array a) {
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = r;
				for (int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map), i);
				return r;
			}
			if (v is IList list && t.IsGenericType) {
				var r = (IList)Activator.CreateInstance(t);
				map[v] = r;
				foreach (var e in list) r.Add(CopyValue(e, map));
				return r;
			}
			if (v is IDictionary d && t.IsGenericType) {
				var r = (IDictionary)Activator.CreateInstance(t);
				map[v] = r;
				foreach (DictionaryEntry e in d) r[e.Key] = CopyValue(e.Value, map);
				return r;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !t.FullName.StartsWith("System.")) {
				var r = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = r;
				for (var x = t; x != null && x != typeof(object); x = x.BaseType) CopyFields(v, r, x, map);
				return r;
			}
			return v;
		}

		// ---- one frame ----
		internal static void Frame(float deltaTime) {
			frame++;
			dt = deltaTime;
			time += deltaTime;
			for (bool any = true; any;) {
				any = false;
				foreach (var mb in Behaviours())
					if (mb.on && !mb.started) { mb.started = true; any = true; Call(mb, "Start"); }
			}
			foreach (var mb in Behaviours())
				if (mb.on && mb.started) Call(mb, "Update");
			GUI.labels.Clear();
			// OnGUI runs once per frame here, after Update and before coroutines, while Unity
			// calls it several times a frame, once for each GUI event.
			foreach (var mb in Behaviours())
				if (mb.on && mb.started) Call(mb, "OnGUI");
			var stepped = new HashSet<Coroutine>();
			for (bool any = true; any;) {
				any = false;
				foreach (var co in routines.ToArray())
					if (!co.done && co.owner && !stepped.Contains(co) && Ready(co)) { stepped.Add(co); any = true; Step(co); }
			}
			routines.RemoveAll(c => c.done || !c.owner);
			foreach (var i in invokes.Where(i => time + Eps >= i.at).ToList()) {
				invokes.Remove(i);
				if (i.owner) Call(i.owner, i.name);
			}
			foreach (var e in animEvents.Where(e => time + Eps >= e.at).ToList()) {
				animEvents.Remove(e);
				// Unity fires animation events from the playing clip. Here each fires once, on the
				// first frame at or after its row's delay, and is dropped if its object is
				// inactive by then.
				if (e.target && e.target.activeInHierarchy) { if (e.name == null) e.target.SetActive(false); else e.target.SendMessage(e.name); }
			}
			for (var due = Due(); due.Count > 0; due = Due())
				foreach (var d in due) { destroys.Remove(d); DestroyNow(d.obj); }
			foreach (var op in loads.ToArray()) {
				// Progress rises by 0.3 a frame up to 0.9, so starting from 0 it takes three
				// frames (0.3, 0.6, 0.9). The scene is built on a later frame once
				// allowSceneActivation holds, whereas Unity's timing follows real loading.
				if (op.progress < 0.9f) op.progress = Math.Min(0.9f, op.progress + 0.3f);
				else if (op.allowSceneActivation) { loads.Remove(op); LoadScene(op); }
			}
			objects.RemoveAll(o => o.destroyed);
		}
		static List<(Object obj, double at)> Due() => destroys.Where(d => time + Eps >= d.at).ToList();

		internal static AsyncOperation LoadLevelAsync(string name) {
			if (!scenes.TryGetValue(name, out var build)) {
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			var op = new AsyncOperation { build = build };
			loads.Add(op);
			return op;
		}
		static void LoadScene(AsyncOperation op) {
			foreach (var go in EngineHost.Roots().ToList())
				if (!go.keep) DestroyNow(go);
			objects.RemoveAll(o => o.destroyed);
			try { op.build(); } catch (Exception e) { Debug.LogException(e); }
			op.progress = 1;
			op.isDone = true;
		}

		internal static void AnimatorSet(Animator animator, string parameter) {
			var go = animator.gameObject;
			if (go == null || !animator.enabled || !go.activeInHierarchy) return;
			foreach (var row in animRows)
				if (row.param == parameter && row.when.All(animator.GetBool) && go.comps.Any(c => c && row.type.IsInstanceOfType(c)))
					animEvents.Add(new Pending { target = go, name = row.message, at = time + row.delay });
		}
	}
}

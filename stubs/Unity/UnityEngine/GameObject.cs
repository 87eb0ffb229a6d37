// Stand-in for Unity's engine (UnityEngine): GameObject (activation, components, SendMessage).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public sealed class GameObject : Object {
		[ThreadStatic] internal static GameObject building;
		internal readonly List<Component> comps = new List<Component>();
		internal bool self = true, asset, keep;
		public Transform transform { get; private set; }
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			transform = (Transform)Create(typeof(Transform));
			Engine.objects.Add(this);
		}
		public GameObject gameObject => this;
		public bool activeSelf => self;
		public bool activeInHierarchy => self && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			if (asset) return;
			bool now = activeInHierarchy;
			if (!was && now) Engine.Activate(this);
			else if (was && !now) Engine.Deactivate(this);
		}

		internal Component Create(Type type) {
			var prev = building;
			building = this;
			int n = comps.Count;
			try { return (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) {
				if (comps.Count > n && comps[comps.Count - 1].GetType() == type) comps.RemoveAt(comps.Count - 1);
				Debug.LogException(e.InnerException);
				return null;
			}
			finally { building = prev; }
		}

		// AddComponent<RectTransform> (or a UI Graphic) replaces the plain Transform, as in Unity.
		internal void MakeRect() {
			if (transform is RectTransform) return;
			var old = transform;
			var rt = (RectTransform)Create(typeof(RectTransform));
			comps.Remove(rt);
			comps[comps.IndexOf(old)] = rt;
			rt.CopyLocal(old);
			rt._parent = old._parent;
			if (old._parent != null) old._parent.kids[old._parent.kids.IndexOf(old)] = rt;
			rt.kids.AddRange(old.kids);
			foreach (var k in rt.kids) k._parent = rt;
			old.destroyed = true;
			transform = rt;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) {
			if (componentType == typeof(RectTransform)) { MakeRect(); return transform; }
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			var c = Create(componentType);
			if (c is MonoBehaviour mb && !asset && activeInHierarchy) Engine.Wake(mb);
			return c;
		}

		IEnumerable<Component> Live => comps.Where(c => c);
		public T GetComponent<T>() => Live.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => Live.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			var list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> list, bool all) {
			if (!all && !go.activeInHierarchy) return;
			list.AddRange(go.Live.OfType<T>());
			foreach (var k in go.transform.kids.ToArray()) Collect(k.gameObject, list, all);
		}

		/// <summary>
		/// A method name that no component has is ignored here, while Unity's SendMessage logs a
		/// missing-receiver error by default.
		/// </summary>
		public void SendMessage(string methodName) => Send(methodName, null, false);
		internal void Send(string method, object value, bool hasArg) {
			foreach (var c in comps.ToArray())
				if (c is MonoBehaviour mb && mb) Engine.Call(mb, method, value, hasArg);
		}
	}
}

// Stand-in for Unity's engine (UnityEngine): Object, Component, Behaviour, the script attributes, Debug and Time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		string _name = "";
		internal bool destroyed;
		public virtual string name { get => _name; set => _name = value; }
		public static implicit operator bool(Object exists) => !ReferenceEquals(exists, null) && !exists.destroyed;
		public static bool operator ==(Object x, Object y) { bool a = x, b = y; return a || b ? ReferenceEquals(x, y) : true; }
		public static bool operator !=(Object x, Object y) => !(x == y);
		public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";
		internal Object CloneRaw() => (Object)MemberwiseClone();

		public static Object Instantiate(Object original) => Engine.Instantiate(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original, null, null);
		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (obj) Engine.destroys.Add((obj, Engine.time + t)); }
		public static Object FindObjectOfType(Type type) => Engine.Find(type).FirstOrDefault();
		public static void DontDestroyOnLoad(Object target) {
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go) go.transform.root.gameObject.keep = true;
		}
	}

	public class Component : Object {
		GameObject _go;
		protected Component() {
			var go = GameObject.building;
			GameObject.building = null;
			if (go != null) Bind(go);
		}
		internal void Bind(GameObject go) { _go = go; go.comps.Add(this); }
		public GameObject gameObject => _go;
		public Transform transform => _go?.transform;
		public override string name { get => _go != null ? _go.name : base.name; set { if (_go != null) _go.name = value; else base.name = value; } }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
	}

	public class Behaviour : Component {
		internal bool _enabled = true;
		public bool enabled { get => _enabled; set { if (_enabled == value) return; _enabled = value; EnabledChanged(); } }
		internal virtual void EnabledChanged() { }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;
		/// <summary>
		/// Only one required type can be given here, whereas Unity also has constructors that take
		/// two or three types, filling m_Type1 and m_Type2.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public static class Debug {
		/// <summary>
		/// Writes only when EngineHost.Verbose is set, whereas Unity's Debug.Log always logs the
		/// message.
		/// </summary>
		public static void Log(object message) { if (EngineHost.Verbose) Console.WriteLine(message); }
		public static void LogWarning(object message) => Console.WriteLine("warning: " + message);
		public static void LogError(object message) => Console.WriteLine("error: " + message);
		public static void LogException(Exception exception) =>
			Console.WriteLine("error: " + exception.GetType().Name + ": " + exception.Message + (EngineHost.Verbose ? "\n" + exception.StackTrace : ""));
	}

	public static class Time {
		public static float time => (float)Engine.time;
		public static float deltaTime => Engine.dt;
	}
}

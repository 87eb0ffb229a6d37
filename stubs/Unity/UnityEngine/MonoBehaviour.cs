// Stand-in for Unity's engine (UnityEngine): MonoBehaviour (life messages, coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;

namespace UnityEngine {
	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, on;

		internal override void EnabledChanged() {
			if (!awoken || !gameObject.activeInHierarchy) return;
			if (enabled && !on) { on = true; Engine.Call(this, "OnEnable"); }
			else if (!enabled && on) { on = false; Engine.Call(this, "OnDisable"); }
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value) {
			if (!CanRun()) return null;
			if (!(Engine.Call(this, methodName, value, value != null) is IEnumerator routine)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartRoutine(this, routine, methodName);
		}
		internal bool CanRun() {
			if (this && gameObject != null && gameObject.activeInHierarchy) return true;
			Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
			return false;
		}
		public void StopCoroutine(string methodName) => Engine.StopRoutines(c => c.owner == this && c.name == methodName);

		public void Invoke(string methodName, float time) {
			if (Engine.Method(GetType(), methodName, false) == null) { Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called."); return; }
			Engine.invokes.Add(new Engine.Pending { owner = this, name = methodName, at = Engine.time + time });
		}
		public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.name == methodName);
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done;
		internal object wait;
		internal int frame;
		internal double until;
		internal Coroutine() { }
	}

	public class AsyncOperation : YieldInstruction {
		internal Action build;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}

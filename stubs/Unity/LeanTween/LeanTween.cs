// Stand-in for LeanTween: tweens run over their time on the host's frames (a hidden object's Update), eased.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only three easing curves exist here, where LeanTween has many more, and a tween has no delay,
/// loop or completion callback.
/// </summary>
public enum LeanTweenType { linear, easeOutCubic, easeOutBack }

public class LTDescr {
	readonly GameObject target;
	readonly Vector3 from, to;
	readonly float time;
	readonly Action<Vector3> apply;
	float passed;
	LeanTweenType ease = LeanTweenType.linear;
	Action<float> onUpdate;

	internal LTDescr(GameObject target, Vector3 from, Vector3 to, float time, Action<Vector3> apply) {
		this.target = target; this.from = from; this.to = to; this.time = time; this.apply = apply;
	}

	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }

	public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }

	// false once finished or its object is gone
	internal bool Advance(float dt) {
		if (!target) return false;
		passed = Math.Min(passed + dt, time);
		float t = time > 0 ? passed / time : 1f;
		if (ease == LeanTweenType.easeOutCubic) t = 1f - (1f - t) * (1f - t) * (1f - t);
		else if (ease == LeanTweenType.easeOutBack) { float u = t - 1f; t = u * u * (2.70158f * u + 1.70158f) + 1f; }
		Vector3 v = from + (to - from) * t;
		if (apply != null) apply(v);
		if (onUpdate != null) onUpdate(v.x);
		return passed < time;
	}
}

public class LeanTween : MonoBehaviour {
	static LeanTween host;
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) {
		Transform tr = gameObject.transform;
		return Add(new LTDescr(gameObject, tr.localPosition, to, time, v => tr.localPosition = v));
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) {
		Transform tr = gameObject.transform;
		return Add(new LTDescr(gameObject, tr.localScale, to, time, v => tr.localScale = v));
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time) {
		return Add(new LTDescr(gameObject, new Vector3(from, 0, 0), new Vector3(to, 0, 0), time, null));
	}

	static LTDescr Add(LTDescr d) {
		if (!host) {
			GameObject go = new GameObject("~LeanTween");
			DontDestroyOnLoad(go);
			host = go.AddComponent<LeanTween>();
		}
		tweens.Add(d);
		return d;
	}

	void Update() {
		foreach (LTDescr d in tweens.ToArray()) if (!d.Advance(Time.deltaTime)) tweens.Remove(d);
	}
}

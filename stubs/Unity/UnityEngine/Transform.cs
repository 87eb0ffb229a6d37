// Stand-in for Unity's engine (UnityEngine): Transform (hierarchy, local and world position/rotation/scale) and RectTransform.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Transform _parent;
		internal readonly List<Transform> kids = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;
		protected Transform() { }

		internal void CopyLocal(Transform t) { lp = t.lp; lr = t.lr; ls = t.ls; }
		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 position { get => _parent == null ? lp : _parent.TransformPoint(lp); set => lp = _parent == null ? value : _parent.InverseTransformPoint(value); }
		public Quaternion rotation { get => _parent == null ? lr : _parent.rotation * lr; set => lr = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		/// <summary>
		/// Multiplies the scales component by component and ignores rotation, whereas Unity derives
		/// lossyScale from the full world matrix, so the two differ under rotated, non-uniformly
		/// scaled parents.
		/// </summary>
		public Vector3 lossyScale => _parent == null ? ls : Vector3.Scale(_parent.lossyScale, ls);

		public Vector3 TransformPoint(Vector3 p) {
			var q = lp + lr * Vector3.Scale(ls, p);
			return _parent == null ? q : _parent.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			var q = Quaternion.Inverse(lr) * ((_parent == null ? p : _parent.InverseTransformPoint(p)) - lp);
			return new Vector3(Div(q.x, ls.x), Div(q.y, ls.y), Div(q.z, ls.z));
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public void SetParent(Transform parent, bool worldPositionStays) {
			if (parent == _parent) return;
			var go = gameObject;
			bool was = go.activeInHierarchy;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			_parent?.kids.Remove(this);
			_parent = parent;
			parent?.kids.Add(this);
			if (worldPositionStays) {
				position = p;
				rotation = r;
				var ps = parent == null ? Vector3.one : parent.lossyScale;
				ls = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
			}
			if (go.asset) return;
			bool now = go.activeInHierarchy;
			if (!was && now) Engine.Activate(go);
			else if (was && !now) Engine.Deactivate(go);
		}

		public Transform root => _parent == null ? this : _parent.root;
		public int childCount => kids.Count;
		public Transform GetChild(int index) => kids[index];
		public IEnumerator GetEnumerator() => kids.ToList().GetEnumerator();
	}

	public sealed class RectTransform : Transform {
		RectTransform() { }
		public Vector2 sizeDelta { get; set; }
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// Size comes from sizeDelta alone, since this stub has no anchors; in Unity the rect size
		/// also adds the anchor span times the parent's size.
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
	}
}

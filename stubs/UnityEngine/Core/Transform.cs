// Stand-in for UnityEngine's Transform and RectTransform (Unity is not here): hierarchy, local and world placement.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform hP;
		internal List<Transform> hKids = new List<Transform>();
		internal Vector3 lp, ls = Vector3.one;
		internal Quaternion lr = Quaternion.identity;

		public Transform parent { get => hP; set => SetParent(value); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, hP)) return;
			bool was = hGo.activeInHierarchy;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (!(hP is null)) hP.hKids.RemoveAt(hP.hKids.FindIndex(k => ReferenceEquals(k, this)));
			hP = p;
			p?.hKids.Add(this);
			if (worldPositionStays) { position = wp; rotation = wr; localScale = p is null ? ws : Div(ws, p.lossyScale); }
			Host.Flip(hGo, was);
		}
		public Transform root { get { Transform t = this; while (!(t.hP is null)) t = t.hP; return t; } }
		public int childCount => hKids.Count;
		public Transform GetChild(int index) => hKids[index];
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string s in n.Split('/')) if ((t = t.hKids.FirstOrDefault(k => k.name == s)) is null) return null;
			return t;
		}
		public IEnumerator GetEnumerator() => hKids.ToArray().GetEnumerator();
		/// <summary>
		/// Root transforms report sibling index 0 and are left in place by SetSiblingIndex in this
		/// stub, unlike Unity, which orders them among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() => hP is null ? 0 : hP.hKids.FindIndex(k => ReferenceEquals(k, this));
		public void SetSiblingIndex(int i)
		{
			if (hP is null) return;
			List<Transform> l = hP.hKids;
			l.RemoveAt(GetSiblingIndex());
			l.Insert(Math.Clamp(i, 0, l.Count), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public void DetachChildren() { foreach (Transform k in hKids.ToArray()) k.SetParent(null); }
		public bool IsChildOf(Transform p) { for (Transform t = this; !(t is null); t = t.hP) if (ReferenceEquals(t, p)) return true; return false; }

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 position { get => hP is null ? lp : hP.TransformPoint(lp); set => lp = hP is null ? value : hP.InverseTransformPoint(value); }
		public Quaternion rotation { get => hP is null ? lr : hP.rotation * lr; set => lr = hP is null ? value : Quaternion.Inverse(hP.rotation) * value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => hP is null ? ls : Vector3.Scale(hP.lossyScale, ls);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
		public Matrix4x4 localToWorldMatrix { get { Matrix4x4 m = Matrix4x4.TRS(lp, lr, ls); return hP is null ? m : hP.localToWorldMatrix * m; } }
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 TransformPoint(Vector3 p) { Vector3 q = lp + lr * Vector3.Scale(ls, p); return hP is null ? q : hP.TransformPoint(q); }
		public Vector3 InverseTransformPoint(Vector3 p) { if (!(hP is null)) p = hP.InverseTransformPoint(p); return Div(Quaternion.Inverse(lr) * (p - lp), ls); }
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
		public Vector3 TransformVector(Vector3 v) => TransformPoint(v) - position;
		public Vector3 InverseTransformVector(Vector3 v) => InverseTransformPoint(position + v);
		public void Translate(Vector3 v) => position += TransformDirection(v);
		public void Rotate(Vector3 eulers) => lr = lr * Quaternion.Euler(eulers);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 p) => LookAt(p, Vector3.up);
		public void LookAt(Vector3 p, Vector3 worldUp) => rotation = Quaternion.LookRotation(p - position, worldUp);

		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		internal virtual void CopyFrom(Transform s) { lp = s.lp; lr = s.lr; ls = s.ls; }
	}

	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// Maps straight onto localPosition x and y, ignoring anchors and pivot, unlike Unity,
		/// which measures anchoredPosition from the anchor reference point.
		/// </summary>
		public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// Built from pivot and sizeDelta alone, unlike Unity, which also adds the parent's size
		/// scaled by anchorMax minus anchorMin, so stretched anchors give a different rect there.
		/// </summary>
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
		internal override void CopyFrom(Transform s)
		{
			base.CopyFrom(s);
			if (s is RectTransform r) { sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; }
		}
	}
}

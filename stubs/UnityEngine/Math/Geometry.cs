// Stand-in for UnityEngine's Bounds, Rect, Plane and Ray (Unity is not here): plain geometry with real math.
using System;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
		public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
		public Vector3 max { get => center + extents; set => SetMinMax(min, value); }
		public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
		public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
		public void Encapsulate(Bounds o) { Encapsulate(o.min); Encapsulate(o.max); }
		public void Expand(float amount) => extents += Vector3.one * (amount * 0.5f);
		public bool Contains(Vector3 p) { Vector3 a = min, b = max; return p.x >= a.x && p.y >= a.y && p.z >= a.z && p.x <= b.x && p.y <= b.y && p.z <= b.z; }
		public bool Intersects(Bounds o) { Vector3 a = min, b = max, c = o.min, d = o.max; return a.x <= d.x && b.x >= c.x && a.y <= d.y && b.y >= c.y && a.z <= d.z && b.z >= c.z; }
		public static bool operator ==(Bounds x, Bounds y) => x.center == y.center && x.extents == y.extents;
		public static bool operator !=(Bounds x, Bounds y) => !(x == y);
		public override bool Equals(object o) => o is Bounds b && center.Equals(b.center) && extents.Equals(b.extents);
		public override int GetHashCode() => HashCode.Combine(center, extents);
		public override string ToString() => "Center: " + center + ", Extents: " + extents;
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
		public Vector2 position { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
		public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
		public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);
		public Vector2 min => new Vector2(xMin, yMin);
		public Vector2 max => new Vector2(xMax, yMax);
		/// <summary>
		/// These sort the two edges, so a negative width still contains points; in Unity xMin is x,
		/// xMax is x plus width, and Contains then finds nothing.
		/// </summary>
		public float xMin => Math.Min(x, x + width);
		public float xMax => Math.Max(x, x + width);
		public float yMin => Math.Min(y, y + height);
		public float yMax => Math.Max(y, y + height);
		public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
		public bool Contains(Vector3 p) => Contains((Vector2)p);
	}

	public struct Ray
	{
		Vector3 o, d;
		public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
		public Vector3 origin { get => o; set => o = value; }
		public Vector3 direction { get => d; set => d = value.normalized; }
		public Vector3 GetPoint(float distance) => o + d * distance;
	}

	public struct Plane
	{
		Vector3 n;
		public float distance;
		public Plane(Vector3 inNormal, Vector3 inPoint) { n = inNormal.normalized; distance = -Vector3.Dot(n, inPoint); }
		public Plane(Vector3 inNormal, float d) { n = inNormal.normalized; distance = d; }
		public Vector3 normal { get => n; set => n = value; }
		public float GetDistanceToPoint(Vector3 p) => Vector3.Dot(n, p) + distance;
		public bool Raycast(Ray ray, out float enter)
		{
			float v = Vector3.Dot(ray.direction, n), nd = -Vector3.Dot(ray.origin, n) - distance;
			if (Mathf.Approximately(v, 0f)) { enter = 0f; return false; }
			enter = nd / v;
			return enter > 0f;
		}
	}
}

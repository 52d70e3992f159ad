using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Teltavex
{
	// Shared helpers: touch input, time formatting, the save formats of vectors and time spans,
	// and the bounds alignment used by the level editor handles.
	public static class Utils
	{
		public enum TouchState
		{
			unknown,
			none,
			touchBegin,
			touchMove,
			touchStationary,
			touchEnd
		}

		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		#region touch =====================================================================

		// Touch 'finger' if there is one; with no touch at all the mouse button of that index
		// stands in for it, as in the editor.
		public static TouchState getTouchState(int finger)
		{
			if (Input.touchCount > 0)
			{
				if (finger >= Input.touchCount) { return TouchState.none; }
				switch (Input.GetTouch(finger).phase)
				{
					case TouchPhase.Began: return TouchState.touchBegin;
					case TouchPhase.Moved: return TouchState.touchMove;
					case TouchPhase.Stationary: return TouchState.touchStationary;
					default: return TouchState.touchEnd;
				}
			}
			if (Input.GetMouseButtonDown(finger)) { return TouchState.touchBegin; }
			if (Input.GetMouseButtonUp(finger)) { return TouchState.touchEnd; }
			if (Input.GetMouseButton(finger)) { return TouchState.touchMove; }
			return TouchState.none;
		}

		public static Vector2 getTouchPositionVector2(int finger)
		{
			if (finger < Input.touchCount) { return Input.GetTouch(finger).position; }
			return Input.mousePosition;
		}

		// Screen density against the 160 dpi baseline; 1 when the density is unknown.
		public static float GetDPIratio()
		{
			return Screen.dpi > 0f ? Screen.dpi / 160f : 1f;
		}
		#endregion

		#region values ====================================================================

		public static Color SetAlpha(this Color color, float alpha)
		{
			color.a = alpha;
			return color;
		}

		// 75.256 s gives 1 min, 15 s, 25 hundredths (hundredths are cut, not rounded).
		public static void GetSplitedTime(float time, out int minutes, out int seconds, out int hundreds)
		{
			long total = (long)Math.Floor(Math.Max(0.0, time) * 100.0 + 0.001);
			minutes = (int)(total / 6000);
			seconds = (int)(total / 100 % 60);
			hundreds = (int)(total % 100);
		}

		public static float RoundFloat(float value, int decimals)
		{
			return (float)Math.Round(value, decimals, MidpointRounding.AwayFromZero);
		}

		public static bool IsInLayerMask(GameObject obj, LayerMask layerMask)
		{
			return (layerMask.value & (1 << obj.layer)) != 0;
		}
		#endregion

		#region save formats ==============================================================

		// "x,y,z" in invariant culture with the given decimals (a negative count keeps full
		// precision); StringToVector3 reads it back, with or without Unity's parentheses.
		public static string Vector3ToString(Vector3 v, int decimals)
		{
			return JoinFloats(decimals, v.x, v.y, v.z);
		}

		public static string QuaternionToString(Quaternion q, int decimals)
		{
			return JoinFloats(decimals, q.x, q.y, q.z, q.w);
		}

		public static Vector3 StringToVector3(string s)
		{
			float[] f = SplitFloats(s, 3);
			return new Vector3(f[0], f[1], f[2]);
		}

		public static Quaternion StringToQuaternion(string s)
		{
			float[] f = SplitFloats(s, 4);
			return new Quaternion(f[0], f[1], f[2], f[3]);
		}

		static string JoinFloats(int decimals, params float[] values)
		{
			string format = decimals < 0 ? "R" : "F" + decimals;
			string[] parts = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				parts[i] = values[i].ToString(format, inv);
			}
			return string.Join(",", parts);
		}

		static float[] SplitFloats(string s, int count)
		{
			string[] parts = s.Trim().Trim('(', ')').Split(',');
			if (parts.Length != count) { throw new FormatException("Expected " + count + " values: " + s); }
			float[] f = new float[count];
			for (int i = 0; i < count; i++)
			{
				f[i] = float.Parse(parts[i].Trim(), NumberStyles.Float, inv);
			}
			return f;
		}

		// Time spans as "[d.]hh:mm:ss[.fffffff]" (TimeSpan's invariant "c" format): no ';' or '|',
		// so they fit inside the notification save strings.
		public static string EncodeTimeSpan(TimeSpan timeSpan)
		{
			return timeSpan.ToString("c", inv);
		}

		public static bool DecodeTimeSpan(string encoded, out TimeSpan timeSpan)
		{
			timeSpan = TimeSpan.Zero;
			if (string.IsNullOrEmpty(encoded)) { return false; }
			return TimeSpan.TryParse(encoded.Trim(), inv, out timeSpan);
		}

		public static string EncodeTimeSpanList(List<TimeSpan> timeSpanList, char separator)
		{
			if (timeSpanList == null) { return ""; }
			string[] parts = new string[timeSpanList.Count];
			for (int i = 0; i < parts.Length; i++)
			{
				parts[i] = EncodeTimeSpan(timeSpanList[i]);
			}
			return string.Join(separator.ToString(), parts);
		}

		// An empty string is an empty list; any bad entry fails the whole list (null).
		public static bool DecodeTimeSpanList(string encoded, out List<TimeSpan> timeSpanList, char separator)
		{
			timeSpanList = new List<TimeSpan>();
			if (encoded == null) { timeSpanList = null; return false; }
			if (encoded.Length == 0) { return true; }
			foreach (string part in encoded.Split(separator))
			{
				TimeSpan t;
				if (!DecodeTimeSpan(part, out t)) { timeSpanList = null; return false; }
				timeSpanList.Add(t);
			}
			return true;
		}
		#endregion

		#region bounds ====================================================================

		public static bool AreEqualBounds(Bounds a, Bounds b)
		{
			return a.center == b.center && a.extents == b.extents;
		}

		public static Bounds CopyOfBounds(Bounds b)
		{
			return new Bounds(b.center, b.size);
		}

		// Each GetPositionAlign* returns where the centre of 'own' goes so that it lines up with
		// 'parent' on one axis (the other axes keep own's centre). Left is the low side, right the
		// high side; Out places it just beside the parent, In just inside.
		public static Vector3 GetPositionAlignXLeftOut(Bounds own, Bounds parent) { return Align(own, parent, Vector3.right, -1, 1); }
		public static Vector3 GetPositionAlignXLeftIn(Bounds own, Bounds parent) { return Align(own, parent, Vector3.right, -1, -1); }
		public static Vector3 GetPositionAlignXCenter(Bounds own, Bounds parent) { return Align(own, parent, Vector3.right, 0, 0); }
		public static Vector3 GetPositionAlignXRightIn(Bounds own, Bounds parent) { return Align(own, parent, Vector3.right, 1, -1); }
		public static Vector3 GetPositionAlignXRightOut(Bounds own, Bounds parent) { return Align(own, parent, Vector3.right, 1, 1); }
		public static Vector3 GetPositionAlignYLeftOut(Bounds own, Bounds parent) { return Align(own, parent, Vector3.up, -1, 1); }
		public static Vector3 GetPositionAlignYLeftIn(Bounds own, Bounds parent) { return Align(own, parent, Vector3.up, -1, -1); }
		public static Vector3 GetPositionAlignYCenter(Bounds own, Bounds parent) { return Align(own, parent, Vector3.up, 0, 0); }
		public static Vector3 GetPositionAlignYRightIn(Bounds own, Bounds parent) { return Align(own, parent, Vector3.up, 1, -1); }
		public static Vector3 GetPositionAlignYRightOut(Bounds own, Bounds parent) { return Align(own, parent, Vector3.up, 1, 1); }
		public static Vector3 GetPositionAlignZLeftOut(Bounds own, Bounds parent) { return Align(own, parent, Vector3.forward, -1, 1); }
		public static Vector3 GetPositionAlignZLeftIn(Bounds own, Bounds parent) { return Align(own, parent, Vector3.forward, -1, -1); }
		public static Vector3 GetPositionAlignZCenter(Bounds own, Bounds parent) { return Align(own, parent, Vector3.forward, 0, 0); }
		public static Vector3 GetPositionAlignZRightIn(Bounds own, Bounds parent) { return Align(own, parent, Vector3.forward, 1, -1); }
		public static Vector3 GetPositionAlignZRightOut(Bounds own, Bounds parent) { return Align(own, parent, Vector3.forward, 1, 1); }

		// side: -1 low face, 0 centre, 1 high face of parent; offset 1 puts own outside that face,
		// -1 inside it.
		static Vector3 Align(Bounds own, Bounds parent, Vector3 axis, int side, int offset)
		{
			float target = Vector3.Dot(parent.center, axis) + side * Vector3.Dot(parent.extents, axis) + side * offset * Vector3.Dot(own.extents, axis);
			return own.center + axis * (target - Vector3.Dot(own.center, axis));
		}
		#endregion
	}
}

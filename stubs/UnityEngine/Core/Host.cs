// Stand-in for UnityEngine's player loop (Unity is not here): a virtual clock that drives messages, coroutines, Invoke and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Time
	{
		internal static double t, ut;
		internal static float delta;
		internal static bool inFixed;
		public static float time => (float)t;
		public static float deltaTime => inFixed ? fixedDeltaTime : delta;
		public static float unscaledTime => (float)ut;
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// Reads the virtual unscaled clock that Host.Frame advances, so it equals unscaledTime,
		/// where Unity gives the wall-clock time since startup.
		/// </summary>
		public static float realtimeSinceStartup => (float)ut;
		/// <summary>
		/// Always equals time because no scene is ever loaded here; Unity counts from the most
		/// recent scene load.
		/// </summary>
		public static float timeSinceLevelLoad => (float)t;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float captureDeltaTime { get; set; }
		public static int frameCount { get; internal set; }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal float s; public WaitForSeconds(float seconds) { s = seconds; } }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double until = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			// Waits on the same virtual unscaled clock, so a real-time wait passes only as frames
			// run, unlike Unity's wall-clock wait.
			get { if (until < 0) until = Time.ut + waitTime; if (Time.ut < until - 1e-6) return true; until = -1; return false; }
		}
	}
	public class AsyncOperation : YieldInstruction
	{
		readonly int f = Time.frameCount;
		/// <summary>
		/// Counts as done from the frame after the operation was made, and progress jumps from 0 to
		/// 1; Unity finishes when the background work does and reports partial progress meanwhile.
		/// </summary>
		public bool isDone => Time.frameCount > f;
		public float progress => isDone ? 1f : 0f;
	}
	public class ResourceRequest : AsyncOperation { internal Object a; public Object asset => a; }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m;
		internal IEnumerator hRoot;
		internal string hName;
		internal Stack<IEnumerator> st = new Stack<IEnumerator>();
		internal object w;
		internal int f;
		internal double until;
		internal bool done;

		internal void Step()
		{
			while (!done)
			{
				IEnumerator e = st.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { Debug.LogException(x); Finish(); return; }
				if (done) return;
				if (!more) { st.Pop(); if (st.Count == 0) { Finish(); return; } continue; }
				object y = e.Current;
				if (y is IEnumerator n) { st.Push(n); continue; }
				if (y is Coroutine k && k.done) continue;
				w = y;
				f = Time.frameCount;
				if (y is WaitForSeconds s) until = Time.t + s.s;
				return;
			}
		}
		internal void Finish()
		{
			done = true;
			foreach (Coroutine p in Host.cos.ToArray()) if (!p.done && p.w == this) p.Step();
		}
		internal bool Ready(int ph) => w switch
		{
			WaitForEndOfFrame _ => ph == 1,
			WaitForFixedUpdate _ => ph == 2,
			_ when ph != 0 => false,
			Coroutine k => k.done,
			AsyncOperation a => a.isDone,
			_ => f < Time.frameCount && (!(w is WaitForSeconds) || Time.t >= until - 1e-6)
		};
	}

	public static class Host
	{
		internal static List<GameObject> objs = new List<GameObject>();
		internal static List<MonoBehaviour> behs = new List<MonoBehaviour>();
		internal static List<Coroutine> cos = new List<Coroutine>();
		internal static List<Inv> invokes = new List<Inv>();
		internal static List<(Object o, double t)> doomed = new List<(Object, double)>();
		internal class Inv { internal MonoBehaviour m; internal string n; internal double t; internal float r; }
		static double fixAcc;
		// Runs on each physics step after the bodies move, where the engine sends the Stay messages of lasting contacts.
		public static Action fixedStep;
		static readonly Dictionary<(Type, string, Type), (MethodInfo, bool)> methods = new Dictionary<(Type, string, Type), (MethodInfo, bool)>();
		static readonly Dictionary<Type, bool> editTypes = new Dictionary<Type, bool>();
		static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
		static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

		public static void Reset()
		{
			foreach (GameObject g in objs.ToArray()) if (!g.hDead && g.transform.hP is null) Kill(g);
			objs.Clear(); behs.Clear(); cos.Clear(); invokes.Clear(); doomed.Clear();
			Time.t = Time.ut = fixAcc = 0; Time.delta = 0; Time.frameCount = 0; Time.unscaledDeltaTime = 0;
			Time.timeScale = 1; Time.fixedDeltaTime = 0.02f; Time.captureDeltaTime = 0;
			Resources.reg.Clear(); Input.Clear(); WWW.served.Clear();
			Application.lastOpenedURL = null; Application.quitRequested = false;
		}

		public static void Frame()
		{
			// Every frame lasts captureDeltaTime when that is above zero and 1/60 s otherwise,
			// where Unity without a capture time uses the real time since the last frame.
			float dt = Time.captureDeltaTime > 0 ? Time.captureDeltaTime : 1f / 60;
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.ut += dt;
			Time.delta = dt * Time.timeScale;
			Time.t += Time.delta;
			Starts();
			fixAcc += Time.delta;
			while (Time.fixedDeltaTime > 0 && fixAcc >= Time.fixedDeltaTime - 1e-6)
			{
				fixAcc -= Time.fixedDeltaTime;
				Time.inFixed = true;
				Each("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				fixedStep?.Invoke();
				Time.inFixed = false;
				Resume(2);
			}
			Starts();
			Each("Update");
			Resume(0);
			foreach (Inv i in invokes.ToArray())
			{
				if (Time.t < i.t - 1e-6 || !invokes.Contains(i)) continue;
				if (i.r > 0) i.t += i.r; else invokes.Remove(i);
				Call(i.m, Find(i.m.GetType(), i.n, null), null);
			}
			Each("LateUpdate");
			Resume(1);
			var now = doomed.Where(d => Time.t >= d.t - 1e-6).ToList();
			doomed.RemoveAll(d => Time.t >= d.t - 1e-6);
			foreach (var d in now) Kill(d.o);
			objs.RemoveAll(g => g.hDead);
			behs.RemoveAll(b => b.hDead);
			Input.EndFrame();
		}

		public static void Run(float seconds)
		{
			double end = Time.ut + seconds;
			while (Time.ut < end - 1e-6) Frame();
		}

		public static void SetPaused(bool paused) => Broadcast("OnApplicationPause", paused);

		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
			foreach (GameObject g in objs.ToArray()) if (!g.hDead && g.transform.hP is null) Kill(g);
		}

		static void Broadcast(string msg, object arg)
		{
			foreach (MonoBehaviour m in behs.ToArray()) if (m.hAwoke && !m.hDead && Allowed(m) && m.hGo.activeInHierarchy) Send(m, msg, arg);
		}

		static void Starts()
		{
			foreach (MonoBehaviour m in behs.ToArray())
			{
				if (m.hDead || !Allowed(m)) continue;
				if (!m.hAwoke) On(m);
				if (m.hOn && !m.hStarted) { m.hStarted = true; Send(m, "Start", null); }
			}
		}

		static void Each(string msg)
		{
			foreach (MonoBehaviour m in behs.ToArray()) if (m.hOn && m.hStarted && !m.hDead && Allowed(m)) Send(m, msg, null);
		}

		static void Resume(int ph)
		{
			foreach (Coroutine c in cos.ToArray()) if (!c.done && c.Ready(ph)) c.Step();
			cos.RemoveAll(c => c.done);
		}

		internal static bool Allowed(MonoBehaviour m)
		{
			if (Application.isPlaying) return true;
			Type t = m.GetType();
			if (!editTypes.TryGetValue(t, out bool r)) editTypes[t] = r = t.IsDefined(typeof(ExecuteInEditMode), true);
			return r;
		}

		internal static void On(MonoBehaviour m)
		{
			if (m.hDead || !Allowed(m) || !m.hGo.activeInHierarchy) return;
			if (!m.hAwoke) { m.hAwoke = true; Send(m, "Awake", null); if (m.hDead || !m.hGo.activeInHierarchy) return; }
			if (m.hEn && !m.hOn) { m.hOn = true; Send(m, "OnEnable", null); }
		}

		internal static void Off(MonoBehaviour m, bool stop)
		{
			if (m.hOn) { m.hOn = false; if (Allowed(m)) Send(m, "OnDisable", null); }
			if (stop) StopCo(m, c => true);
		}

		internal static void Flip(GameObject g, bool was)
		{
			if (g.activeInHierarchy != was) Walk(g, !was);
		}

		static void Walk(GameObject g, bool on)
		{
			foreach (Component c in g.hComps.ToArray()) if (c is MonoBehaviour m) { if (on) On(m); else Off(m, true); }
			foreach (Transform k in g.transform.hKids.ToArray()) if (k.hGo.hAct) Walk(k.hGo, on);
		}

		internal static (MethodInfo, bool) Find(Type t, string n, object a)
		{
			var key = (t, n, a?.GetType());
			if (!methods.TryGetValue(key, out var r))
			{
				var ms = new List<MethodInfo>();
				for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
					ms.AddRange(b.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(x => x.Name == n));
				MethodInfo mi = ms.FirstOrDefault(x => Fits(x, a, a != null)) ?? ms.FirstOrDefault(x => Fits(x, a, a == null));
				methods[key] = r = (mi, mi != null && mi.GetParameters().Length == 1);
			}
			return r;
		}

		static bool Fits(MethodInfo x, object a, bool one)
		{
			ParameterInfo[] p = x.GetParameters();
			return one ? p.Length == 1 && (a == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(a)) : p.Length == 0;
		}

		internal static object Call(MonoBehaviour m, (MethodInfo mi, bool arg) f, object a, bool co = true)
		{
			if (f.mi == null) return null;
			try
			{
				object r = f.mi.Invoke(m, f.arg ? new[] { a } : null);
				if (co && r is IEnumerator e) StartCo(m, e, null);
				return r;
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		static bool Send(MonoBehaviour m, string n, object a)
		{
			var f = Find(m.GetType(), n, a);
			Call(m, f, a);
			return f.Item1 != null;
		}

		internal static bool Message(GameObject g, string n, object a)
		{
			bool any = false;
			if (!g.activeInHierarchy) return false;
			foreach (Component c in g.hComps.ToArray()) if (c is MonoBehaviour m && !m.hDead) any |= Send(m, n, a);
			return any;
		}

		internal static Coroutine StartCo(MonoBehaviour m, IEnumerator e, string n)
		{
			if (e == null) return null;
			if (!m.hGo.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + m.name + "' is inactive!"); return null; }
			var c = new Coroutine { m = m, hRoot = e, hName = n };
			c.st.Push(e);
			cos.Add(c);
			c.Step();
			return c;
		}

		internal static void StopCo(MonoBehaviour m, Func<Coroutine, bool> f)
		{
			foreach (Coroutine c in cos) if (ReferenceEquals(c.m, m) && !c.done && f(c)) c.done = true;
		}

		internal static void Kill(Object o)
		{
			if (!o) return;
			if (o is GameObject g)
			{
				if (g.activeInHierarchy) Walk(g, false);
				var all = new List<GameObject>();
				Tree(g, all);
				foreach (GameObject x in all) foreach (Component c in x.hComps.ToArray()) if (c is MonoBehaviour m) Gone(m);
				foreach (GameObject x in all) { x.hDead = true; foreach (Component c in x.hComps) c.hDead = true; }
				Transform t = g.transform, p = t.hP;
				if (!(p is null)) { p.hKids.RemoveAt(p.hKids.FindIndex(k => ReferenceEquals(k, t))); t.hP = null; }
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour m) { Off(m, true); Gone(m); }
				c.hDead = true;
				c.hGo.hComps.RemoveAt(c.hGo.hComps.FindIndex(k => ReferenceEquals(k, c)));
			}
			else o.hDead = true;
		}

		static void Gone(MonoBehaviour m)
		{
			StopCo(m, c => true);
			invokes.RemoveAll(i => ReferenceEquals(i.m, m));
			if (m.hAwoke && Allowed(m)) Send(m, "OnDestroy", null);
		}

		static void Tree(GameObject g, List<GameObject> l)
		{
			l.Add(g);
			foreach (Transform k in g.transform.hKids) Tree(k.hGo, l);
		}

		internal static void MakeAsset(GameObject g)
		{
			g.SetActive(false);
			g.hScene = false;
			g.hAct = true;
		}

		internal static Object Clone(Object o, Transform parent, bool world, Vector3? pos, Quaternion? rot)
		{
			if (!o) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			if (!(o is GameObject) && !(o is Component))
			{
				var n = (Object)RuntimeHelpers.GetUninitializedObject(o.GetType());
				Copy(o, n, map);
				n.hId = ++Object.hLastId;
				n.name = o.name + "(Clone)";
				return n;
			}
			GameObject src = o as GameObject ?? ((Component)o).hGo;
			var pairs = new List<(Component, Component)>();
			GameObject root = Dup(src, parent, map, pairs);
			root.hAct = false;
			root.name = src.name + "(Clone)";
			foreach (var (s, d) in pairs) Copy(s, d, map);
			Transform rt = root.transform;
			if (world || parent is null) { rt.position = src.transform.position; rt.rotation = src.transform.rotation; }
			if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
			root.SetActive(src.hAct);
			return map[o];
		}

		static GameObject Dup(GameObject s, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, isStatic = s.isStatic, hAct = s.hAct };
			if (s.transform is RectTransform) g.MakeRect();
			Transform t = g.transform;
			map[s] = g;
			map[s.transform] = t;
			t.CopyFrom(s.transform);
			if (!(parent is null)) { t.hP = parent; parent.hKids.Add(t); }
			foreach (Component c in s.hComps.Skip(1))
			{
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.hGo = g;
				if (n is Behaviour b) b.hEn = ((Behaviour)c).hEn;
				g.hComps.Add(n);
				if (n is MonoBehaviour m) behs.Add(m);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform k in s.transform.hKids) Dup(k.hGo, t, map, pairs);
			return g;
		}

		static FieldInfo[] Fields(Type t)
		{
			if (!fields.TryGetValue(t, out FieldInfo[] r))
			{
				var l = new List<FieldInfo>();
				for (Type b = t; b != null && !coreTypes.Contains(b); b = b.BaseType)
					l.AddRange(b.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !typeof(Delegate).IsAssignableFrom(f.FieldType)));
				fields[t] = r = l.ToArray();
			}
			return r;
		}

		static void Copy(object s, object d, Dictionary<Object, Object> map, int depth = 0)
		{
			// Copies every instance field below the engine base types, private and unmarked ones
			// included, where Unity's Instantiate clones only serialized fields and leaves the
			// rest at their initial values.
			foreach (FieldInfo f in Fields(s.GetType())) f.SetValue(d, Val(f.GetValue(s), map, depth));
		}

		static object Val(object v, Dictionary<Object, Object> map, int depth)
		{
			switch (v)
			{
				case null: return null;
				case Object u: return map.TryGetValue(u, out Object r) ? r : u;
				case Array a:
					var b = (Array)a.Clone();
					if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType) for (int i = 0; i < b.Length; i++) b.SetValue(Val(a.GetValue(i), map, depth), i);
					return b;
				case IList l when l.GetType().IsGenericType && l.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var n = (IList)Activator.CreateInstance(l.GetType());
					foreach (object x in l) n.Add(Val(x, map, depth));
					return n;
			}
			Type t = v.GetType();
			if (depth > 8 || !t.IsClass || t == typeof(string) || !t.IsDefined(typeof(SerializableAttribute), false)) return v;
			object c = RuntimeHelpers.GetUninitializedObject(t);
			Copy(v, c, map, depth + 1);
			return c;
		}
	}
}

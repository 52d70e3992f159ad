// Typed commands that stand in for the player's fingers and the device: each runs against the scene and returns what it prints.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Play
{
	public static class Commands
	{
		/// <summary>
		/// Set by the "quit" command and never cleared here; the caller checks it after each line.
		/// </summary>
		public static bool quit;
		static readonly CultureInfo ci = CultureInfo.InvariantCulture;

		public static string Run(string line)
		{
			// A quoted run becomes one word without its quotes, otherwise any run of non-spaces:
			// click "Level Finish/Gate" Open gives [click, Level Finish/Gate, Open].
			string[] a = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
			if (a.Length == 0 || a[0].StartsWith("#")) return "";
			// A missing word throws IndexOutOfRangeException and a bad number throws
			// FormatException; both end up as "error: " text below.
			try
			{
				switch (a[0])
				{
					case "wait": Host.Run(F(a[1])); return "";
					case "frame": Host.Frame(); return "";
					// One frame each for Began and Ended at the same point, with no Moved step.
					case "tap": Touches(V(a, 1), V(a, 1), 1); return "";
					case "swipe": Touches(V(a, 1), V(a, 3), 6); return "";
					case "click": return Click(Find(a[1]), a[2], a.Length > 3 ? a[3] : null);
					case "contact": return Contact(Find(a[1]));
					case "leave": return Contact(Find(a[1]), "Exit");
					case "key":
						if (a[1] != "escape") return "unknown key " + a[1];
						// Escape is held for one frame and released on the next.
						Input.SetKey(KeyCode.Escape, true); Host.Frame(); Input.SetKey(KeyCode.Escape, false); Host.Frame();
						return "";
					case "background": Host.SetPaused(true); return "";
					case "foreground": Host.SetPaused(false); return "";
					case "serve": WWW.Serve(a[1], File.ReadAllBytes(a[2])); return "";
					case "show": return Show();
					// "hidden" and "no collider" appear only when the component exists and is
					// disabled; a missing component adds nothing.
					case "where": { Transform w = Find(a[1]).transform; return w.name + " at " + P(w.position) + " turned " + P(w.eulerAngles) + (w.GetComponent<Renderer>()?.enabled == false ? ", hidden" : "") + (w.GetComponent<Collider>()?.enabled == false ? ", no collider" : ""); }
					// With no argument only root objects are listed; with one, the named object
					// and everything under it.
					case "list": return string.Join("\n", All().Where(t => a.Length < 2 ? t.parent == null : t.IsChildOf(Find(a[1]).transform)).Select(Path));
					// The handle is found by its own name or by the name of the object it drives.
					case "move": Handle(a[1]).transform.position = new Vector3(F(a[2]), F(a[3]), F(a[4])); Host.Frame(); return "";
					case "scale": Handle(a[1]).transform.localScale = new Vector3(F(a[2]), F(a[3]), F(a[4])); Host.Frame(); return "";
					case "quit": Host.Quit(); quit = true; return "";
				}
				return "unknown command: " + a[0];
			}
			catch (Exception e)
			{
				// Methods called through reflection in Click throw wrapped exceptions; unwrapping
				// keeps the method's own message.
				if (e is TargetInvocationException t) e = t.InnerException;
				return "error: " + e.Message;
			}
		}

		/// <summary>
		/// Invariant culture, so "1.5" parses the same on any machine.
		/// </summary>
		static float F(string s) => float.Parse(s, ci);
		static Vector2 V(string[] a, int i) => new Vector2(F(a[i]), F(a[i + 1]));

		// One finger down at p, moving to q over the given frames, then lifted.
		static void Touches(Vector2 p, Vector2 q, int frames)
		{
			Set(p, p, TouchPhase.Began);
			// For swipe (6 frames) there are five Moved steps, each covering a fifth of the way:
			// fractions 0 to 0.2, then on up to 0.8 to 1. With 1 frame the loop never runs, so
			// frames - 1 is never a divisor of zero.
			for (int i = 1; i < frames; i++) Set(Vector2.Lerp(p, q, (float)(i - 1) / (frames - 1)), Vector2.Lerp(p, q, (float)i / (frames - 1)), TouchPhase.Moved);
			Set(q, q, TouchPhase.Ended);
			Host.Frame();
		}

		static void Set(Vector2 from, Vector2 to, TouchPhase ph)
		{
			// Each call replaces all touches with this single one and advances one frame.
			Input.SetTouches(new Touch { position = to, deltaPosition = to - from, phase = ph, tapCount = 1 });
			Host.Frame();
		}

		static IEnumerable<Transform> All() => Object.FindObjectsOfType<Transform>();

		static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

		// An active object by name, or by the end of its path ("Level Finish/Gate").
		public static GameObject Find(string name)
		{
			// An exact name beats a path ending. The leading "/" keeps "Gate" from matching
			// "BigGate".
			Transform t = All().FirstOrDefault(x => x.name == name) ?? All().FirstOrDefault(x => ("/" + Path(x)).EndsWith("/" + name));
			if (t == null) throw new Exception("no active object " + name);
			return t.gameObject;
		}

		// What a button's wiring does: METHOD on the component of OBJECT (or else of its nearest
		// ancestor) that has it, with ARG (or the parameter's default, or the object's own component for
		// a parameter such as a Button).
		public static string Click(GameObject g, string method, string arg)
		{
			// Searches from g up through its parents. The first method of that name whose
			// parameters fit wins. For Play(int level, bool x = false) with arg "3", v starts as
			// [null, false] and v[0] becomes 3.
			for (Transform o = g.transform; o != null; o = o.parent)
			foreach (Component c in o.GetComponents<MonoBehaviour>())
				foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(x => x.Name == method))
				{
					ParameterInfo[] p = m.GetParameters();
					if (p.Length > 1 && !p.Skip(1).All(x => x.HasDefaultValue) || p.Length == 0 && arg != null) continue;
					object[] v = p.Select(x => x.HasDefaultValue ? x.DefaultValue : null).ToArray();
					// The first parameter keeps its default only when no arg was given and it has
					// one.
					if (p.Length > 0 && !(arg == null && p[0].HasDefaultValue)) v[0] = Arg(p[0].ParameterType, arg, g);
					object r = m.Invoke(c, v);
					// A returned IEnumerator is run as a coroutine on the same component.
					if (r is IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
					return "";
				}
			return "no method " + method + " on " + g.name;
		}

		static object Arg(Type t, string s, GameObject g)
		{
			// For a component parameter with no arg, the clicked object's own component of that
			// type is passed, which may be null.
			if (typeof(Component).IsAssignableFrom(t) && s == null) return g.GetComponent(t);
			if (t.IsEnum) return Enum.Parse(t, s, true);
			if (t == typeof(string)) return s;
			return Convert.ChangeType(s, t, ci);
		}

		/// <summary>
		/// Objects the ball touches and has not left; a repeated Enter adds nothing new.
		/// </summary>
		static readonly HashSet<GameObject> staying = new HashSet<GameObject>();

		// The ball touches g (or leaves it, with phase "Exit"): a trigger hears OnTriggerEnter(ball's
		// collider), a solid part OnCollisionEnter; the ball hears the same from its side. Until it
		// leaves, both hear Stay on each physics step.
		public static string Contact(GameObject g, string phase = "Enter")
		{
			// Any phase other than "Enter" removes g, but that phase is still sent.
			if (phase == "Enter") staying.Add(g); else staying.Remove(g);
			Send(g, phase);
			Host.Frame();
			return "";
		}

		// The host's physics-step hook: Stay to each object that the ball touches and has not left.
		public static void Stay()
		{
			// Destroyed objects test false and are dropped; the copy lets a handler change the set
			// while it is being walked.
			staying.RemoveWhere(x => !x);
			foreach (GameObject s in staying.ToArray()) Send(s, "Stay");
		}

		static void Send(GameObject g, string phase)
		{
			GameObject ball = BallBehaviour.GetInstance().gameObject;
			Collider c = g.GetComponent<Collider>();
			// A solid part, or one with no collider at all, gets collision messages.
			if (c != null && c.isTrigger)
			{
				g.SendMessage("OnTrigger" + phase, ball.GetComponent<Collider>(), SendMessageOptions.DontRequireReceiver);
				ball.SendMessage("OnTrigger" + phase, c, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				g.SendMessage("OnCollision" + phase, new Collision(ball), SendMessageOptions.DontRequireReceiver);
				ball.SendMessage("OnCollision" + phase, new Collision(g), SendMessageOptions.DontRequireReceiver);
			}
		}

		static RemoteControl Handle(string name) =>
			Object.FindObjectsOfType<RemoteControl>().FirstOrDefault(r => r.name == name || r.controller != null && r.controller.name == name) ?? throw new Exception("no handle " + name);

		/// <summary>
		/// At most two decimals with trailing zeros dropped: 1.50 prints "1.5", 2 prints "2".
		/// </summary>
		static string P(Vector3 v) => v.x.ToString("0.##", ci) + " " + v.y.ToString("0.##", ci) + " " + v.z.ToString("0.##", ci);

		// A dialog as show lists it: a Dialog* class or a plain GenericDialog.
		public static bool IsDialog(GenericDialog d) => d.GetType().Name.StartsWith("Dialog") || d.GetType() == typeof(GenericDialog);

		public static string Show()
		{
			var s = new StringBuilder();
			// Outside play mode only the handles are reported, with the objects they drive.
			if (!Application.isPlaying)
			{
				foreach (RemoteControl r in Object.FindObjectsOfType<RemoteControl>())
					s.AppendLine("handle \"" + r.name + "\" at " + P(r.transform.position) + " scale " + P(r.transform.localScale) + (r.controller != null ? " -> " + r.controller.name + " at " + P(r.controller.transform.position) + " scale " + P(r.controller.transform.localScale) : ""));
				return s.Append("handles: " + Object.FindObjectsOfType<RemoteControl>().Length).ToString();
			}
			s.Append("app " + Globals.appState + ", game " + Game.gameState + ", level " + Game.currentLevelNumber + ", time " + Game.levelTime.ToString("0.00", ci));
			s.Append(", lives " + Economy.lives + ", points " + Economy.totalPoints + ", wildcards " + Economy.wildcards);
			if (Globals.appState == AppState.game && BallBehaviour.GetInstance() is BallBehaviour b) s.Append(", ball at " + P(b.transform.position));
			// && binds tighter than ||, so alpha > 0 applies only to the notifications button and
			// the lives display. Sorting on false before true puts DisplayAllLives first.
			foreach (GenericDialog d in Object.FindObjectsOfType<GenericDialog>().Where(d => IsDialog(d) || d.name.StartsWith("bubble") || (d is ButtonNotifications || d is DisplayAllLives) && d.alpha > 0).OrderBy(d => !(d is DisplayAllLives)))
			{
				s.Append("\ndialog " + d.GetType().Name + " (" + d.name + ")");
				// The star count is the number of titlePoints images tinted white.
				if (d.GetType().GetField("titlePoints")?.GetValue(d) is Image[] stars) s.Append(" stars " + stars.Count(x => x.color == Color.white));
				foreach (Text t in d.GetComponentsInChildren<Text>()) if (t.enabled && !string.IsNullOrEmpty(t.text)) s.Append(" | " + t.name + ": " + t.text);
			}
			return s.ToString();
		}
	}
}

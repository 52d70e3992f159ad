// Stand-in for UnityEngine's object model (Unity is not here): Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public class Object
	{
		internal static int hLastId;
		internal int hId = ++hLastId;
		internal bool hDead;
		string hName = "";
		public virtual string name { get => hName; set => hName = value; }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => hId;
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && hDead);
		public override int GetHashCode() => hId;
		public static implicit operator bool(Object o) => !(o is null) && !o.hDead;
		public static bool operator ==(Object a, Object b) { bool x = !a, y = !b; return x || y ? x && y : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static void Destroy(Object o) => Destroy(o, 0f);
		public static void Destroy(Object o, float t) { if (!Application.isPlaying) Debug.LogError("Destroy may not be called from edit mode! Use DestroyImmediate instead."); else if (o) Host.doomed.Add((o, Time.t + t)); }
		public static void DestroyImmediate(Object o) => Host.Kill(o);
		/// <summary>
		/// allowDestroyingAssets is ignored; Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object o, bool allowDestroyingAssets) => Host.Kill(o);
		/// <summary>
		/// Does nothing here; Unity moves the object's root into a scene that survives scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object o) { }
		public static Object Instantiate(Object original) => Host.Clone(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Host.Clone(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Host.Clone(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Host.Clone(original, null, false, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Host.Clone(original, parent, false, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);
		public static Object[] FindObjectsOfType(Type t) => Host.objs.Where(g => !g.hDead && g.activeInHierarchy).SelectMany(g => g.hComps.Cast<Object>().Prepend(g)).Where(t.IsInstanceOfType).ToArray();
		public static Object FindObjectOfType(Type t) => FindObjectsOfType(t).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
	}

	public sealed class GameObject : Object
	{
		internal List<Component> hComps = new List<Component>();
		internal bool hAct = true, hScene = true;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public GameObject() : this("New Game Object") { }
		public GameObject(string name) { this.name = name; hComps.Add(new Transform { hGo = this }); Host.objs.Add(this); }
		public GameObject(string name, params Type[] components) : this(name) { foreach (Type t in components) AddComponent(t); }
		public Transform transform => (Transform)hComps[0];
		public GameObject gameObject => this;
		public bool activeSelf => hAct;
		public bool activeInHierarchy { get { for (Transform t = transform; ; t = t.hP) { if (!t.hGo.hAct) return false; if (t.hP is null) return t.hGo.hScene; } } }
		public void SetActive(bool value) { if (hAct == value) return; bool was = activeInHierarchy; hAct = value; Host.Flip(this, was); }
		public bool CompareTag(string t) => tag == t;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t)
		{
			if (typeof(Transform).IsAssignableFrom(t)) { if (t == typeof(RectTransform)) MakeRect(); return transform; }
			var c = (Component)Activator.CreateInstance(t, true);
			c.hGo = this;
			hComps.Add(c);
			if (c is MonoBehaviour m) { Host.behs.Add(m); Host.On(m); }
			return c;
		}
		internal void MakeRect()
		{
			Transform o = transform;
			if (o is RectTransform) return;
			var r = new RectTransform { hGo = this, lp = o.lp, lr = o.lr, ls = o.ls, hP = o.hP, hKids = o.hKids };
			if (!(o.hP is null)) o.hP.hKids[o.hP.hKids.FindIndex(k => ReferenceEquals(k, o))] = r;
			foreach (Transform k in r.hKids) k.hP = r;
			hComps[0] = r;
			o.hDead = true;
		}

		public T GetComponent<T>() { foreach (Component c in hComps) if (c is T r) return r; return default; }
		public Component GetComponent(Type t) => hComps.FirstOrDefault(t.IsInstanceOfType);
		public Component GetComponent(string type) => hComps.FirstOrDefault(c => c.GetType().Name == type || c.GetType().FullName == type);
		public T[] GetComponents<T>() => hComps.OfType<T>().ToArray();
		public Component[] GetComponents(Type t) => hComps.Where(t.IsInstanceOfType).ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(this, includeInactive, l); return l.ToArray(); }
		static void Collect<T>(GameObject g, bool all, List<T> l)
		{
			if (!all && !g.activeInHierarchy) return;
			l.AddRange(g.hComps.OfType<T>());
			foreach (Transform k in g.transform.hKids) Collect(k.hGo, all, l);
		}
		public T GetComponentInParent<T>() { for (Transform t = transform; !(t is null); t = t.hP) { T r = t.hGo.GetComponent<T>(); if (r != null) return r; } return default; }

		/// <summary>
		/// Compares whole names only; Unity also takes a name containing '/' as a path down the
		/// hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Host.objs.FirstOrDefault(g => !g.hDead && g.name == name && g.activeInHierarchy);

		// A unit cube (every type gives the cube) with its renderer and box collider, as Unity makes it.
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var g = new GameObject(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
			var m = new Mesh { name = type.ToString() };
			m.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f)).ToArray();
			m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
			g.GetComponent<MeshFilter>().sharedMesh = m;
			return g;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// A missing receiver goes to Debug.Log here, where Unity logs it as an error;
			// SendMessageUpwards does the same.
			if (!Host.Message(this, methodName, value) && options == SendMessageOptions.RequireReceiver) Debug.Log("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) => SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (Transform t = transform; !(t is null); t = t.hP) any |= Host.Message(t.hGo, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.Log("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		internal GameObject hGo;
		public GameObject gameObject => hGo;
		public Transform transform => hGo.transform;
		public override string name { get => hGo.name; set => hGo.name = value; }
		public string tag { get => hGo.tag; set => hGo.tag = value; }
		public bool CompareTag(string t) => hGo.tag == t;
		public T GetComponent<T>() => hGo.GetComponent<T>();
		public Component GetComponent(Type t) => hGo.GetComponent(t);
		public Component GetComponent(string type) => hGo.GetComponent(type);
		public T[] GetComponents<T>() => hGo.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => hGo.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => hGo.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => hGo.GetComponentInParent<T>();
		public void SendMessage(string methodName) => hGo.SendMessage(methodName);
		public void SendMessage(string methodName, SendMessageOptions options) => hGo.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) => hGo.SendMessage(methodName, value, options);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => hGo.SendMessageUpwards(methodName, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => hGo.SendMessageUpwards(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool hEn = true;
		public bool enabled
		{
			get => hEn;
			set { if (hEn == value) return; hEn = value; if (this is MonoBehaviour m) { if (value) Host.On(m); else Host.Off(m, false); } }
		}
		public bool isActiveAndEnabled => hEn && hGo.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool hAwoke, hStarted, hOn;
		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCo(this, routine, null);
		public Coroutine StartCoroutine(string methodName, object value = null) => Host.StartCo(this, Host.Call(this, Host.Find(GetType(), methodName, value), value, false) as IEnumerator, methodName);
		public void StopCoroutine(IEnumerator routine) => Host.StopCo(this, c => c.hRoot == routine);
		public void StopCoroutine(Coroutine routine) => Host.StopCo(this, c => c == routine);
		public void StopCoroutine(string methodName) => Host.StopCo(this, c => c.hName == methodName);
		public void StopAllCoroutines() => Host.StopCo(this, c => true);
		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) => Host.invokes.Add(new Host.Inv { m = this, n = methodName, t = Time.t + time, r = repeatRate });
		public void CancelInvoke() => Host.invokes.RemoveAll(i => ReferenceEquals(i.m, this));
		public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => ReferenceEquals(i.m, this) && i.n == methodName);
		public bool IsInvoking() => Host.invokes.Exists(i => ReferenceEquals(i.m, this));
		public bool IsInvoking(string methodName) => Host.invokes.Exists(i => ReferenceEquals(i.m, this) && i.n == methodName);
		public static void print(object message) => Debug.Log(message);
	}

	public class ExecuteInEditMode : Attribute { }
	public class SelectionBaseAttribute : Attribute { }
	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }
	public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public interface ISerializationCallbackReceiver { void OnBeforeSerialize(); void OnAfterDeserialize(); }

	public struct LayerMask
	{
		/// <summary>
		/// Knows only Unity's built-in layer names, so NameToLayer gives -1 for any layer a project
		/// defines.
		/// </summary>
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public int value { get; set; }
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		public static int NameToLayer(string n) => Array.IndexOf(names, n);
		public static int GetMask(params string[] n) => n.Select(NameToLayer).Where(i => i >= 0).Aggregate(0, (m, i) => m | 1 << i);
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>
	/// Empty here; Unity's SceneManager loads, unloads and looks up scenes.
	/// </summary>
	public static class SceneManager { }
}

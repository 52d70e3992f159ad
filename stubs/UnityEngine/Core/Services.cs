// Stand-in for UnityEngine's runtime services (Unity is not here): Input, PlayerPrefs, Resources, Application, Screen, Debug, JsonUtility, WWW, Android bridge.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		static Touch[] ts = new Touch[0];
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), prev = new HashSet<KeyCode>();
		static bool[] mb = new bool[3], pmb = new bool[3];
		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get; private set; }
		public static int touchCount => ts.Length;
		public static Touch[] touches => (Touch[])ts.Clone();
		public static Touch GetTouch(int index) => ts[index];
		public static bool GetKey(KeyCode k) => keys.Contains(k);
		public static bool GetKeyDown(KeyCode k) => keys.Contains(k) && !prev.Contains(k);
		public static bool GetKeyUp(KeyCode k) => !keys.Contains(k) && prev.Contains(k);
		public static bool GetKey(string name) => GetKey(Key(name));
		public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
		public static bool GetKeyUp(string name) => GetKeyUp(Key(name));
		/// <summary>
		/// An unknown key name maps to KeyCode.None here, so the string overloads just return
		/// false, unlike Unity, which throws an ArgumentException for a name it does not know.
		/// </summary>
		static KeyCode Key(string s) => Enum.TryParse(s, true, out KeyCode k) ? k : KeyCode.None;
		public static bool GetMouseButton(int b) => mb[b];
		public static bool GetMouseButtonDown(int b) => mb[b] && !pmb[b];
		public static bool GetMouseButtonUp(int b) => !mb[b] && pmb[b];

		public static void SetTouches(params Touch[] touches) => ts = touches ?? new Touch[0];
		public static void SetMouse(Vector3 position, bool button0, bool button1 = false) { mousePosition = position; mb[0] = button0; mb[1] = button1; }
		public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
		internal static void EndFrame()
		{
			prev = new HashSet<KeyCode>(keys);
			Array.Copy(mb, pmb, 3);
			ts = ts.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled).Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToArray();
		}
		internal static void Clear()
		{
			ts = new Touch[0]; keys.Clear(); prev.Clear(); mb = new bool[3]; pmb = new bool[3];
			mousePosition = Vector3.zero; multiTouchEnabled = true;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> d;
		static string at;
		static Dictionary<string, object> D
		{
			get
			{
				if (at == Application.persistentDataPath) return d;
				at = Application.persistentDataPath;
				d = new Dictionary<string, object>();
				try
				{
					foreach (var kv in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(at, "PlayerPrefs.json"))))
					{
						string v = kv.Value.Substring(2);
						d[kv.Key] = kv.Value[0] == 'i' ? int.Parse(v, CultureInfo.InvariantCulture) : kv.Value[0] == 'f' ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				}
				catch (IOException) { }
				return d;
			}
		}
		public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => D.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static bool HasKey(string key) => D.ContainsKey(key);
		public static void DeleteKey(string key) { D.Remove(key); Save(); }
		public static void DeleteAll() { D.Clear(); Save(); }
		/// <summary>
		/// Every set, delete and clear in this stub rewrites the whole file at once, unlike Unity,
		/// which keeps changes in memory until Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { D[key] = value; Save(); }
		public static void Save()
		{
			var o = D.ToDictionary(kv => kv.Key, kv => (kv.Value is int ? "i:" : kv.Value is float ? "f:" : "s:") + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
			Directory.CreateDirectory(at);
			File.WriteAllText(Path.Combine(at, "PlayerPrefs.json"), JsonSerializer.Serialize(o));
		}
	}

	public class TextAsset : Object
	{
		public TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
		public byte[] bytes => Encoding.UTF8.GetBytes(text);
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> reg = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		public static void Register(string path, Object asset)
		{
			reg[path] = asset;
			if (asset is GameObject g) Host.MakeAsset(g);
		}
		public static Object Load(string path) => reg.TryGetValue(path, out Object o) ? o : null;
		public static T Load<T>(string path) where T : Object => Load(path) as T;
		public static Object Load(string path, Type type) => type.IsInstanceOfType(Load(path)) ? Load(path) : null;
		public static ResourceRequest LoadAsync(string path) => new ResourceRequest { a = Load(path) };
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
		/// <summary>
		/// Empty in this stub, so the asset stays registered and loadable, unlike Unity, which
		/// unloads it from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static T[] FindObjectsOfTypeAll<T>() where T : Object =>
			Host.objs.Where(g => !g.hDead).SelectMany(g => g.hComps.Cast<Object>().Prepend(g)).Concat(reg.Values.Where(o => !(o is GameObject))).OfType<T>().ToArray();
	}

	public static class Application
	{
		public static bool isEditor, isPlaying = true, runInBackground, quitRequested;
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
		public static string dataPath = Path.Combine(AppContext.BaseDirectory, "Data");
		public static string streamingAssetsPath = Path.Combine(dataPath, "StreamingAssets");
		public static string version = "1.0", identifier = "com.example.game", lastOpenedURL;
		/// <summary>
		/// Fixed to Android in this stub, where Unity reports the platform actually running, so
		/// code that branches on it takes the Android path unless something assigns the field.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static int targetFrameRate = -1;
		/// <summary>
		/// Only records the URL, unlike Unity, which hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) => lastOpenedURL = url;
		/// <summary>
		/// Only sets quitRequested and the process keeps running, unlike Unity, which shuts the
		/// player down.
		/// </summary>
		public static void Quit() => quitRequested = true;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed portrait size and density in this stub, where Unity reports the real display's
		/// values.
		/// </summary>
		public static int width = 1080, height = 1920;
		public static float dpi = 420;
	}

	public static class QualitySettings { public static int vSyncCount = 1; }

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class Debug
	{
		public static bool verbose, isDebugBuild;
		/// <summary>
		/// Log and LogWarning print only when verbose is set, and every overload drops its context
		/// object, unlike Unity, which logs to its console with the context attached and has no
		/// such flag.
		/// </summary>
		public static void Log(object message) { if (verbose) Console.Error.WriteLine(message); }
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) { if (verbose) Console.Error.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
		public static void LogException(Exception exception, Object context) => LogException(exception);
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj) => ToJson(obj, false);
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			return W(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
		}
		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
		public static object FromJson(string json, Type type) { object o = Activator.CreateInstance(type, true); FromJsonOverwrite(json, o); return o; }
		public static void FromJsonOverwrite(string json, object objectToOverwrite) => R(JsonNode.Parse(json), objectToOverwrite.GetType(), objectToOverwrite);

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
				foreach (FieldInfo f in b.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && Ok(f.FieldType)) yield return f;
		}
		static bool Ok(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsArray ? t.GetArrayRank() == 1 && Ok(t.GetElementType()) : t.IsGenericType ? t.GetGenericTypeDefinition() == typeof(List<>) && Ok(t.GetGenericArguments()[0]) : !typeof(Object).IsAssignableFrom(t) && (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true || t.IsValueType && t.Namespace == "UnityEngine"));

		static JsonNode W(object v, Type t)
		{
			if (v is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
			if (t == typeof(string)) return JsonValue.Create((string)v ?? "");
			if (t.IsEnum) return JsonValue.Create(Convert.ToInt64(v));
			if (t.IsPrimitive) return JsonSerializer.SerializeToNode(v, t);
			if (t.IsArray || t.IsGenericType)
			{
				Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				return new JsonArray(((IEnumerable)v ?? new object[0]).Cast<object>().Select(x => W(x, e)).ToArray());
			}
			var o = new JsonObject();
			if (v != null) foreach (FieldInfo f in Fields(t)) o[f.Name] = W(f.GetValue(v), f.FieldType);
			return o;
		}

		static object R(JsonNode n, Type t, object cur)
		{
			if (n == null) return cur;
			if (t.IsEnum) return Enum.ToObject(t, n.GetValue<long>());
			if (n is JsonArray a)
			{
				Type e = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
				foreach (JsonNode x in a) l.Add(R(x, e, null));
				if (!t.IsArray) return l;
				Array arr = Array.CreateInstance(e, l.Count);
				l.CopyTo(arr, 0);
				return arr;
			}
			if (n is JsonObject o)
			{
				object v = cur ?? Activator.CreateInstance(t, true);
				foreach (FieldInfo f in Fields(t)) if (o.TryGetPropertyValue(f.Name, out JsonNode c)) f.SetValue(v, R(c, f.FieldType, f.GetValue(v)));
				if (v is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
				return v;
			}
			return n.Deserialize(t);
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		internal static Dictionary<string, byte[]> served = new Dictionary<string, byte[]>();
		public static void Serve(string url, byte[] data) => served[url] = data;
		public static void Serve(string url, string text) => Serve(url, Encoding.UTF8.GetBytes(text));
		readonly int f = Time.frameCount;
		readonly byte[] b;
		readonly string err;
		public WWW(string url)
		{
			this.url = url;
			if (url.StartsWith("file://") || !url.Contains("://"))
			{
				f = int.MinValue;
				try { b = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url); }
				catch (Exception e) { err = e.Message; }
			}
			else if (!served.TryGetValue(url, out b)) err = "Cannot resolve destination host";
		}
		public string url { get; }
		public bool isDone => Time.frameCount > f;
		public override bool keepWaiting => !isDone;
		public float progress => isDone ? 1f : 0f;
		public byte[] bytes => isDone && b != null ? b : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);
		public string error => isDone ? err : null;
		public void Dispose() { }
	}

	public class AndroidJavaObject : IDisposable
	{
		/// <summary>
		/// Every member of these Android bridge classes is empty or returns the type's default,
		/// unlike Unity, which creates and calls a real Java object through JNI.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) => default;
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => default;
		public T Get<T>(string fieldName) => default;
		public T GetStatic<T>(string fieldName) => default;
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
	public static class AndroidJNIHelper { public static bool debug; }
}

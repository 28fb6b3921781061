// Stand-in for Unity's data services: Resources (read from the project's Resources folder), TextAsset,
// JsonUtility (public and [SerializeField] fields), WWW (a real HTTP GET, with the game server's host
// pointed at the address a setting gives) and AndroidJavaClass (static calls on the host stand-in class
// of the same name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Resources resolves a path under Folder, trying the exact file and then the first name with
	/// any extension, and wraps the bytes in a TextAsset. JsonUtility builds objects by reflection,
	/// recursing through Read. WWW rewrites the URL through HostMap, starts an HttpClient GET and
	/// reads the reply lazily in Complete. AndroidJavaClass invokes static methods by reflection.
	/// </summary>
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(byte[] data) { this.data = data; }
		public byte[] bytes { get { return data; } }
		public string text { get { return Encoding.UTF8.GetString(data); } }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;
		internal ResourceRequest(Object loaded) : base(null) { this.loaded = loaded; }
		public Object asset { get { return isDone ? loaded : null; } }
	}

	public static class Resources
	{
		/// <summary>The folder: the GAME_RESOURCES_DIR setting, else the first "Resources" folder found upward from the program.</summary>
		public static string Folder
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
				if (!string.IsNullOrEmpty(dir)) return dir;
				foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
					for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
						if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return Path.Combine(d.FullName, "Resources");
				return "Resources";
			}
		}
		static string Find(string path)
		{
			string full = Path.Combine(Folder, path);
			if (File.Exists(full)) return full;
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
		}
		public static Object Load(string path)
		{
			string file = Find(path);
			// Every file found, image or text, is wrapped as a TextAsset, so Load<Texture2D> or
			// Load<Sprite> gives null here, while Unity loads an image resource as a texture.
			return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(Load<T>(path)); }
	}

	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Read(doc.RootElement, type, true);
			}
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
		}
		static IEnumerable<FieldInfo> Fields(Type t)
		{
			return t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(f => !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false));
		}
		static object Read(JsonElement e, Type t, bool root)
		{
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : (e.ValueKind == JsonValueKind.Null ? null : e.GetRawText());
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
			if (t.IsEnum) return Enum.ToObject(t, e.ValueKind == JsonValueKind.Number ? e.GetInt64() : 0);
			if (t.IsPrimitive)
				return e.ValueKind == JsonValueKind.Number ? Convert.ChangeType(e.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture) : Activator.CreateInstance(t);
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				var items = e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().Select(x => Read(x, et, false)).ToList() : new List<object>();
				Array a = Array.CreateInstance(et, items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				if (e.ValueKind == JsonValueKind.Array)
					foreach (JsonElement x in e.EnumerateArray()) list.Add(Read(x, t.GetGenericArguments()[0], false));
				return list;
			}
			if (!root && !t.IsValueType && !t.IsDefined(typeof(SerializableAttribute), false)) return null;
			object o = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			if (e.ValueKind != JsonValueKind.Object) return o;
			foreach (FieldInfo f in Fields(t))
			{
				JsonElement v;
				if (e.TryGetProperty(f.Name, out v)) f.SetValue(o, Read(v, f.FieldType, false));
			}
			return o;
		}
	}

	/// <summary>A real HTTP GET. Hosts in HostMap are sent to the address mapped to them; one mapped to null fails as with no network.</summary>
	public class WWW : CustomYieldInstruction
	{
		public static readonly Dictionary<string, string> HostMap = new Dictionary<string, string>();
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		readonly Task<HttpResponseMessage> request;
		byte[] body;
		string failure;

		public WWW(string url)
		{
			string target = url;
			foreach (var pair in HostMap)
				if (url.StartsWith(pair.Key, StringComparison.OrdinalIgnoreCase))
					target = pair.Value == null ? null : pair.Value.TrimEnd('/') + url.Substring(pair.Key.Length);
			if (target == null) { failure = "Cannot resolve destination host"; return; }
			try { request = client.GetAsync(target); }
			catch (Exception e) { failure = e.Message; }
		}

		/// <summary>
		/// The frames run on a simulated clock, far faster than a network, so asking waits for the reply: a
		/// request takes one frame of game time whatever the machine's speed.
		/// </summary>
		public bool isDone
		{
			get
			{
				if (request != null) ((IAsyncResult)request).AsyncWaitHandle.WaitOne(client.Timeout);
				return true;
			}
		}
		public override bool keepWaiting { get { return !isDone; } }
		public float progress { get { return isDone ? 1 : 0.5f; } }
		void Complete()
		{
			if (body != null || failure != null) return;
			try
			{
				HttpResponseMessage r = request.GetAwaiter().GetResult();
				body = r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception e) { failure = e.InnerException != null ? e.InnerException.Message : e.Message; }
		}
		public string error { get { if (!isDone) return null; Complete(); return failure; } }
		public void Dispose() { if (request != null && request.IsCompletedSuccessfully) request.Result.Dispose(); }
		public byte[] bytes { get { if (!isDone) return new byte[0]; Complete(); return body ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
		}
	}

	/// <summary>Calls the public static methods of the C# class that has the Java class's full name (the host stand-in).</summary>
	public class AndroidJavaClass
	{
		readonly Type type;
		public AndroidJavaClass(string className)
		{
			type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
			if (type == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
		}
		object Call(string method, object[] args)
		{
			// Overloads are told apart by argument count alone and the first match is taken,
			// whereas Unity picks the Java method by a signature built from the argument types.
			MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
			if (m == null) throw new Exception("java.lang.NoSuchMethodError: " + method);
			try { return m.Invoke(null, args); }
			catch (TargetInvocationException e) { throw e.InnerException; }
		}
		public void CallStatic(string method, params object[] args) { Call(method, args); }
		public T CallStatic<T>(string method, params object[] args) { return (T)Call(method, args); }
	}
}

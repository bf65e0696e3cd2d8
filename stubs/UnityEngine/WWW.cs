// Stand-in for the Unity engine: WWW over HttpClient, WWWForm, and AssetBundle as a plain wrapper of the bytes served.
// The setting CASINO_SERVER (a URL on this machine) replaces scheme, host and port of every HTTP request; file:// URLs read the local file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		// Requests sent and not yet answered
		internal static int s_waiting;
		readonly Task m_task;
		byte[] m_bytes = new byte[0];
		string m_error;
		Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				// A local file is read at once, within the frame, as a device's disk keeps up with its frames
				ReadFile(new Uri(url).LocalPath);
				m_task = Task.CompletedTask;
				return;
			}
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Redirect(url));
			string contentType = null;
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
				{
					if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
					else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
			}
			System.Threading.Interlocked.Increment(ref s_waiting);
			m_task = Send(request).ContinueWith(_ => System.Threading.Interlocked.Decrement(ref s_waiting));
		}

		internal static Uri Redirect(string url)
		{
			UriBuilder b = new UriBuilder(url);
			string server = Environment.GetEnvironmentVariable("CASINO_SERVER");
			if (!string.IsNullOrEmpty(server))
			{
				Uri s = new Uri(server);
				b.Scheme = s.Scheme;
				b.Host = s.Host;
				b.Port = s.Port;
			}
			return b.Uri;
		}

		void ReadFile(string path)
		{
			try { m_bytes = File.ReadAllBytes(path); }
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { m_error = "Couldn't open file " + path; }
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_client.SendAsync(request).ConfigureAwait(false))
				{
					Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
					m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					m_responseHeaders = headers;
					if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { m_error = e.InnerException?.Message ?? e.Message; }
		}

		public string url { get; private set; }
		public bool isDone { get { return m_task.IsCompleted; } }
		/// <summary>
		/// Jumps from 0 to 1 when the task completes, while Unity's progress climbs through
		/// fractions as the download comes in.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(m_bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return isDone ? m_responseHeaders : new Dictionary<string, string>(); } }
		AssetBundle m_assetBundle;
		public AssetBundle assetBundle { get { return isDone && m_error == null ? m_assetBundle ?? (m_assetBundle = new AssetBundle(m_bytes, url)) : null; } }
		/// <summary>
		/// Does nothing, while Unity's Dispose aborts a request still running; here the send goes
		/// on and still lowers s_waiting when it ends.
		/// </summary>
		public void Dispose() { }

		/// <summary>
		/// Spaces become %20 here, where Unity's EscapeURL writes them as a plus sign.
		/// </summary>
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public Hashtable headers
		{
			get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
		}
	}

	// The bundle's bytes are text. Either the first line is "TextAsset <name>" and the rest is that text asset's text,
	// or each line lists an asset as "<TypeName> <name>" (what LoadAll gives). Any other asset asked for by name is there
	// too: a registered prefab, a prefab built from a component type, or a blank placeholder.
	public class AssetBundle : Object
	{
		readonly byte[] m_bytes;
		readonly Dictionary<string, Object> m_loaded = new Dictionary<string, Object>();
		public AssetBundle(byte[] bytes, string url) { m_bytes = bytes ?? new byte[0]; name = url == null ? "" : Path.GetFileName(url.Split('?')[0]); }
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			string key = type.FullName + ":" + name;
			if (m_loaded.TryGetValue(key, out Object o) && o != null) return o;
			string assetName = Path.GetFileNameWithoutExtension(name);
			o = Resources.Load(name, type) ?? Resources.Load(assetName, type);
			if (o == null && typeof(Component).IsAssignableFrom(type)) o = Prefabs.Build(type, assetName).GetComponent(type);
			if (o == null && (type == typeof(Object) || type == typeof(GameObject)))
			{
				Prefabs.s_building = true;
				try { o = new GameObject(assetName); }
				finally { Prefabs.s_building = false; }
			}
			if (type == typeof(TextAsset)) o = new TextAsset(TextAssetBody(out string _) ?? Encoding.UTF8.GetString(m_bytes)) { name = assetName };
			if (o == null) o = Prefabs.Placeholder(type, assetName);
			return m_loaded[key] = o;
		}
		string TextAssetBody(out string assetName)
		{
			string text = Encoding.UTF8.GetString(m_bytes);
			int nl = text.IndexOf('\n');
			assetName = null;
			if (!text.StartsWith("TextAsset ") || nl < 0) return null;
			assetName = text.Substring(10, nl - 10).Trim();
			return text.Substring(nl + 1);
		}
		public Object[] LoadAll() { return LoadAll(typeof(Object)); }
		public Object[] LoadAll(Type type)
		{
			List<Object> all = new List<Object>();
			string body = TextAssetBody(out string textName);
			if (body != null) return type.IsAssignableFrom(typeof(TextAsset)) ? new Object[] { Load(textName, typeof(TextAsset)) } : new Object[0];
			foreach (string line in Encoding.UTF8.GetString(m_bytes).Split('\n'))
			{
				string[] parts = line.Trim().Split(new[] { ' ' }, 2);
				Type t = parts.Length == 2 ? AssetType(parts[0]) : null;
				if (t != null && type.IsAssignableFrom(t)) all.Add(Load(parts[1], t));
			}
			return all.Where(x => x != null).ToArray();
		}
		static Type AssetType(string typeName)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (Type t in types)
					if (t.Name == typeName && typeof(Object).IsAssignableFrom(t)) return t;
			}
			return null;
		}
		/// <summary>
		/// The asset is loaded before the request is returned, where Unity's LoadAsync loads it
		/// over later frames.
		/// </summary>
		public AssetBundleRequest LoadAsync(string name, Type type) { return new AssetBundleRequest { asset = Load(name, type) }; }
		/// <summary>
		/// Only marks the bundle destroyed and ignores the flag; Unity, given true, also destroys
		/// the objects loaded from it, which here stay cached in m_loaded.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { m_destroyed = true; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class TextAsset : Object
	{
		readonly string m_text;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_text = text; }
		public string text { get { return m_text; } }
		public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_text); } }
	}
}

// Stand-in for the Unity engine: WWW over HttpClient, asset bundles as plain JSON (a manifest {"manifest":{"<bundle>":{"hash":..,"dependencies":[..]}}, or {"name":..,"assets":[..]}), Hash128.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public struct Hash128 : IEquatable<Hash128>
	{
		readonly string m_hex;
		internal Hash128(string hex) { m_hex = (hex ?? "").ToLowerInvariant(); }
		public bool isValid { get { return !string.IsNullOrEmpty(m_hex) && m_hex.Trim('0').Length > 0; } }
		public bool Equals(Hash128 o) { return ToString() == o.ToString(); }
		public override bool Equals(object o) { return o is Hash128 && Equals((Hash128)o); }
		public override int GetHashCode() { return ToString().GetHashCode(); }
		public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }
		public override string ToString() { return string.IsNullOrEmpty(m_hex) ? new string('0', 32) : m_hex; }
	}

	// Downloads on a background task from the moment it is made; a coroutine can yield it until isDone.
	public sealed class WWW : IDisposable, IWaitable
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler
		{
			ServerCertificateCustomValidationCallback = (m, c, ch, e) => true
		}) { Timeout = TimeSpan.FromSeconds(30) };

		readonly string m_url;
		readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
		volatile bool m_isDone;
		volatile string m_error;
		byte[] m_bytes = new byte[0];
		int m_bytesDownloaded;
		AssetBundle m_bundle;
		Texture2D m_texture;

		public WWW(string url)
		{
			m_url = url;
			Task.Run(() => Download());
		}

		async Task Download()
		{
			try
			{
				// This machine reaches only itself: an address elsewhere answers as a network with no route.
				Uri uri = new Uri(m_url);
				if (!uri.IsLoopback) throw new HttpRequestException("Network is unreachable: " + uri.Host);
				using (HttpResponseMessage r = await client.GetAsync(uri, m_cancel.Token))
				{
					byte[] data = await r.Content.ReadAsByteArrayAsync(m_cancel.Token);
					m_bytes = data;
					Interlocked.Exchange(ref m_bytesDownloaded, data.Length);
					if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e) { m_error = e is OperationCanceledException ? "Request aborted" : e.Message; }
			m_isDone = true;
		}

		public bool isDone { get { return m_isDone; } }
		public float progress { get { return m_isDone ? 1f : 0f; } }
		public int bytesDownloaded { get { return m_bytesDownloaded; } }
		public string error { get { return m_isDone ? m_error : null; } }
		public byte[] bytes { get { return m_isDone ? m_bytes : new byte[0]; } }
		public string text { get { return m_isDone ? Encoding.UTF8.GetString(m_bytes) : ""; } }
		public Texture2D texture { get { return m_texture ?? (m_texture = new Texture2D(64, 64) { name = m_url }); } }
		public AssetBundle assetBundle
		{
			get
			{
				if (m_bundle == null && m_isDone && m_error == null) m_bundle = AssetBundle.FromBytes(m_bytes, m_url);
				return m_bundle;
			}
		}
		bool IWaitable.Finished { get { return m_isDone; } }

		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url); }
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }

		public void Dispose()
		{
			if (!m_isDone) m_cancel.Cancel();
		}
	}

	public sealed class AssetBundle : Object
	{
		JsonElement m_root;
		internal AssetBundle() { }

		// Bundle bytes are UTF-8 JSON: a manifest {"manifest":{...}} or {"name":..., "assets":[...]}.
		internal static AssetBundle FromBytes(byte[] bytes, string url)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(bytes))
				{
					AssetBundle b = new AssetBundle { m_root = doc.RootElement.Clone() };
					JsonElement n;
					b.name = b.m_root.TryGetProperty("name", out n) && n.ValueKind == JsonValueKind.String ? n.GetString() : url;
					return b;
				}
			}
			catch (Exception e)
			{
				Debug.LogError("AssetBundle: cannot read " + url + ": " + e.Message);
				return null;
			}
		}

		public Object LoadAsset(string name, Type type)
		{
			JsonElement m;
			if (m_root.TryGetProperty("manifest", out m))
				return name == "AssetBundleManifest" && type.IsAssignableFrom(typeof(AssetBundleManifest))
					? new AssetBundleManifest(m) { name = name } : null;
			if (type == typeof(AssetBundleManifest)) return null;
			JsonElement assets;
			if (m_root.TryGetProperty("assets", out assets))
			{
				bool found = false;
				foreach (JsonElement a in assets.EnumerateArray()) if (a.GetString() == name) { found = true; break; }
				if (!found) return null;
			}
			if (type == typeof(GameObject)) return new GameObject(name, true);
			if (type == typeof(TextAsset)) return new TextAsset("") { name = name };
			return Serialization.Placeholder(type, name);
		}
		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public sealed class AssetBundleManifest : Object
	{
		readonly Dictionary<string, KeyValuePair<Hash128, string[]>> m_bundles = new Dictionary<string, KeyValuePair<Hash128, string[]>>();

		internal AssetBundleManifest(JsonElement manifest)
		{
			foreach (JsonProperty p in manifest.EnumerateObject())
			{
				JsonElement v;
				string hash = p.Value.TryGetProperty("hash", out v) ? v.GetString() : null;
				List<string> deps = new List<string>();
				if (p.Value.TryGetProperty("dependencies", out v))
					foreach (JsonElement d in v.EnumerateArray()) deps.Add(d.GetString());
				m_bundles[p.Name] = new KeyValuePair<Hash128, string[]>(new Hash128(hash), deps.ToArray());
			}
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			KeyValuePair<Hash128, string[]> b;
			return m_bundles.TryGetValue(assetBundleName, out b) ? b.Key : new Hash128();
		}
		public string[] GetAllDependencies(string assetBundleName)
		{
			KeyValuePair<Hash128, string[]> b;
			return m_bundles.TryGetValue(assetBundleName, out b) ? (string[])b.Value.Clone() : new string[0];
		}
	}
}

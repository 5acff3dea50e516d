// Stand-in for UnityEngine.WWW (Unity engine): real HTTP through HttpClient; URLs pass through the "host_map" of <resourcesRoot>/settings.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW : IDisposable {
		static readonly HttpClient s_client = new HttpClient();
		internal static List<KeyValuePair<string, string>> s_hostMap;
		readonly Task m_task;
		byte[] m_bytes = new byte[0];

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			m_task = Send(MapUrl(url), postData, headers);
		}

		public string url { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get { return m_bytes; } }
		/// <summary>
		/// The body is always decoded as UTF-8 with a leading byte order mark dropped, while
		/// Unity's WWW takes the charset from the response's Content-Type.
		/// </summary>
		public string text { get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); } }

		// A URL starting with a mapped prefix gets that prefix replaced (the longest prefix wins).
		static string MapUrl(string url) {
			if (s_hostMap == null) {
				s_hostMap = new List<KeyValuePair<string, string>>();
				string file = Path.Combine(EngineHost.resourcesRoot, "settings.json");
				if (File.Exists(file)) {
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file))) {
						JsonElement map;
						if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("host_map", out map)) {
							foreach (JsonProperty p in map.EnumerateObject()) {
								s_hostMap.Add(new KeyValuePair<string, string>(p.Name, p.Value.GetString()));
							}
						}
					}
				}
				s_hostMap.Sort((a, b) => b.Key.Length.CompareTo(a.Key.Length));
			}
			foreach (KeyValuePair<string, string> p in s_hostMap) {
				if (url.StartsWith(p.Key, StringComparison.Ordinal)) {
					return p.Value + url.Substring(p.Key.Length);
				}
			}
			return url;
		}

		internal static void MapHost(string prefix, string target) {
			MapUrl("");
			s_hostMap.RemoveAll(p => p.Key == prefix);
			s_hostMap.Add(new KeyValuePair<string, string>(prefix, target));
			s_hostMap.Sort((a, b) => b.Key.Length.CompareTo(a.Key.Length));
		}

		async Task Send(string target, byte[] postData, Dictionary<string, string> headers) {
			try {
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
				if (postData != null) {
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				if (headers != null) {
					foreach (KeyValuePair<string, string> h in headers) {
						if (req.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) {
							req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
						} else if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) {
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				using (HttpResponseMessage res = await s_client.SendAsync(req).ConfigureAwait(false)) {
					m_bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!res.IsSuccessStatusCode) {
						error = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
			} catch (HttpRequestException e) {
				SocketException se = e.InnerException as SocketException;
				error = se != null && se.SocketErrorCode == SocketError.HostNotFound ? "Cannot resolve destination host" : e.StatusCode == null ? "Cannot connect to destination host" : e.Message;
			} catch (Exception e) {
				error = e.Message;
			}
		}

		// Blocks until the request is done (a coroutine that yields this WWW resumes after it).
		internal void WaitDone() {
			try {
				m_task.Wait();
			} catch (AggregateException) {
			}
		}

		/// <summary>
		/// This does nothing here, while Unity's WWW aborts a running request and frees it.
		/// </summary>
		public void Dispose() { }

		// Form URL encoding: a space becomes '+'.
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
		public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
	}
}

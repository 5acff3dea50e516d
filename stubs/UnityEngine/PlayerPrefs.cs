// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed values in the JSON file EngineHost.playerPrefsPath, written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		static readonly Dictionary<string, int> s_ints = new Dictionary<string, int>();
		static readonly Dictionary<string, string> s_strings = new Dictionary<string, string>();
		static string s_loadedPath;

		static void Load() {
			if (s_loadedPath == EngineHost.playerPrefsPath) {
				return;
			}
			s_loadedPath = EngineHost.playerPrefsPath;
			s_ints.Clear();
			s_strings.Clear();
			if (!File.Exists(s_loadedPath)) {
				return;
			}
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(s_loadedPath))) {
				Read(doc.RootElement, "ints", s_ints, e => e.GetInt32());
				Read(doc.RootElement, "strings", s_strings, e => e.GetString());
			}
		}

		static void Read<T>(JsonElement root, string section, Dictionary<string, T> into, Func<JsonElement, T> get) {
			JsonElement e;
			if (root.TryGetProperty(section, out e)) {
				foreach (JsonProperty p in e.EnumerateObject()) {
					into[p.Name] = get(p.Value);
				}
			}
		}

		static void Write() {
			string dir = Path.GetDirectoryName(Path.GetFullPath(s_loadedPath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(s_loadedPath, JsonSerializer.Serialize(new { ints = s_ints, strings = s_strings }));
		}

		static void Remove(string key) {
			s_ints.Remove(key);
			s_strings.Remove(key);
		}

		public static int GetInt(string key, int defaultValue = 0) { Load(); int v; return s_ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { Load(); string v; return s_strings.TryGetValue(key, out v) ? v : defaultValue; }

		public static void SetInt(string key, int value) { Load(); Remove(key); s_ints[key] = value; Write(); }
		public static void SetString(string key, string value) { Load(); Remove(key); s_strings[key] = value ?? ""; Write(); }
		public static void DeleteKey(string key) { Load(); Remove(key); Write(); }

		public static void DeleteAll() {
			Load();
			s_ints.Clear();
			s_strings.Clear();
			Write();
		}

		/// <summary>
		/// Save only rewrites the file, since every setter here has already written it; Unity keeps
		/// changes in memory until Save or quit.
		/// </summary>
		public static void Save() { Load(); Write(); }
	}
}

// Stand-in for UnityEngine.Resources (Unity engine): views built from <root>/<path>.json, text assets, blank placeholders for art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public static class Resources {
		internal static readonly Dictionary<string, GameObject> s_templates = new Dictionary<string, GameObject>();
		static readonly string[] s_textExtensions = { ".txt", ".json", ".csv", ".bytes" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		// A view (GameObject, or a component of its root); a TextAsset; a blank Texture/Material/Font/Shader
		// named after the path (even with no file); else null.
		public static Object Load(string path, Type systemTypeInstance) {
			Type type = systemTypeInstance ?? typeof(Object);
			bool any = type == typeof(Object);
			if (any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
				GameObject view = LoadView(path);
				if (view != null) {
					return typeof(Component).IsAssignableFrom(type) ? (Object)view.GetComponent(type) : view;
				}
			}
			if (any || type == typeof(TextAsset)) {
				foreach (string ext in s_textExtensions) {
					string file = Path.Combine(EngineHost.resourcesRoot, path + ext);
					if (File.Exists(file)) {
						return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
					}
				}
			}
			string name = Path.GetFileName(path);
			if (typeof(Texture).IsAssignableFrom(type)) {
				return new Texture2D(2, 2) { name = name };
			}
			if (type == typeof(Material)) {
				return new Material((Shader)null) { name = name };
			}
			if (type == typeof(Font)) {
				return new Font(name);
			}
			if (type == typeof(Shader)) {
				return Shader.Find(name);
			}
			return null;
		}

		// The template of a view file, built once per path (until EngineHost.Reset).
		static GameObject LoadView(string path) {
			GameObject go;
			if (s_templates.TryGetValue(path, out go)) {
				return go;
			}
			string file = Path.Combine(EngineHost.resourcesRoot, path + ".json");
			if (!File.Exists(file)) {
				return null;
			}
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true })) {
				JsonElement root = doc.RootElement;
				JsonElement e;
				if (root.ValueKind != JsonValueKind.Object || !(root.TryGetProperty("name", out e) || root.TryGetProperty("components", out e) || root.TryGetProperty("children", out e))) {
					return null;
				}
				go = ViewLoader.Build(root);
			}
			s_templates[path] = go;
			return go;
		}
	}
}

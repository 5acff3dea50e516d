// Stand-in engine internals (Unity engine): builds a template GameObject tree from a view JSON (what a prefab holds).
// { "name": "X", "active": true, "layer": 5, "tag": "T", "position": [x,y,z], "rotation": [x,y,z], "scale": [x,y,z],
//   "components": [ "TypeName", { "type": "TypeName", "field": value, ... } ], "children": [ ... ] }
// An object without "layer" is on its parent's layer.
// A value "@a/b" names the object at that path inside the view ("@" the root) for a GameObject or component field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {
	internal static class ViewLoader {
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		static int s_assemblyCount;

		internal static GameObject Build(JsonElement json) {
			List<KeyValuePair<Component, JsonElement>> fields = new List<KeyValuePair<Component, JsonElement>>();
			GameObject root = Node(json, null, fields);
			foreach (KeyValuePair<Component, JsonElement> f in fields) {
				foreach (JsonProperty p in f.Value.EnumerateObject()) {
					if (p.Name != "type") {
						Set(f.Key, p.Name, p.Value, root);
					}
				}
			}
			return root;
		}

		static GameObject Node(JsonElement json, Transform parent, List<KeyValuePair<Component, JsonElement>> fields) {
			JsonElement e;
			GameObject go = new GameObject(json.TryGetProperty("name", out e) ? e.GetString() : "GameObject", true);
			if ((object)parent != null) {
				go.transform.SetParent(parent, false);
			}
			if (json.TryGetProperty("active", out e)) {
				go.m_activeSelf = e.GetBoolean();
			}
			if (json.TryGetProperty("layer", out e)) {
				go.layer = e.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(e.GetString()) : e.GetInt32();
			} else if ((object)parent != null) {
				go.layer = parent.gameObject.layer;
			}
			if (json.TryGetProperty("tag", out e)) {
				go.tag = e.GetString();
			}
			if (json.TryGetProperty("position", out e)) {
				go.transform.localPosition = (Vector3)Convert(e, typeof(Vector3), go);
			}
			if (json.TryGetProperty("rotation", out e)) {
				go.transform.localEulerAngles = (Vector3)Convert(e, typeof(Vector3), go);
			}
			if (json.TryGetProperty("scale", out e)) {
				go.transform.localScale = (Vector3)Convert(e, typeof(Vector3), go);
			}
			if (json.TryGetProperty("components", out e)) {
				foreach (JsonElement c in e.EnumerateArray()) {
					bool withFields = c.ValueKind == JsonValueKind.Object;
					string typeName = withFields ? c.GetProperty("type").GetString() : c.GetString();
					Type type = FindType(typeName);
					if (type == null) {
						Debug.LogWarning("Resources: unknown component type " + typeName + " in view object " + go.name);
						continue;
					}
					Component existing = go.GetComponent(type);
					Component comp = existing != null && existing.GetType() == type ? existing : go.AddComponent(type);
					if (withFields) {
						fields.Add(new KeyValuePair<Component, JsonElement>(comp, c));
					}
				}
			}
			if (json.TryGetProperty("children", out e)) {
				foreach (JsonElement c in e.EnumerateArray()) {
					Node(c, go.transform, fields);
				}
			}
			return go;
		}

		// A Component type by simple or full name, across the loaded assemblies.
		static Type FindType(string name) {
			Type t;
			if (s_types.TryGetValue(name, out t)) {
				return t;
			}
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			if (assemblies.Length != s_assemblyCount) {
				s_assemblyCount = assemblies.Length;
				foreach (Assembly a in assemblies) {
					Type[] types;
					try {
						types = a.GetTypes();
					} catch (ReflectionTypeLoadException ex) {
						types = ex.Types;
					}
					foreach (Type c in types) {
						if (c != null && typeof(Component).IsAssignableFrom(c) && !c.IsAbstract) {
							s_types.TryAdd(c.Name, c);
							s_types.TryAdd(c.FullName, c);
						}
					}
				}
			}
			return s_types.TryGetValue(name, out t) ? t : null;
		}

		static void Set(Component c, string member, JsonElement value, GameObject root) {
			for (Type t = c.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(member, Members);
				if (f != null) {
					f.SetValue(c, Convert(value, f.FieldType, root));
					return;
				}
				PropertyInfo p = t.GetProperty(member, Members);
				if (p != null && p.CanWrite) {
					p.SetValue(c, Convert(value, p.PropertyType, root));
					return;
				}
			}
			Debug.LogWarning("Resources: " + c.GetType().Name + " has no field " + member);
		}

		static float[] Floats(JsonElement e) {
			List<float> list = new List<float>();
			foreach (JsonElement x in e.EnumerateArray()) {
				list.Add(x.GetSingle());
			}
			return list.ToArray();
		}

		static object Convert(JsonElement v, Type t, GameObject root) {
			if (v.ValueKind == JsonValueKind.Null) {
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			if (t == typeof(string)) {
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			}
			if (t == typeof(bool)) {
				return v.GetBoolean();
			}
			if (t.IsEnum) {
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt32());
			}
			if (t.IsPrimitive) {
				return System.Convert.ChangeType(v.GetDouble(), t);
			}
			if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color)) {
				float[] f = Floats(v);
				float At(int i, float d) { return i < f.Length ? f[i] : d; }
				if (t == typeof(Color)) {
					return new Color(At(0, 0f), At(1, 0f), At(2, 0f), At(3, 1f));
				}
				return t == typeof(Vector2) ? (object)new Vector2(At(0, 0f), At(1, 0f)) : new Vector3(At(0, 0f), At(1, 0f), At(2, 0f));
			}
			if (typeof(Object).IsAssignableFrom(t) && v.ValueKind == JsonValueKind.String) {
				string s = v.GetString();
				if (!s.StartsWith("@")) {
					return Resources.Load(s, t);
				}
				Transform target = root.transform.Find(s.Substring(1));
				if ((object)target == null) {
					Debug.LogWarning("Resources: no object " + s + " in view " + root.name);
					return null;
				}
				return t == typeof(GameObject) ? (object)target.gameObject : target.GetComponent(t);
			}
			if (t.IsArray && v.ValueKind == JsonValueKind.Array) {
				Array a = Array.CreateInstance(t.GetElementType(), v.GetArrayLength());
				int i = 0;
				foreach (JsonElement x in v.EnumerateArray()) {
					a.SetValue(Convert(x, t.GetElementType(), root), i++);
				}
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && v.ValueKind == JsonValueKind.Array) {
				IList list = (IList)Activator.CreateInstance(t);
				foreach (JsonElement x in v.EnumerateArray()) {
					list.Add(Convert(x, t.GetGenericArguments()[0], root));
				}
				return list;
			}
			return JsonSerializer.Deserialize(v.GetRawText(), t, new JsonSerializerOptions { IncludeFields = true });
		}
	}
}

// Stand-in for UnityEngine.Input (Unity engine): touches, keys and mouse as fed by the host through EngineHost.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		internal static Touch[] s_pendingTouches = new Touch[0];
		internal static readonly HashSet<KeyCode> s_pendingKeys = new HashSet<KeyCode>();
		static Touch[] s_touches = new Touch[0];
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		internal static bool s_mouseHeld;
		static bool s_mouseWasHeld, s_mouseDown, s_mouseUp;

		public static Vector3 mousePosition { get; internal set; }
		public static int touchCount { get { return s_touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
		public static bool anyKeyDown { get { return s_keys.Count > 0 || s_mouseDown; } }

		public static Touch GetTouch(int index) { return s_touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key); }
		public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && s_mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_mouseUp; }

		internal static void BeginFrame() {
			s_touches = s_pendingTouches;
			s_pendingTouches = new Touch[0];
			s_keys.UnionWith(s_pendingKeys);
			s_pendingKeys.Clear();
			s_mouseDown = s_mouseHeld && !s_mouseWasHeld;
			s_mouseUp = !s_mouseHeld && s_mouseWasHeld;
			s_mouseWasHeld = s_mouseHeld;
		}

		// Unity's mouse events, also made from touches: OnMouseDown to the object whose collider a new touch or
		// mouse press lands on, through the cameras from the highest depth.
		internal static void SendMouseEvents() {
			foreach (Touch t in s_touches) {
				if (t.phase == TouchPhase.Began) {
					MouseDown(t.position);
				}
			}
			if (s_mouseDown) {
				MouseDown(mousePosition);
			}
		}

		static void MouseDown(Vector3 position) {
			foreach (Camera c in System.Linq.Enumerable.OrderByDescending(Camera.allCameras, c => c.depth)) {
				RaycastHit hit;
				if (Physics.Raycast(c.ScreenPointToRay(position), out hit, Mathf.Infinity, c.cullingMask & Physics.DefaultRaycastLayers)) {
					hit.collider.gameObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
					return;
				}
			}
		}

		internal static void EndFrame() {
			s_touches = new Touch[0];
			s_keys.Clear();
			s_mouseDown = s_mouseUp = false;
		}

		internal static void Reset() {
			EndFrame();
			s_pendingTouches = new Touch[0];
			s_pendingKeys.Clear();
			s_mouseHeld = s_mouseWasHeld = false;
			mousePosition = Vector3.zero;
		}
	}
}

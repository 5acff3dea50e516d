// Stand-in for UnityEngine.Input (Unity engine): touches and keys as fed by the host through EngineHost.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		internal static Touch[] s_pendingTouches = new Touch[0];
		internal static readonly HashSet<KeyCode> s_pendingKeys = new HashSet<KeyCode>();
		static Touch[] s_touches = new Touch[0];
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }

		public static Touch GetTouch(int index) { return s_touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key); }

		internal static void BeginFrame() {
			s_touches = s_pendingTouches;
			s_pendingTouches = new Touch[0];
			s_keys.UnionWith(s_pendingKeys);
			s_pendingKeys.Clear();
		}

		// Unity's mouse events, made from touches: OnMouseDown to the object whose collider a new touch
		// lands on, through the cameras from the highest depth.
		internal static void SendMouseEvents() {
			foreach (Touch t in s_touches) {
				if (t.phase == TouchPhase.Began) {
					MouseDown(t.position);
				}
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
		}

		internal static void Reset() {
			EndFrame();
			s_pendingTouches = new Touch[0];
			s_pendingKeys.Clear();
		}
	}
}

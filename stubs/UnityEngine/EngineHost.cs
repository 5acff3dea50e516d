// Stand-in engine host (Unity engine): the frame loop and what a host program sets and feeds (screen, platform, input, paths, log).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class EngineHost {
		internal static readonly List<GameObject> s_roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider> s_colliders = new List<Collider>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_invocations = new List<Invocation>();
		internal static readonly List<Object> s_destroyQueue = new List<Object>();
		internal static readonly List<KeyValuePair<Object, double>> s_timedDestroys = new List<KeyValuePair<Object, double>>();

		// Simulated seconds per frame, so runs repeat exactly: a binary fraction, so that every
		// Time.time and every timer on it is exact and a battle runs the same whenever it starts.
		public static float frameStep = 1f / 32f;
		public static int screenWidth = 1920;
		public static int screenHeight = 1080;
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static string resourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string playerPrefsPath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");

		// (type, message), type being "log", "warning" or "error".
		public static event Action<string, string> logMessageReceived;

		internal static void RaiseLog(string type, string message) { logMessageReceived?.Invoke(type, message); }

		// The keyboard the game opened last (TouchScreenKeyboard.Open), for the host to type into and close.
		public static TouchScreenKeyboard keyboard { get { return TouchScreenKeyboard.s_current; } }

		// Touches seen by Input during the next frame only.
		public static void SetTouches(params Touch[] touches) { Input.s_pendingTouches = touches; }

		// A key down during the next frame only.
		public static void PressKey(KeyCode key) { Input.s_pendingKeys.Add(key); }

		// URLs starting with prefix go to target instead (over settings.json's "host_map"), until Reset.
		public static void MapHost(string prefix, string target) { WWW.MapHost(prefix, target); }

		// One frame: Time, Start, FixedUpdate, triggers, Update, coroutines, InvokeRepeating timers, LateUpdate,
		// then the deferred destroys.
		public static void Frame() {
			Time.Advance(frameStep);
			Input.BeginFrame();
			RunStarts();
			Broadcast("FixedUpdate");
			Physics.UpdateTriggers();
			Input.SendMouseEvents();
			Broadcast("Update");
			Coroutine.RunPass();
			Invocation.RunPass();
			Broadcast("LateUpdate");
			Object.ProcessDestroys();
			Input.EndFrame();
		}

		public static void Frames(int n) {
			for (int i = 0; i < n; i++) {
				Frame();
			}
		}

		static bool Runs(MonoBehaviour mb) {
			return !mb.m_destroyed && mb.m_enabled && mb.m_gameObject.activeInHierarchy;
		}

		// Start for every awake, enabled, active script that has not started, in creation order
		// (also those created by a Start).
		static void RunStarts() {
			bool any = true;
			while (any) {
				any = false;
				foreach (MonoBehaviour mb in s_behaviours.ToArray()) {
					if (!mb.m_started && mb.m_awoken && Runs(mb)) {
						mb.m_started = true;
						any = true;
						mb.Send("Start");
					}
				}
			}
		}

		static void Broadcast(string message) {
			foreach (MonoBehaviour mb in s_behaviours.ToArray()) {
				if (mb.m_started && Runs(mb)) {
					mb.Send(message);
				}
			}
		}

		static void SendToActive(string message, object arg, int maxParams) {
			foreach (MonoBehaviour mb in s_behaviours.ToArray()) {
				if (mb.m_awoken && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy) {
					mb.Send(message, arg, maxParams);
				}
			}
		}

		public static void ApplicationPause(bool paused) { SendToActive("OnApplicationPause", paused, 1); }

		public static void Quit() { SendToActive("OnApplicationQuit", null, 0); }

		// Live GameObjects depth first from the roots; inactive subtrees are skipped unless asked for.
		internal static IEnumerable<GameObject> LiveObjects(bool includeInactive) {
			Stack<GameObject> stack = new Stack<GameObject>();
			for (int i = s_roots.Count - 1; i >= 0; i--) {
				stack.Push(s_roots[i]);
			}
			while (stack.Count > 0) {
				GameObject go = stack.Pop();
				if (!includeInactive && !go.m_activeSelf) {
					continue;
				}
				yield return go;
				List<Transform> children = go.transform.m_children;
				for (int i = children.Count - 1; i >= 0; i--) {
					stack.Push(children[i].m_gameObject);
				}
			}
		}

		// Every live object is destroyed at once without messages; Time, Input, Screen, platform,
		// language, Random, opened URLs and loaded resources start over. The PlayerPrefs path stays.
		public static void Reset() {
			foreach (GameObject go in s_roots.ToArray()) {
				go.MarkDestroyed();
			}
			s_roots.Clear();
			s_behaviours.Clear();
			s_colliders.Clear();
			s_coroutines.Clear();
			s_invocations.Clear();
			s_destroyQueue.Clear();
			s_timedDestroys.Clear();
			Physics.s_pairs.Clear();
			Time.Reset();
			Input.Reset();
			screenWidth = 1920;
			screenHeight = 1080;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			platform = RuntimePlatform.Android;
			systemLanguage = SystemLanguage.English;
			Application.targetFrameRate = -1;
			Random.InitState(0);
			TouchScreenKeyboard.s_current = null;
			TouchScreenKeyboard.hideInput = false;
			Resources.s_templates.Clear();
			WWW.s_hostMap = null;
		}
	}
}

// Stand-in for UnityEngine.TouchScreenKeyboard (Unity engine): the on-screen keyboard; the host types into EngineHost.keyboard.
namespace UnityEngine {
	public class TouchScreenKeyboard {
		internal static TouchScreenKeyboard s_current;

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; set; }

		public static bool hideInput { get; set; }
		public static bool visible { get { return s_current != null && s_current.active; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "") {
			// Only text is used here; Unity also applies the keyboard type and the other options.
			s_current = new TouchScreenKeyboard { text = text ?? "", active = true };
			return s_current;
		}
	}
}

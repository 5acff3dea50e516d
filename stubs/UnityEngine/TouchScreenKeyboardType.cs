// Stand-in for UnityEngine.TouchScreenKeyboardType (Unity engine).
namespace UnityEngine {
	public enum TouchScreenKeyboardType {
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress
	}
}

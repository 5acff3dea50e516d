// Stand-in for UnityEngine.KeyCode (Unity engine): the keys the game reads, with Unity's values.
namespace UnityEngine {
	public enum KeyCode {
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32
	}
}

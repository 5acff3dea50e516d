// Stand-in for UnityEngine.AddComponentMenu (Unity engine): editor metadata, no effect.
namespace UnityEngine {
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
	public sealed class AddComponentMenu : System.Attribute {
		public readonly string menuName;

		public AddComponentMenu(string menuName) { this.menuName = menuName; }
	}
}

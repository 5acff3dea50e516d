// Stand-in for UnityEngine.ContextMenu (Unity engine): editor metadata, no effect.
namespace UnityEngine {
	[System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : System.Attribute {
		public readonly string itemName;

		public ContextMenu(string itemName) { this.itemName = itemName; }
	}
}

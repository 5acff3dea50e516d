// Stand-in for UnityEngine.ContextMenu (Unity engine): editor metadata, no effect.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute {
		public readonly string itemName;

		public ContextMenu(string itemName) { this.itemName = itemName; }
	}
}

// Stand-in for UnityEngine.AddComponentMenu (Unity engine): editor metadata, no effect.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class AddComponentMenu : Attribute {
		public readonly string menuName;

		public AddComponentMenu(string menuName) { this.menuName = menuName; }
	}
}

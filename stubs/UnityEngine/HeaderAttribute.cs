// Stand-in for UnityEngine.HeaderAttribute (Unity engine): editor metadata, no effect.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute {
		public readonly string header;

		public HeaderAttribute(string header) { this.header = header; }
	}
}

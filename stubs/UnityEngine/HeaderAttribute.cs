// Stand-in for UnityEngine.HeaderAttribute (Unity engine): editor metadata, no effect.
namespace UnityEngine {
	[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : System.Attribute {
		public readonly string header;

		public HeaderAttribute(string header) { this.header = header; }
	}
}

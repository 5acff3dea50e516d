// Stand-in for UnityEngine.TooltipAttribute (Unity engine): editor metadata, no effect.
namespace UnityEngine {
	[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
	public sealed class TooltipAttribute : System.Attribute {
		public readonly string tooltip;

		public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
	}
}

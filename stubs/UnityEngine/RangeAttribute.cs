// Stand-in for UnityEngine.RangeAttribute (Unity engine): editor metadata, no effect.
namespace UnityEngine {
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public sealed class RangeAttribute : System.Attribute {
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
}

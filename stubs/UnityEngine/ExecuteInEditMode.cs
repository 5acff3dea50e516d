// Stand-in for UnityEngine.ExecuteInEditMode (Unity engine): editor metadata, no effect.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {
	}
}

// Stand-in for UnityEngine.DisallowMultipleComponent (Unity engine): editor metadata, no effect.
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : Attribute {
	}
}

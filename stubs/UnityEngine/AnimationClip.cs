// Stand-in for UnityEngine.AnimationClip (Unity engine): a named placeholder.
namespace UnityEngine {
	public class AnimationClip : Object {
	}
}

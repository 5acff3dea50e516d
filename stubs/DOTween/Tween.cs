// Stand-in for DG.Tweening.Tween (DOTween by Demigiant): a change over time, stepped each frame by DOTweenComponent.
using System.Collections.Generic;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal static List<Tween> active = new List<Tween>();

		public object target;
		public float duration;
		public float elapsed;
		public bool isPlaying = true;
		public TweenCallback onComplete;

		internal abstract void Apply(float t);

		/// <summary>
		/// Moves the tween on by dt seconds; true once it is complete.
		/// </summary>
		internal bool Step(float dt)
		{
			if (!isPlaying) return false;
			elapsed += dt;
			Apply(duration > 0 ? elapsed / duration : 1);
			return elapsed >= duration;
		}
	}
}

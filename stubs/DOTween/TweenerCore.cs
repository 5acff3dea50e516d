// Stand-in for DG.Tweening.Core.TweenerCore (DOTween by Demigiant): a tweener towards its end value, with its options.
using System;

namespace DG.Tweening.Core
{
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		public T2 endValue;
		public TPlugOptions plugOptions;
		internal Action<float> apply;

		internal override void Apply(float t)
		{
			apply(t);
		}
	}
}

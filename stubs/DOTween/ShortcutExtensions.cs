// Stand-in for DG.Tweening.ShortcutExtensions (DOTween by Demigiant): tweens started from a component, and their pause and play.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		/// <summary>
		/// Moves target from where it is through the points of path over duration seconds.
		/// </summary>
		public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			Vector3[] wps = new Vector3[path.Length + 1];
			wps[0] = target.position;
			path.CopyTo(wps, 1);
			TweenerCore<Vector3, Path, PathOptions> t = new TweenerCore<Vector3, Path, PathOptions>();
			t.target = target;
			t.duration = duration;
			t.endValue = new Path(pathType, wps);
			t.apply = f => target.position = t.endValue.GetPoint(f, t.plugOptions.isClosedPath);
			Tween.active.Add(t);
			DOTweenComponent.Create();
			return t;
		}

		public static int DOPause(this Component target)
		{
			return SetPlaying(target, false);
		}

		public static int DOPlay(this Component target)
		{
			return SetPlaying(target, true);
		}

		static int SetPlaying(Component target, bool playing)
		{
			int count = 0;
			foreach (Tween t in Tween.active)
			{
				if (t.target != (object)target || t.isPlaying == playing) continue;
				t.isPlaying = playing;
				count++;
			}
			return count;
		}
	}
}

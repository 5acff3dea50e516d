// Stand-in for DG.Tweening.TweenCallback (DOTween by Demigiant): what a tween calls when it is done.
namespace DG.Tweening
{
	public delegate void TweenCallback();
}

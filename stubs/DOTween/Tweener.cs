// Stand-in for DG.Tweening.Tweener (DOTween by Demigiant): a tween that changes one value.
namespace DG.Tweening
{
	public abstract class Tweener : Tween
	{
	}
}

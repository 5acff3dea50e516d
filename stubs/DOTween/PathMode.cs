// Stand-in for DG.Tweening.PathMode (DOTween by Demigiant): how a path orients its target (not drawn here).
namespace DG.Tweening
{
	public enum PathMode
	{
		Full3D,
	}
}

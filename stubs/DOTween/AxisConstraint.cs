// Stand-in for DG.Tweening.AxisConstraint (DOTween by Demigiant): axes a path may not move.
namespace DG.Tweening
{
	public enum AxisConstraint
	{
		None = 0,
	}
}

// Stand-in for DG.Tweening.PathType (DOTween by Demigiant): straight or curved segments.
namespace DG.Tweening
{
	public enum PathType
	{
		Linear,
		CatmullRom,
	}
}

// Stand-in for DG.Tweening.Plugins.Options.PathOptions (DOTween by Demigiant): the settings of a path tween.
namespace DG.Tweening.Plugins.Options
{
	public struct PathOptions
	{
		public bool isClosedPath;
	}
}

// Stand-in for DG.Tweening.Core.DOTweenComponent (DOTween by Demigiant): the object that steps every tween each frame.
using UnityEngine;

namespace DG.Tweening.Core
{
	public class DOTweenComponent : MonoBehaviour
	{
		static DOTweenComponent s_instance;

		internal static void Create()
		{
			if (s_instance == null) s_instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
		}

		void Update()
		{
			foreach (Tween tween in Tween.active.ToArray())
			{
				Object target = tween.target as Object;
				if (target == null)
				{
					Tween.active.Remove(tween);
				}
				else if (tween.Step(Time.deltaTime))
				{
					Tween.active.Remove(tween);
					if (tween.onComplete != null) tween.onComplete();
				}
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// A row of star sprites, its children: as many are shown as the level.
/// </summary>
public class XStarLevel : MonoBehaviour
{
	/// <summary>
	/// Shows the first starLevel stars with the sprite (adding stars the row lacks) and hides the
	/// others.
	/// </summary>
	public void SetStarLevel(int starLevel, string spriteName)
	{
		while (transform.childCount < starLevel)
		{
			GameObject star = new GameObject(transform.childCount.ToString());
			star.transform.SetParent(transform, false);
			star.AddComponent<UISprite>();
		}
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject star = transform.GetChild(i).gameObject;
			star.SetActive(i < starLevel);
			if (i < starLevel)
				star.GetComponent<UISprite>().SetSpriteName(spriteName);
		}
	}
}

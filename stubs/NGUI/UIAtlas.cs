// Stand-in for UIAtlas (NGUI 3.x): a blank placeholder that has every sprite.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		return new UISpriteData { name = name };
	}
}

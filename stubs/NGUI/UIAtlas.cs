// Stand-in for UIAtlas (NGUI 3.x): a list of sprites. An atlas with an empty list is a blank placeholder that has every sprite.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		if (spriteList.Count == 0) return new UISpriteData { name = name };
		foreach (UISpriteData sprite in spriteList)
		{
			if (sprite.name == name) return sprite;
		}
		return null;
	}
}

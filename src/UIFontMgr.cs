/*
 * Sets this object's UIFont dynamic font from XStyleMgr's font list, at the index uiLangResFileMap
 * gives for the current language.
 */
using UnityEngine;

public class UIFontMgr : MonoBehaviour {

	public void SelectUIFont()
	{
		string lang = LocalizationMgr.language;
		var fontMap = LocalizationMgr.uiLangResFileMap;
		var fontList = XStyleMgr.instance.fontList;
		UIFont uiFont = gameObject.GetComponent<UIFont>();
		if (fontList.Count > 0)
		{
			if (fontMap.ContainsKey(lang))
			{
				int fontIndex = fontMap[lang];
				// Unmapped languages and indexes past the end of the list fall back to font 0; an
				// empty list only logs an error.
				if (fontList.Count > fontIndex)
				{
					uiFont.dynamicFont = fontList[fontIndex];
				}
				else
				{
					uiFont.dynamicFont = fontList[0];
				}
			}
			else
			{
				uiFont.dynamicFont = fontList[0];
			}
		}
		else
		{
			GlobalManager.LogError("ui font list count == 0");
		}
	}
}

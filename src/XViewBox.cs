using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A box that shows an item, a hero, a reward or an icon: its parts are the children "icon",
/// "border", "count", "lock", "star" and "glow", made when the view has none. With showTip, a
/// click on the box tells what it shows.
/// </summary>
public class XViewBox : MonoBehaviour
{
	/// <summary>
	/// The item borders by quality.
	/// </summary>
	public static string[] s_itemQualityBorders = { "item_border_0", "item_border_1", "item_border_2", "item_border_3", "item_border_4", "item_border_5", "item_border_6", "item_border_7" };

	public bool showTip = true;
	public bool showCount;
	JsonTree m_cfg;

	public static string GetSkillQualityBoder(int quality)
	{
		return "skill_border_" + quality;
	}

	/// <summary>
	/// An item row (or a row with the item's "id"), its border by quality and its "count".
	/// </summary>
	public void SetItem(JsonTree item)
	{
		JsonTree cfg = item.GetString("icon") == null ? ConfigManager.GetConfig("item", item.GetString("id")) : item;
		Show(cfg ?? item, item.GetInt("count"));
	}

	public void SetItem(string itemID, int count)
	{
		Show(ConfigManager.GetConfig("item", itemID) ?? JsonTree.Create("id", itemID), count);
	}

	public void SetHero(JsonTree hero)
	{
		Show(hero, 0);
	}

	/// <summary>
	/// A mail's first reward: diamond, money, tw or honor, else its first item.
	/// </summary>
	public void SetReward(JsonTree reward)
	{
		foreach (string kind in new string[] { "diamond", "money", "tw", "honor" })
		{
			if (reward.GetInt(kind) != 0)
			{
				Show(JsonTree.Create("icon", kind), reward.GetInt(kind));
				return;
			}
		}
		List<string> items = reward.GetStringList("item_list");
		if (items != null && items.Count >= 2)
			SetItem(items[0], int.Parse(items[1]));
		else
			Clear();
	}

	public void SetIcon(string icon)
	{
		Part<UISprite>("icon").gameObject.SetActive(true);
		Part<UISprite>("icon").SetSpriteName(icon);
	}

	public void SetBorder(string borderSprite)
	{
		Part<UISprite>("border").gameObject.SetActive(true);
		Part<UISprite>("border").SetSpriteName(borderSprite);
	}

	public void SetLock(bool locked)
	{
		Part<UISprite>("lock").gameObject.SetActive(locked);
	}

	public void SetStarLevel(int starLevel)
	{
		Part<XStarLevel>("star").gameObject.SetActive(true);
		Part<XStarLevel>("star").SetStarLevel(starLevel, "star");
	}

	public void StartGlow(string glowSprite)
	{
		Part<UISprite>("glow").gameObject.SetActive(true);
		Part<UISprite>("glow").SetSpriteName(glowSprite);
	}

	public void EndGlow()
	{
		Part<UISprite>("glow").gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows nothing.
	/// </summary>
	public void Clear()
	{
		m_cfg = null;
		foreach (string name in new string[] { "icon", "border", "count", "lock", "star", "glow" })
		{
			GameObject part = gameObject.FindSubObject(name);
			if (part != null)
				part.SetActive(false);
		}
	}

	void Show(JsonTree cfg, int count)
	{
		m_cfg = cfg;
		SetIcon(cfg.GetString("icon"));
		SetBorder(s_itemQualityBorders[Mathf.Min(cfg.GetInt("quality"), s_itemQualityBorders.Length - 1)]);
		UILabel countLabel = Part<UILabel>("count");
		countLabel.gameObject.SetActive(showCount && count > 0);
		countLabel.text = count.ToString();
	}

	void OnClick()
	{
		string tip = m_cfg != null ? m_cfg.GetString("desc") : null;
		if (showTip && tip != null)
			UIMgr.instance.ShowMessage(tip);
	}

	T Part<T>(string name) where T : Component
	{
		GameObject part = gameObject.FindSubObject(name);
		if (part == null)
		{
			part = new GameObject(name);
			part.transform.SetParent(transform, false);
			part.layer = gameObject.layer;
		}
		T c = part.GetComponent<T>();
		return c != null ? c : part.AddComponent<T>();
	}
}

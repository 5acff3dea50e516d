using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// NGUI helpers on GameObjects and widgets.
/// </summary>
public static class NGUIEx
{
	/// <summary>
	/// The localization key each label shows, so a language change can show it again.
	/// </summary>
	static ConditionalWeakTable<UILabel, string> s_textKeys = new ConditionalWeakTable<UILabel, string>();

	/// <summary>
	/// The component T of the object at the path below go (see FindSubObjectRecursiveByPath).
	/// </summary>
	public static T GetWidget<T>(this GameObject go, string path) where T : Component
	{
		GameObject found = go.FindSubObjectRecursiveByPath(path);
		return found != null ? found.GetComponent<T>() : null;
	}

	public static T GetWidget<T>(this Component c, string path) where T : Component
	{
		return c.gameObject.GetWidget<T>(path);
	}

	/// <summary>
	/// Makes cb the one thing a click on the object does: its button's onClick, or else its
	/// UIEventListener's.
	/// </summary>
	public static void SetListener(this GameObject go, EventDelegate.Callback cb)
	{
		UIButton button = go.GetComponent<UIButton>();
		if (button != null)
			EventDelegate.Set(button.onClick, cb);
		else
			UIEventListener.Get(go).onClick = delegate(GameObject o) { cb(); };
	}

	public static void SetListener(this Component c, EventDelegate.Callback cb)
	{
		c.gameObject.SetListener(cb);
	}

	/// <summary>
	/// Shows the key's text in the current language and keeps the key for RefreshTextKeys.
	/// </summary>
	public static void SetTextKey(this UILabel label, string key)
	{
		s_textKeys.AddOrUpdate(label, key);
		label.text = Localization.Get(key);
	}

	/// <summary>
	/// Shows again, in the current language, the keys of the labels below root.
	/// </summary>
	public static void RefreshTextKeys(GameObject root)
	{
		foreach (UILabel label in root.GetComponentsInChildren<UILabel>(true))
		{
			string key;
			if (s_textKeys.TryGetValue(label, out key))
				label.text = Localization.Get(key);
		}
	}

	/// <summary>
	/// Sets the sprite, taking it from the atlas that holds it.
	/// </summary>
	public static void SetSpriteName(this UISprite sprite, string spriteName)
	{
		UIAtlas atlas = XStyleMgr.instance != null ? XStyleMgr.instance.GetAtlas(spriteName) : null;
		if (atlas != null)
			sprite.atlas = atlas;
		sprite.spriteName = spriteName;
	}

	/// <summary>
	/// Shows or hides the object's guide point (the dot that says "something new here").
	/// </summary>
	public static void SetGuidePoint(this GameObject go, bool show)
	{
		GameObject point = go.FindSubObject("GuidePoint");
		if (point == null)
		{
			if (!show)
				return;
			point = new GameObject("GuidePoint");
			point.transform.parent = go.transform;
			point.AddComponent<UISprite>().spriteName = "guide_point";
		}
		point.SetActive(show);
	}

	public static void SetGuidePoint(this Component c, bool show)
	{
		c.gameObject.SetGuidePoint(show);
	}

	/// <summary>
	/// Activates the named child of parent and deactivates its other children.
	/// </summary>
	public static GameObject MutualActivate(this GameObject parent, string childName)
	{
		GameObject active = null;
		foreach (Transform child in parent.transform)
		{
			bool on = child.name == childName;
			child.gameObject.SetActive(on);
			if (on)
				active = child.gameObject;
		}
		return active;
	}

	/// <summary>
	/// Makes cb the one thing a press or a release on the object does.
	/// </summary>
	public static void SetPressListener(this GameObject go, UIEventListener.BoolDelegate cb)
	{
		UIEventListener.Get(go).onPress = cb;
	}
}

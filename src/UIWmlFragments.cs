using System.Collections.Generic;

/// <summary>
/// Fragments (WmlFragmentsUI): a row per fragment id with the icon and name of its
/// "yijie_fragments" row and the count.
/// </summary>
public class UIWmlFragments : XUI
{
	UIWmlFragments()
	{
		modal = MODAL_TYPE.MODAL_WITH_DARK;
	}

	public static void Show(JsonTree fragments)
	{
		UIMgr.instance.ShowUI("WmlFragmentsUI", fragments);
	}

	protected override void OnShow(XEvent e)
	{
		base.OnShow(e);
		XList list = xWidget<XList>("list");
		list.Resize(e.ps.Count);
		int i = 0;
		foreach (KeyValuePair<string, object> kv in e.ps)
		{
			UIWidget row = list[i++];
			JsonTree config = ConfigManager.GetConfig("yijie_fragments", kv.Key) ?? new JsonTree();
			row.GetWidget<UISprite>("icon").SetSpriteName(config.GetString("icon"));
			row.GetWidget<UILabel>("name").text = Localization.Get(config.GetString("name"));
			row.GetWidget<UILabel>("count").text = "X " + kv.Value;
		}
	}
}

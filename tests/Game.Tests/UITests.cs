/*
 * Tests the localization, region select and message box screens on a game booted without a server.
 * TestGame.Boot deletes the prefs file first, so each test starts with no saved language or
 * region, while Boot(false) keeps the file to check what was saved. Screens are driven with
 * GameHost.Run commands ("click", "show") and read through labels, sprites and active flags found
 * by UI path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class UITests
{
	static GameObject Find(string path)
	{
		return GameHost.FindUIObject(path);
	}

	static UILabel Label(string path)
	{
		return Find(path).GetComponent<UILabel>();
	}

	[Fact]
	public void LanguageIsChosenConfirmedAndKept()
	{
		TestGame.Boot();
		// With no saved choice, boot picks English.
		Assert.Equal("English", LocalizationMgr.language);
		string closedWith = null;
		UISelectLang.Show(() => closedWith = LocalizationMgr.language);
		EngineHost.Frame();
		List<JsonTree> langs = LocalizationMgr.instance.GetSupportedLanguageList();
		Assert.Equal(langs.Count, Find("SelectLangUI/lang_list").GetComponent<XList>().count);
		// The current language's row is green and the other rows are white; English sits at index
		// 1 here.
		Assert.Equal("English", Label("SelectLangUI/lang_list/1/label").text);
		Assert.Equal(Color.green, Label("SelectLangUI/lang_list/1/label").color);
		Assert.Equal(Color.white, Label("SelectLangUI/lang_list/0/label").color);
		// "show" lists the open UI tree with buttons marked, and Ok must appear in it.
		Assert.Contains("    Ok [button]", GameHost.Run("show"));

		// Takes German's row index from the supported list, so the path follows that list's order.
		string german = "SelectLangUI/lang_list/" + langs.FindIndex(l => l.GetString("lang") == "German");
		GameHost.Run("click " + german);
		Assert.Equal(Color.green, Label(german + "/label").color);
		GameHost.Run("click SelectLangUI/Ok");
		Assert.Equal("Switch the language to German?", Label("MessageBoxUI/text").text);
		// The confirm box is drawn at a higher panel depth than the list it covers.
		Assert.True(Find("MessageBoxUI").GetComponent<UIPanel>().depth > Find("SelectLangUI").GetComponent<UIPanel>().depth);
		GameHost.Run("click MessageBoxUI/CancelBtn");
		// Cancel closes only the box; the language stays English until Ok confirms it.
		Assert.False(UIMgr.instance.IsUIActive("MessageBoxUI"));
		Assert.Equal("English", LocalizationMgr.language);

		GameHost.Run("click SelectLangUI/Ok");
		GameHost.Run("click MessageBoxUI/OkBtn");
		Assert.Equal("German", LocalizationMgr.language);
		// Confirming switches the language, closes the list, calls back with the new language and
		// moves the game to the UserPlatformLogin state; open labels such as Cancel are redrawn in
		// German.
		Assert.Equal("UserPlatformLogin", GlobalManager.instance.currentState.name);
		Assert.False(UIMgr.instance.IsUIActive("SelectLangUI"));
		Assert.Equal("German", closedWith);
		Assert.Equal("Abbrechen", Label("MessageBoxUI/CancelBtn/label").text);

		// Boot(false) keeps the prefs file, so the saved German choice survives the reboot.
		TestGame.Boot(false);
		Assert.Equal("German", LocalizationMgr.language);
		Assert.Equal("Abbrechen", Localization.Get("s_cancel"));
	}

	[Fact]
	public void LanguageFallsBackFromSavedToDeviceToEnglishToFirstSupported()
	{
		TestGame.Boot();
		PlayerPrefs.SetString("Language", "French");
		EngineHost.systemLanguage = SystemLanguage.Chinese;
		// Each Start reads the saved choice, the device language and the server config again.
		LocalizationMgr.instance.Start();
		// A saved language that is supported wins over the device language.
		Assert.Equal("French", LocalizationMgr.language);

		PlayerPrefs.SetString("Language", "Japanese");
		LocalizationMgr.instance.Start();
		// A saved language that is not supported falls back to the device language, where Chinese
		// maps to Chinese-S.
		Assert.Equal("Chinese-S", LocalizationMgr.language);

		PlayerPrefs.DeleteKey("Language");
		EngineHost.systemLanguage = SystemLanguage.Japanese;
		LocalizationMgr.instance.Start();
		// With neither the saved nor the device language usable, English is chosen.
		Assert.Equal("English", LocalizationMgr.language);

		ResourceManager.serverConfig = JsonTree.Create("not_support_langs", new List<object> { "English" });
		LocalizationMgr.instance.Start();
		// When the server config marks English unsupported, Chinese-S is chosen as the first
		// supported language, saved back to prefs, and its ui_zh font is loaded.
		Assert.Equal("Chinese-S", LocalizationMgr.language);
		Assert.Equal("Chinese-S", PlayerPrefs.GetString("Language"));
		Assert.Equal("ui_zh", UIMgr.instance.GetComponentInChildren<UIFont>().dynamicFont.name);
	}

	[Fact]
	public void NumbersWalkTheLocaleUnitsWithAPaddedFraction()
	{
		TestGame.Boot();
		// Below 1000 the number is shown as is.
		Assert.Equal("999", LocalizationMgr.FormatNumber(999));
		// 1234567 / 1000 = 1234.567, which is cut, not rounded, to 1234.56 and marked K.
		Assert.Equal("1234.56K", LocalizationMgr.FormatNumber(1234567));
		// 1000050 gives 1000.05: the fraction keeps its leading zero and two places.
		Assert.Equal("1000.05K", LocalizationMgr.FormatNumber(1000050));

		PlayerPrefs.SetString("Language", "Chinese-S");
		LocalizationMgr.instance.Start();
		// In Chinese-S the unit is 万 (10^4), so 1230500 becomes 123.05万.
		Assert.Equal("123.05万", LocalizationMgr.FormatNumber(1230500));
		// From 10^8 the 亿 part comes first and the rest goes in 万: 123456789 = 1亿 + 23456789, and
		// 23456789 / 10^4 gives 2345.67万.
		Assert.Equal("1亿2345.67万", LocalizationMgr.FormatNumber(123456789));
		// An exact 10^8 drops the empty 万 part.
		Assert.Equal("1亿", LocalizationMgr.FormatNumber(100000000));
	}

	/// <summary>
	/// The InvariantCulture attribute keeps "." as the decimal mark whatever the machine's culture.
	/// </summary>
	[Fact, InvariantCulture]
	public void PropValuesFollowTheirDisplayFormat()
	{
		TestGame.Boot();
		// hp is shown as a whole number, so 12.6 rounds to 13 unless the third argument asks for
		// two decimals.
		Assert.Equal("13", LocalizationMgr.FormatPropValue("hp", 12.6f));
		Assert.Equal("12.60", LocalizationMgr.FormatPropValue("hp", 12.6f, true));
		// critical_attack is a percentage, so 0.25 shows as 25.00 %.
		Assert.Equal("25.00 %", LocalizationMgr.FormatPropValue("critical_attack", 0.25f));
		Assert.Equal("1.5s", LocalizationMgr.FormatPropValue("attack_interval", 1.5f));
		Assert.Equal("2.25", LocalizationMgr.FormatPropValue("move_speed", 2.25f));
		// A prop with no display format is rounded like hp.
		Assert.Equal("7", LocalizationMgr.FormatPropValue("no_such_prop", 7.2f));

		Assert.True(LocalizationMgr.IsShowProp("attack", false));
		Assert.False(LocalizationMgr.IsShowProp("attack", true));
		// attack is shown unless the second argument is true, while attack_interval is hidden even
		// with false.
		Assert.False(LocalizationMgr.IsShowProp("attack_interval", false));

		List<string> names = new List<string> { "critical_attack", "hp", "attack_interval", "attack" };
		LocalizationMgr.SortPropNameList(names);
		// The sort follows a fixed prop order, not the alphabet.
		Assert.Equal(new List<string> { "hp", "attack", "attack_interval", "critical_attack" }, names);

		List<DateTime> hours = new List<DateTime> { new DateTime(2024, 1, 1, 8, 0, 0), new DateTime(2024, 1, 1, 21, 30, 0) };
		// Only the time of day is kept, as 24-hour HH:mm joined by commas.
		Assert.Equal("08:00,21:30", LocalizationMgr.FormatHours(hours));
	}

	[Fact]
	public void RegionSelectShowsPingsAndSavesTheTappedRegion()
	{
		TestGame.Boot();
		// The saved region eu marks row 1 as selected when the screen opens.
		PlayerPrefs.SetString("cur_region_server", "eu");
		List<JsonTree> regions = new List<JsonTree>
		{
			JsonTree.Create("name", "asia", "ping_val", 120),
			JsonTree.Create("name", "eu", "ping_val", 3200),
			JsonTree.Create("name", "us", "ping_val", -1),
		};
		int selects = 0;
		UIRegionSelect.Show(regions, () => selects++);
		EngineHost.Frame();
		// The pings map to grades and colours: 120 ms is Fast and green, 3200 ms is Normal and
		// yellow, and -1 shows "---" as Slow and red, with latency icons 1 to 3.
		string[] pings = { " 120 ms", " 3200 ms", "---" };
		string[] grades = { "Fast", "Normal", "Slow" };
		Color[] colors = { Color.green, Color.yellow, Color.red };
		for (int i = 0; i < 3; i++)
		{
			string row = "RegionSelectUI/region_list/" + i + "/";
			Assert.Equal(regions[i].GetString("name"), Label(row + "name").text);
			Assert.Equal(pings[i], Label(row + "ping_val").text);
			Assert.Equal(grades[i], Label(row + "ping_grade").text);
			Assert.Equal(colors[i], Label(row + "ping_grade").color);
			Assert.Equal("icon_latency_" + (i + 1), Find(row + "icon_latency").GetComponent<UISprite>().spriteName);
			Assert.Equal(i == 1, Find(row + "selected").activeSelf);
		}

		// Tapping a row saves the region at once and moves the marker, but the callback only runs
		// when the select button is pressed.
		GameHost.Run("click RegionSelectUI/region_list/0");
		Assert.Equal("asia", PlayerPrefs.GetString("cur_region_server"));
		Assert.True(Find("RegionSelectUI/region_list/0/selected").activeSelf);
		Assert.False(Find("RegionSelectUI/region_list/1/selected").activeSelf);
		Assert.Equal(0, selects);
		GameHost.Run("click RegionSelectUI/select");
		Assert.Equal(1, selects);
	}

	[Fact]
	public void MessageBoxesCallBackAndClose()
	{
		TestGame.Boot();
		List<string> calls = new List<string>();
		UIMgr.instance.ShowOKCancelMessageBox("s_select_region_first", () => calls.Add("ok"), () => calls.Add("cancel"));
		EngineHost.Frame();
		// A localization key is shown as its text; a string that is not a key (572) is shown
		// unchanged.
		Assert.Equal("Please choose a region first.", Label("MessageBoxUI/text").text);
		Assert.True(Find("MessageBoxUI/CancelBtn").activeSelf);
		GameHost.Run("click MessageBoxUI/OkBtn");
		Assert.False(UIMgr.instance.IsUIActive("MessageBoxUI"));

		UIMgr.instance.ShowOKCancelMessageBox("a plain text", () => calls.Add("ok"), () => calls.Add("cancel"));
		Assert.Equal("a plain text", Label("MessageBoxUI/text").text);
		GameHost.Run("click MessageBoxUI/CancelBtn");
		UIMgr.instance.ShowOKMessageBox("s_tip", () => calls.Add("ok only"));
		// The OK-only box hides its Cancel button.
		Assert.False(Find("MessageBoxUI/CancelBtn").activeSelf);
		GameHost.Run("click MessageBoxUI/OkBtn");
		// In the mode form the callback receives the pressed button, and Cancel gives btnIndex 0.
		UIMgr.instance.ShowMessageBox("s_tip", MessageBoxMode.OK_CANCEL, sel => calls.Add("button " + sel.GetInt("btnIndex")));
		GameHost.Run("click MessageBoxUI/CancelBtn");
		Assert.Equal(new List<string> { "ok", "cancel", "ok only", "button 0" }, calls);
		Assert.False(UIMgr.instance.IsUIActive("MessageBoxUI"));
	}

	[Fact]
	public void MessagesShowForTwoSeconds()
	{
		TestGame.Boot();
		UIMgr.instance.ShowMessage("s_tip");
		Assert.Equal("Notice", Label("MessageTipUI/text").text);
		// The tip is still up after 55 frames and gone after 65.
		EngineHost.Frames(55);
		Assert.True(UIMgr.instance.IsUIActive("MessageTipUI"));
		EngineHost.Frames(10);
		Assert.False(UIMgr.instance.IsUIActive("MessageTipUI"));
	}
}

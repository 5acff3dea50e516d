/*
 * Keeps the game's display language and formats numbers, property values and hours for display.
 * Start fills s_langs with one entry per language, turns off those the server config lists as
 * unsupported, then picks a language: the saved preference if still supported, else the system
 * language, else English, else the first supported entry. LateStart must follow Start so the
 * dictionary loads for the chosen language rather than the initial English. Setting language also
 * updates Localization.language and saves the choice to PlayerPrefs. The static formatters read
 * the property_desc and locale_num configs through ConfigManager.
 */
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;
using UnityEngine;

public class LocalizationMgr
{
	/// <summary>
	/// Shared instance; the constructor is public, so other instances can still be created.
	/// </summary>
	private static LocalizationMgr s_instance = new LocalizationMgr();
	
	/// <summary>
	/// Starts as English until Start picks a language; DEFAULT_LANGUAGE is a const, so it is
	/// available here even though it is declared further down.
	/// </summary>
	private static string m_curLang = DEFAULT_LANGUAGE;
	/// <summary>
	/// Keyed by language name; each entry holds lang (equal to the key), name and a support flag.
	/// </summary>
	public static JsonTree s_langs = new JsonTree();

	#region constance variable
	private const string DEFAULT_LANGUAGE = "English";
	#endregion
	
	// ui language to res resource file index directory
	public static IDictionary<string, int> uiLangResFileMap = new Dictionary<string, int>{ {"Chinese-S", 0}, {"English", 1}, {"Vietnamese", 2}, {"Thai", 3}, {"Russian", 4}, {"German", 5}, {"French", 6}, {"Portuguese", 7}, {"Norwegian", 8}, {"Turkish", 9}, {"Italian", 10} };
	
	public LocalizationMgr()
	{
	}

	public static LocalizationMgr instance
	{
		get
		{
			return s_instance;
		}
	}
	
	public static string language
	{
		get
		{
			return m_curLang;
		}
		// Each assignment also pushes the value to Localization and saves it under the Language
		// key, so the choice survives restarts.
		private set
		{
			m_curLang = value;
			Localization.language = value;
			PlayerPrefs.SetString("Language", m_curLang);
		}
	}

	public void Start()
	{
		// Entries with support false stay registered but are never offered or selected, because
		// GetSupportedLanguageList filters on that flag.
		s_langs.SetSubJsonTree("Chinese-S", JsonTree.Create("lang", "Chinese-S", "name", "s_Chinese-S", "support", true));
		s_langs.SetSubJsonTree("Chinese-T", JsonTree.Create("lang", "Chinese-T", "name", "s_Chinese-T", "support", false));
		s_langs.SetSubJsonTree(DEFAULT_LANGUAGE, JsonTree.Create("lang", DEFAULT_LANGUAGE, "name", "s_English", "support", true));
		s_langs.SetSubJsonTree("German", JsonTree.Create("lang", "German", "name", "s_German", "support", true));
		s_langs.SetSubJsonTree("Japanese", JsonTree.Create("lang", "Japanese", "name", "s_Japanese", "support", false));
		s_langs.SetSubJsonTree("Korean", JsonTree.Create("lang", "Korean", "name", "s_Korean", "support", false));
		s_langs.SetSubJsonTree("Russian", JsonTree.Create("lang", "Russian", "name", "s_Russian", "support", true));
		s_langs.SetSubJsonTree("Vietnamese", JsonTree.Create("lang", "Vietnamese", "name", "s_Vietnamese", "support", true));
		s_langs.SetSubJsonTree("French", JsonTree.Create("lang", "French", "name", "s_French", "support", true));
		s_langs.SetSubJsonTree("Arabic", JsonTree.Create("lang", "Arabic", "name", "s_Arabic", "support", false));
		s_langs.SetSubJsonTree("Spanish", JsonTree.Create("lang", "Spanish", "name", "s_Spanish", "support", false));
		s_langs.SetSubJsonTree("Portuguese", JsonTree.Create("lang", "Portuguese", "name", "s_Portuguese", "support", true));
		s_langs.SetSubJsonTree("Thai", JsonTree.Create("lang", "Thai", "name", "s_Thai", "support", true));
		s_langs.SetSubJsonTree("Indonesian", JsonTree.Create("lang", "Indonesian", "name", "s_Indonesian", "support", true));
		s_langs.SetSubJsonTree("Italian", JsonTree.Create("lang", "Italian", "name", "s_Italian", "support", true));
		s_langs.SetSubJsonTree("Norwegian", JsonTree.Create("lang", "Norwegian", "name", "s_Norwegian", "support", true));
		s_langs.SetSubJsonTree("Turkish", JsonTree.Create("lang", "Turkish", "name", "s_Turkish", "support", true));

		// Must run before SelectLanguage so that a language the server disables cannot be chosen,
		// even when it is the saved preference.
		setNotSupportLangs();
		
		SelectLanguage();
		// Font choice depends on the language, so it comes after the language is set.
		UIMgr.instance.SelectUIFont();
	}

	public void LateStart()
	{
		// load Localization.txt
		ConfigManager.ReloadConfig("Localization");

		// Loads strings for m_curLang, which holds English until Start has run.
		Localization.LoadDictionary(m_curLang);
	}

	// except languages
	private void setNotSupportLangs()
	{
		var notSupportLangs = ResourceManager.serverConfig.GetStringList("not_support_langs");
		// Names that are not keys in s_langs are ignored; an empty list leaves every flag set in
		// Start unchanged.
		if (notSupportLangs.Count > 0)
		{
			foreach (string lang in notSupportLangs)
			{
				JsonTree supported = s_langs.GetSubJsonTree(lang);
				if (supported != null)
					supported.SetBool("support", false);
			}
		}	
	}

	public string GetSystemCurrentLanguage()
	{
		// transfer system lang str to our lang str
		string sysLang = Application.systemLanguage.ToString();
		// Only Chinese is renamed, to match the Chinese-S key; every other enum name is returned
		// unchanged and matches only if it equals an s_langs key.
		if (sysLang == "Chinese")
			return "Chinese-S";
		return sysLang;
	}

	// all support languages collection
	public List<JsonTree> GetSupportedLanguageList()
	{
		// A new list is built on every call by scanning s_langs for entries whose support flag is
		// true.
		List<JsonTree> supported_langs = new List<JsonTree>();
		foreach (KeyValuePair<string, object> kv in s_langs)
		{
			JsonTree jt = kv.Value as JsonTree;
			if (jt.GetBool("support") == true)
			{
				supported_langs.Add(jt);
			}
		}

		return supported_langs;
	}

	private void SelectLanguage()
	{
		// current language
		string lang = PlayerPrefs.GetString("Language", string.Empty);
		// A saved language that the server has since disabled falls through to the system
		// language.
		if (string.IsNullOrEmpty(lang) || !IsSupportLanguage(lang))
		{
			lang = GetSystemCurrentLanguage();
		}

		// try user system local language first
		List<JsonTree> supported_langs = GetSupportedLanguageList();
		JsonTree curLang = supported_langs.Find(e => e.GetString("lang") == lang);
		if (curLang != null)
		{
			// Going through the setter rewrites the saved preference, even when the value was read
			// from it.
			language = curLang.GetString("lang");
		}
		else
		{
			// else try default language
			if (IsSupportLanguage(DEFAULT_LANGUAGE))
			{
				language = LocalizationMgr.DEFAULT_LANGUAGE;
			}
			else
			{
				// else the first supported one
				language = supported_langs[0].GetString("lang");
			}
		}
	}

	/// <summary>
	/// Rebuilds the supported list and scans it linearly on each call; SelectLanguage can call it
	/// twice.
	/// </summary>
	private bool IsSupportLanguage(string lang)
	{
		List<JsonTree> supported_langs = GetSupportedLanguageList();
		foreach (JsonTree jt in supported_langs)
		{
			if (jt.GetString("lang") == lang)
				return true;
		}
		return false;
	}

	public void SwitchLanguage(string lang)
	{
		// Choosing the current language returns early, so the UI is not reset.
		if (m_curLang == lang)
		{
			return;
		}
		
		language = lang;
		UIMgr.instance.ResetAllUI();
		UIMgr.instance.SelectUIFont();

		// Passes true only when the game is already in UserPlatformLogin; in either case it goes
		// to that state with switch_lang set to true.
		bool isBackground = GlobalManager.instance.currentState.name == "UserPlatformLogin";
		GlobalManager.instance.GotoState("UserPlatformLogin", isBackground,
			JsonTree.Create("switch_lang", true));
	}
		
	/// <summary>
	/// Returns false only when the relevant hide flag is true: grow_hide for growth props, hide for
	/// all others.
	/// </summary>
	public static bool IsShowProp(string propName, bool isGrowProp)
	{
		bool isTrue = true;
		JsonTree cfg = ConfigManager.GetConfig("property_desc", propName);
		if (isGrowProp)
			return cfg.GetBool("grow_hide") != isTrue;
		else
			return cfg.GetBool("hide") != isTrue;
    }
	
	/// <summary>
	/// Non-int formats scale by 1000 first, so 0.0005 becomes 0.5 and counts as too small, while
	/// 0.002 becomes 2 and does not. Int formats compare the raw value, so 0.9 is too small.
	/// </summary>
	public static bool IsValueTooSmall(string propName, bool isGrowProp, float val)
	{
		JsonTree cfg = ConfigManager.GetConfig("property_desc", propName);
			
		string formatMode;
		if (isGrowProp)
		{
			formatMode = cfg.GetString("grow_display_format");
		}
		else
		{
			formatMode = cfg.GetString("display_format");
		}
		
		if (formatMode != "int")
		{
			val *= 1000; // 0. -> 000.
		}
		return val < 1.0f;
	}

	public static string GetPropRate(string propName, float val, int level)
	{
		JsonTree cfg = ConfigManager.GetConfig("property_desc", propName);
		
		bool isShowRate = cfg.GetBool("is_show_prop_rate");
		// When the flag is off, or the name has no case below, the result is an empty string; an
		// unknown name also logs an exception.
		if (isShowRate)
		{
			string formatCfg = cfg.GetString("prop_rate_display_format");
			// Each case converts the raw stat into a rate through DamageObject, passing level
			// where the conversion uses it, then formats the rate with the prop's rate format.
			switch (propName)
			{
			case "attack_speed":
				return FormatPropValue(DamageObject.GetAttackSpeed(val), formatCfg);
			case "hp_recover_value":
				return FormatPropValue(DamageObject.GetHpRecoverRate(val, level), formatCfg);
			case "rage_recover_value":
				return FormatPropValue(DamageObject.GetRageRecoverRate(val, level), formatCfg);		
			case "critical_attack":
				return FormatPropValue(DamageObject.GetCriticalRate(val, level), formatCfg);		
			case "miss":
				return FormatPropValue(DamageObject.GetMissRate(val, level), formatCfg);	
			case "blood_absorb":
				return FormatPropValue(DamageObject.GetBloodAbsorbRate(val, level), formatCfg);	
			case "heal_output":
				return FormatPropValue(DamageObject.GetHealUpgradeRate(val, level), formatCfg);	
			default:
				GlobalManager.LogException(new Exception("this prop no support show rate"));
				break;
			}
		}

		return string.Empty;
	}

	public static string FormatPropValue(string propName, float value)
	{
		return FormatPropValue(propName, value, false);
	}

	// for format hero prop display
	public static string FormatPropValue(string propName, float value, bool isGrowProp)
	{
		JsonTree cfg = ConfigManager.GetConfig("property_desc", propName);
		
		// Props with no property_desc entry fall back to whole-number formatting.
		if (cfg == null)
		{
			return FormatPropValue(value, "int");
		}

		string formatMode;
		if (isGrowProp)
		{
			formatMode = cfg.GetString("grow_display_format");
		}
		else
		{
			formatMode = cfg.GetString("display_format");
		}
		
		return FormatPropValue(value, formatMode);
	}
	
	// for format common value
	public static string FormatPropValue(float value, string formatMode)
	{		
		// if too small, float format will return to 0.00
		string formatValue = value.ToString();
		// Mode names match case-sensitively and formatting follows the current culture. For
		// 3.14159, int gives 3, float gives 3.14 and second gives 3.1s; any other mode string is
		// used directly as a .NET format string.
		if (formatMode == "int")
		{
			formatValue = value.ToString("f0");
		}
		else if (formatMode == "float")
		{
			formatValue = value.ToString("f2");
		}
		else if (formatMode == "percent")
		{
			// 20 -> 2000.00%
			formatValue = value.ToString("p");
		}
		else if (formatMode == "second")
		{
			// 20.0s
			formatValue = value.ToString("f1") + "s";
		}
		else
		{
			// else use custom
			formatValue = value.ToString(formatMode);
		}
		
		
		return formatValue;
	}
	
	public static void SortPropNameList(List<string> propNameList)
	{
		// A null or empty list is left untouched.
		if (null == propNameList || 0 == propNameList.Count)
		{
			return;
		}
		
		JsonTree propDescCfg = ConfigManager.GetConfig("property_desc");
		propNameList.Sort(delegate(string nameA, string nameB)
		{
			JsonTree propCfgA = propDescCfg.GetSubJsonTree(nameA);
			JsonTree propCfgB = propDescCfg.GetSubJsonTree(nameB);
			// Sorts ascending by each prop's sort value, using the subtraction as the comparison
			// result.
			return propCfgA.GetInt("sort") - propCfgB.GetInt("sort");
		});
	}
	
	// format num, 123456 -> 123万， 123.4567 -> 123.45万
	public static string FormatNumber(int n)
	{
		return FormatNumber( Convert.ToSingle(n) );
	}
	
	public static string FormatNumber(float n)
	{
		// Unit names and thresholds come from the locale_num entry for the current language, or
		// from the English entry when there is none.
		JsonTree cfg = ConfigManager.GetConfig("locale_num", language);
		// fallback to default value
		if (null == cfg)
		{
			cfg = ConfigManager.GetConfig("locale_num", LocalizationMgr.DEFAULT_LANGUAGE);
		}
		
		string intPart = n.ToString("f0");
		StringBuilder sb = new StringBuilder();
		float val = n;
		int threshold = cfg.GetInt("unit_1_val");
		// Values at or below the smallest unit print unformatted, so with unit_1_val 10000 both
		// 9999 and 10000 are returned as plain numbers.
		if (n <= threshold)
		{
			return n.ToString();
		}
		
		// Walks units from largest to smallest and skips unset ones. Each unit with a nonzero
		// count appends count plus unit, and the remainder carries down. Only unit 1 gets a
		// fraction: remainder / precision, zero-padded. For example, with unit_1_val 10000 and
		// precision 100, 1234567 gives 123 and remainder 4567, so the output is "123.45" plus the
		// unit.
		for (int i = 3; i > 0; --i)
		{
			int cfgVal = cfg.GetInt("unit_" + i + "_val");
			string unit = cfg.GetString("unit_" + i);
			
			if (string.IsNullOrEmpty(unit))
			{
				continue;
			}
			// Truncated count of this unit; a unit larger than the remaining value gives 0, and
			// nothing is appended for it.
			int units = (int)(val/((float)cfgVal));
			if (units > 0)
			{
				sb.Append(units);
				val = val%cfgVal;
				
				if ( (i == 1) && (val > 0.0f) )
				{
					int pres = cfg.GetInt("precision");
					if (val > 0.0f && pres > 0)
					{
						units = (int) (val/((float)pres));
						sb.Append(".");
						// The fraction is padded to one digit fewer than cfgVal/pres has. With
						// 10000/100 = 100 the format is D2, so remainder 567 becomes 5 and prints
						// as 05, giving 123.05.
						sb.Append(units.ToString("D" + ((cfgVal / pres).ToString().Length - 1)));
					}
				}
				sb.Append(unit);
			}
		}
		
		return sb.ToString();
	}

	/// <summary>
	/// Joins each time in the current culture's short time pattern, separated by commas with none
	/// at the end; an empty list gives an empty string.
	/// </summary>
	public static string FormatHours(List<DateTime> hours)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hours.Count; i++)
		{
			DateTime t = hours[i];
			sb.Append(t.ToString("t"));
			if ((i >= 0) && (i < hours.Count - 1))
			{
				sb.Append(",");
			}
		}
		return sb.ToString();
	}

	// eg. 8,12,21 -> 6:00,10:00,19:00
	public static string FormatServerHours(List<int> hours)
	{
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < hours.Count; i++)
		{
			int h = hours[i];
			DateTime t = GlobalManager.serverUTCTime;
			// Each hour is placed on the current server UTC date and then converted to local time;
			// an hour outside 0–23 makes the DateTime constructor throw.
			DateTime serverTime = new DateTime(t.Year, t.Month, t.Day, h, 0, 0);
			DateTime localTime = TimeMgr.instance.ServerHoursToLocalHours(serverTime);
			
			sb.Append(localTime.ToString("t"));
			if ((i >= 0) && (i < hours.Count - 1))
			{
				sb.Append(",");
			}
		}
		return sb.ToString();
	}

	[ContextMenu("Test")]
	public void __Test()
	{}
	/// <summary>
	/// Logs the local form of server hours 8, 12 and 21.
	/// </summary>
	public void Test()
	{
		string s;

		List<int> hours = new List<int>();
		hours.Add(8);
		hours.Add(12);
		hours.Add(21);
		
		s = FormatServerHours(hours);
		Debug.Log(s);
	}


}

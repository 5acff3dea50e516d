// Stand-in for Localization (NGUI 3.x): the key -> text dictionary, one column per language.
// The data is the text asset "Localization" (Resources/Localization.txt), CSV:
//   KEY,English,German,Chinese-S        <- header: then one column per language, named as the game names them
//   s_ok,OK,OK,确定                      <- a key, then its text in each language
// A field may be quoted ("...", a quote inside written "") to hold commas or line breaks; \n inside a value stands for a newline.
// Empty lines are skipped; a missing or empty cell falls back to the first language's text.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static string[] mLanguages = new string[0];
	static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static string mLanguage;
	static int mIndex = -1;
	static bool mLoaded;

	/// <summary>
	/// The selected language (the first known one until one is set); setting it selects that column.
	/// </summary>
	public static string language
	{
		get
		{
			Load(false);
			if (mLanguage == null && mLanguages.Length > 0) return mLanguages[0];
			return mLanguage;
		}
		set
		{
			Load(false);
			Select(value);
		}
	}

	/// <summary>
	/// Reads the dictionary again and selects the language; false when it has no such column.
	/// </summary>
	public static bool LoadDictionary(string lang)
	{
		Load(true);
		return Select(lang);
	}

	/// <summary>
	/// The key's text in the selected language; the key itself when it is not in the dictionary.
	/// </summary>
	public static string Get(string key)
	{
		Load(false);
		string[] values;
		if (key == null || !mDictionary.TryGetValue(key, out values)) return key;
		string text = mIndex >= 0 ? values[mIndex] : "";
		if (text.Length == 0 && values.Length > 0) text = values[0];
		return text;
	}

	static bool Select(string lang)
	{
		mLanguage = lang;
		mIndex = System.Array.IndexOf(mLanguages, lang);
		return mIndex >= 0;
	}

	static void Load(bool force)
	{
		if (mLoaded && !force) return;
		mLoaded = true;
		mLanguages = new string[0];
		mDictionary = new Dictionary<string, string[]>();
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset != null)
		{
			List<List<string>> rows = ParseCsv(asset.text);
			if (rows.Count > 0)
			{
				mLanguages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
				for (int r = 1; r < rows.Count; r++)
				{
					string[] values = new string[mLanguages.Length];
					for (int i = 0; i < values.Length; i++)
					{
						values[i] = i + 1 < rows[r].Count ? rows[r][i + 1].Replace("\\n", "\n") : "";
					}
					mDictionary[rows[r][0]] = values;
				}
			}
		}
		Select(mLanguage);
	}

	static List<List<string>> ParseCsv(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		text = text.TrimStart('\uFEFF') + "\n";
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c != '"') field.Append(c);
				else if (i + 1 < text.Length && text[i + 1] == '"') field.Append(text[++i]);
				else quoted = false;
			}
			else if (c == '"') quoted = true;
			else if (c == ',')
			{
				row.Add(field.ToString());
				field.Length = 0;
			}
			else if (c == '\n' || c == '\r')
			{
				if (row.Count == 0 && field.Length == 0) continue;
				row.Add(field.ToString());
				field.Length = 0;
				rows.Add(row);
				row = new List<string>();
			}
			else field.Append(c);
		}
		return rows;
	}
}

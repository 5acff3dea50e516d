using UnityEngine;

/// <summary>
/// The game's colours by name.
/// </summary>
public static class XColorTable
{
	public static Color NameToColor(this string colorName)
	{
		switch (colorName)
		{
		case "yellow": return Color.yellow;
		case "red": return Color.red;
		case "green": return Color.green;
		case "blue": return Color.blue;
		case "black": return Color.black;
		default: return Color.white;
		}
	}

	// ---- quality colours ----

	public static Color orange = new Color(1f, 0.5f, 0f);

	public static Color purple = new Color(0.64f, 0.21f, 0.93f);

	/// <summary>
	/// Quality 1 white, 2 green, 3 blue, 4 purple, 5 and above orange.
	/// </summary>
	public static Color QualityToColor(int quality)
	{
		Color[] colors = { Color.white, Color.green, Color.blue, purple, orange };
		return colors[Mathf.Clamp(quality, 1, colors.Length) - 1];
	}

	/// <summary>
	/// The colour as an NGUI BBCode tag, "[rrggbb]".
	/// </summary>
	public static string ColorToBBCode(Color c)
	{
		return string.Format("[{0:x2}{1:x2}{2:x2}]", Mathf.RoundToInt(c.r * 255), Mathf.RoundToInt(c.g * 255), Mathf.RoundToInt(c.b * 255));
	}
}

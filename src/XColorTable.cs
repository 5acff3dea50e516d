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
		case "orange": return orange;
		case "purple": return purple;
		default: return Color.white;
		}
	}

	public static Color orange = new Color(1f, 0.5f, 0f);

	public static Color purple = new Color(0.6f, 0.2f, 0.8f);
}

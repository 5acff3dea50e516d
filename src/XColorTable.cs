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
}

using UnityEngine;

/// <summary>
/// The game's colours.
/// </summary>
public static class XColorTable
{
	/// <summary>
	/// A quality's colour: white, green, blue, purple, then orange from 5.
	/// </summary>
	public static Color QualityToColor(int quality)
	{
		switch (quality)
		{
		case 2: return Color.green;
		case 3: return Color.blue;
		case 4: return new Color(0.63f, 0.13f, 0.94f);
		default: return quality >= 5 ? new Color(1f, 0.5f, 0f) : Color.white;
		}
	}
}

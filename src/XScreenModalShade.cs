using UnityEngine;

/// <summary>
/// The shade behind a modal screen: it covers the screens below, dark or clear, and takes the
/// clicks that would reach them.
/// </summary>
public class XScreenModalShade : MonoBehaviour
{
	public static void Show(GameObject owner, bool isDark, EventDelegate.Callback onClick)
	{
		GameObject shade = owner.FindSubObject("ModalShade");
		if (shade == null)
		{
			shade = new GameObject("ModalShade");
			shade.transform.parent = owner.transform;
			shade.AddComponent<XScreenModalShade>();
			shade.AddComponent<UISprite>().depth = -1;
			shade.AddComponent<BoxCollider>();
		}
		shade.GetComponent<UISprite>().color = new Color(0f, 0f, 0f, isDark ? 0.5f : 0f);
		shade.SetListener(onClick);
		shade.SetActive(true);
	}

	public static void Hide(GameObject owner)
	{
		GameObject shade = owner.FindSubObject("ModalShade");
		if (shade != null)
			shade.SetActive(false);
	}

	// ---- the guide's highlight ----

	/// <summary>
	/// Lights a round area of the shade (its child "Highlight"), centred on worldPos.
	/// </summary>
	public void SetAreaHighlight(Vector3 worldPos, int radius)
	{
		GameObject area = gameObject.FindSubObject("Highlight");
		if (area == null)
		{
			area = new GameObject("Highlight");
			area.transform.SetParent(transform, false);
			area.AddComponent<UISprite>().spriteName = "guide_highlight";
		}
		area.transform.position = worldPos;
		UISprite sprite = area.GetComponent<UISprite>();
		sprite.width = radius * 2;
		sprite.height = radius * 2;
	}
}

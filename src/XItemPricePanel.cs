using UnityEngine;

/// <summary>
/// What an item (its config row) fetches: the currency "sale_currency" on "icon", the amount
/// "sale_price" times the count on "price".
/// </summary>
public class XItemPricePanel : MonoBehaviour
{
	public void SetPrice(JsonTree item)
	{
		SetPrice(item, 1);
	}

	public void SetPrice(JsonTree item, int count)
	{
		gameObject.GetWidget<UISprite>("icon").SetSpriteName(item.GetString("sale_currency"));
		gameObject.GetWidget<UILabel>("price").text = (item.GetInt("sale_price") * count).ToString();
	}
}

using UnityEngine;

/// <summary>
/// A rank number: ranks 1 to 3 show their medal ("rank_no_1" ...), the others their number.
/// </summary>
public class XRankNo : MonoBehaviour
{
	public void SetNo(int rankNo)
	{
		bool isMedal = rankNo >= 1 && rankNo <= 3;
		UISprite medal = this.GetWidget<UISprite>("medal");
		UILabel no = this.GetWidget<UILabel>("no");
		medal.gameObject.SetActive(isMedal);
		no.gameObject.SetActive(!isMedal);
		if (isMedal)
			medal.spriteName = "rank_no_" + rankNo;
		else
			no.text = rankNo.ToString();
	}
}

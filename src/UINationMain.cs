/// <summary>
/// The main screen of the player's nation: its name, id, power, growth level and the bonuses
/// that level gives, and the player's corps.
/// </summary>
public class UINationMain : XUI
{
	protected override void OnShow(XEvent e)
	{
		base.OnShow(e);
		NationController nation = GlobalManager.main_actor.GetNationCotroller();
		xLabel("name").text = nation.nationName;
		xLabel("id").text = nation.nationID;
		xLabel("power").text = LocalizationMgr.FormatNumber(nation.nationPower);
		xLabel("grow").SetTextKey(ConfigManager.GetConfig("nation_grow", nation.nationLevel).GetString("name"));
		xLabel("energy").text = Bonus(nation.energyAddPercent);
		xLabel("stamina").text = Bonus(nation.staminaAddPercent);
		xLabel("money").text = Bonus(nation.moneyAddPercent);
		xLabel("corps").text = nation.corpsName;
	}

	static string Bonus(float percent)
	{
		return "+" + UnityEngine.Mathf.RoundToInt(percent * 100) + "%";
	}

	public static void Show()
	{
		UIMgr.instance.ShowUI("NationMainUI");
	}
}

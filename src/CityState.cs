/// <summary>
/// The city: shows MainUI, and returns to it when a screen of the city closes.
/// </summary>
public class CityState : GameState
{
	public CityState() : base("City")
	{
	}

	public override void Enter(JsonTree ps, bool isBackground)
	{
		UIMgr.instance.ShowUI("MainUI");
	}

	public override void ReturnToLastUI()
	{
		UIMgr.instance.ShowUI("MainUI");
	}
}

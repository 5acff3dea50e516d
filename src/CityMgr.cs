using UnityEngine;

/// <summary>
/// The way back to the city, after a battle or a playback.
/// </summary>
public class CityMgr
{
	static CityMgr s_instance = new CityMgr();

	public static CityMgr instance
	{
		get { return s_instance; }
	}

	public void EnterCity()
	{
		Debug.Log("enter the city");
		GlobalManager.instance.GotoState("City", false, null);
	}
}

using UnityEngine;

/// <summary>
/// The city: its camera (GlobalManager.mainCamera, tagged so that it is Camera.main) and MainUI,
/// which it returns to when a screen of the city closes.
/// </summary>
public class CityState : GameState
{
	public CityState() : base("City")
	{
	}

	public override void Enter(JsonTree ps, bool isBackground)
	{
		if (GlobalManager.mainCamera == null)
		{
			GlobalManager.mainCamera = new GameObject("MainCamera").AddComponent<Camera>();
			GlobalManager.mainCamera.tag = "MainCamera";
			GlobalManager.mainCamera.gameObject.AddComponent<CameraController>();
		}
		UIMgr.instance.ShowUI("MainUI");
	}

	public override void ReturnToLastUI()
	{
		UIMgr.instance.ShowUI("MainUI");
	}
}

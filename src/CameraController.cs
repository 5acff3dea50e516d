using UnityEngine;

/// <summary>
/// The main camera's controller: blurs the scene behind a modal screen that asks for it.
/// </summary>
public class CameraController : MonoBehaviour
{
	public bool isBlur;

	public void StartBlur()
	{
		isBlur = true;
	}

	public void StopBlur()
	{
		isBlur = false;
	}

	/// <summary>
	/// The scene the camera looks at ("City"...).
	/// </summary>
	public string state;

	public void GotoState(string stateName, JsonTree ps)
	{
		state = stateName;
	}
}

using UnityEngine;

/// <summary>
/// The components of the game's objects, each added on first use.
/// </summary>
public static class GameObjectComponentEx
{
	public static EventController GetEventController(this GameObject go)
	{
		return go.CheckAddComponent<EventController>();
	}

	public static PropController GetPropController(this GameObject go)
	{
		return go.CheckAddComponent<PropController>();
	}

	// ---- the player's tasks ----

	public static TaskController GetTaskController(this GameObject go)
	{
		return go.CheckAddComponent<TaskController>();
	}
}

using System;

/// <summary>
/// The player's tasks: the "task" property, a tree of the player's tasks by id, each with the
/// server time its reward was last taken ("take_time").
/// </summary>
public class TaskController : XActorBehaviour
{
	/// <summary>
	/// True for a task the player has whose reward was not taken yet today (the device's day).
	/// </summary>
	public bool IsCanTakeRewardToday(string taskID)
	{
		JsonTree task = gameObject.GetPropController().GetSubJsonTree("task." + taskID);
		if (task == null) return false;
		DateTime today = GlobalManager.serverLocalTime.Date;
		return task.GetTime("take_time").ToLocalTime().Date < today;
	}
}

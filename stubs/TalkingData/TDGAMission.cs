// Stand-in for TDGAMission (TalkingData Game Analytics SDK): records each call.
public static class TDGAMission
{
	public static void OnBegin(string missionId)
	{
		TalkingDataGA.Record("OnBegin", missionId);
	}

	public static void OnCompleted(string missionId)
	{
		TalkingDataGA.Record("OnCompleted", missionId);
	}

	public static void OnFailed(string missionId, string failedCause)
	{
		TalkingDataGA.Record("OnFailed", missionId, failedCause);
	}
}

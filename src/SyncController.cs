/// <summary>
/// Hands the quick-sync pushes that the server's replies carry to its listeners, as the event's ps.
/// </summary>
public class SyncController : XActorBehaviour
{
	public void SetQuickSyncListener(object owner, CsCallbackFunc cb)
	{
		gameObject.GetEventController().SetEventListener("quick_sync", owner, cb);
	}

	public void OnQuickSync(JsonTree sync)
	{
		gameObject.GetEventController().FireEvent("quick_sync", sync);
	}
}

/// <summary>
/// The player's items, a controller of the main actor.
/// </summary>
public class ItemController : XActorBehaviour
{
}

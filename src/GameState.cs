/// <summary>
/// A state of the game (login, city, battle...). GlobalManager goes from one to the next.
/// </summary>
public class GameState
{
	public string name;

	public GameState(string name)
	{
		this.name = name;
	}

	public virtual void Enter(JsonTree ps, bool isBackground)
	{
	}

	/// <summary>
	/// Shows the screen the state came back to after a screen of its own closed.
	/// </summary>
	public virtual void ReturnToLastUI()
	{
	}
}

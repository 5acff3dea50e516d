using System.Collections.Generic;

/// <summary>
/// The team war: the attack team is the list of hero uids in the "twm.attack_team" property.
/// </summary>
public class TwmController : XActorBehaviour
{
	public List<JsonTree> GetAttackTeamHeros()
	{
		PropController propCtrl = gameObject.GetPropController();
		List<JsonTree> heros = new List<JsonTree>();
		foreach (string uid in propCtrl.props.GetStringList("twm.attack_team"))
		{
			JsonTree hero = propCtrl.GetSubJsonTree("hero." + uid);
			if (hero != null) heros.Add(hero);
		}
		return heros;
	}
}

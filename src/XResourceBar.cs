using UnityEngine;

/// <summary>
/// The bar of the player's resources: a label per resource (money, diamond, energy and stamina,
/// the last two against their caps) that follows its changes and the level's.
/// </summary>
public class XResourceBar : MonoBehaviour
{
	static readonly string[] s_resources = { "money", "diamond", "energy", "stamina" };

	public void UpdateUI()
	{
		PropController propCtrl = GlobalManager.main_actor.GetPropController();
		MainActorController actorCtrl = GlobalManager.main_actor.GetMainActorController();
		foreach (string res in s_resources)
		{
			UILabel label = gameObject.GetWidget<UILabel>(res);
			label.text = propCtrl.GetString(res);
			if (res == "energy") label.text += "/" + actorCtrl.maxEnergy;
			if (res == "stamina") label.text += "/" + actorCtrl.maxStamina;
			propCtrl.SetPropertyChangeEventListener(res, this, e => UpdateUI());
		}
		propCtrl.SetPropertyChangeEventListener("level", this, e => UpdateUI());
	}
}

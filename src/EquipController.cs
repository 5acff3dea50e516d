/*
 * Sends equipment upgrade requests to the server for one equip uid. The star-level upgrade sends
 * only that uid, and the rank upgrade also sends the player uid read from the property controller.
 * Both ignore the response body.
 */
using UnityEngine;

public class EquipController : XActorBehaviour 
{
	protected override void OnStart()
	{
		base.OnStart();

		m_psCtrl = this.gameObject.GetPropController();
		m_itemCtrl = this.gameObject.GetItemController();
		m_heroCtrl = this.gameObject.GetHeroController();
	}

	public void UpgradeStarLevel(string equip_uid)
	{
		JsonTree jstree = new JsonTree();
		jstree.Add ("equip_uid", equip_uid);

		GlobalManager.requestMgr.Request("/equip/upgrade_star_level", jstree, (url, body, error, retmsg) =>
		{
		}
		);
	}

	public void UpgradeRank(string equip_uid)
	{
		JsonTree jstree = new JsonTree();
		jstree.Add("equip_uid", equip_uid);
		// m_psCtrl is assigned in OnStart, so UpgradeRank must not be called before OnStart has
		// run.
		jstree.Add("uid",m_psCtrl.GetString ("uid"));

		GlobalManager.requestMgr.Request("/equip/upgrade_rank", jstree, 
			(url, body, error, retmsg) =>
		{
			if (error != "ok") return;
		});
	}

	private ItemController m_itemCtrl;

	private PropController m_psCtrl;

	private HeroController m_heroCtrl;
}

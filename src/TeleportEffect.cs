/*
 * Moves the master to the grid cell in front of the first target and turns it to face that target.
 * An optional start fx plays at the departure point, and on Stop fx_id plays wherever the master
 * stands. Start stops and returns false when there is no target or no front grid position.
 */
using UnityEngine;
using System.Collections.Generic;

/*!--
	\~chinese
	瞬移
	@see XEffect
	\~english
	TeleportEffect.
	
	--!*/
public class TeleportEffect : XObjectEffect {

	public TeleportEffect(JsonTree prop) : base(prop)
	{
	}

	public override bool Start()
	{
		base.Start();

		string startFxID = m_prop.GetString("start_fx_id");
		if(!string.IsNullOrEmpty (startFxID)) 
		{
            var startFxData = JsonTree.AllocateJsonTree();
			startFxData.SetString("fx_id", startFxID);
			// The position is read before the move, so the start fx marks where the master left
			// from.
			startFxData.SetObject("src_pos", this.gameObject.GetPosition());
			startFxData.SetObject("sender", this.gameObject);
			startFxData.SetString("belong_skill_id", m_skillProp.GetString("id"));
			ObjectBuilder.CreateFxEffect(startFxData);
		}

		List<GameObject> targets = m_prop.GetObject("targets") as List<GameObject>;
		if(targets == null || targets.Count == 0)
		{
			Stop();
			return false;
		}
			
		GameObject target = targets[0];
		// A null result means there is no usable cell in front of the target, and the teleport is
		// aborted.
		Vector3? frontGridPos = target.GetFrontGridPosition (1);
		if (!frontGridPos.HasValue)
		{
			Stop();
			return false;
		}

		{
			this.gameObject.SetPosition(frontGridPos.Value);
		}

		if(target != null) this.gameObject.LookAt(target);

		return true;
	}

	public override void Stop()
	{
		base.Stop();

		string fxID = m_prop.GetString("fx_id");
		if(!string.IsNullOrEmpty(fxID) && !this.gameObject.IsNullOrDead())
		{
            var fxData = JsonTree.AllocateJsonTree ();
			fxData.SetString("fx_id", fxID);
			fxData.SetObject("src_pos", this.gameObject.GetPosition());
			fxData.SetObject("sender", this.gameObject);
			ObjectBuilder.CreateFxEffect(fxData);
		}
	}
}

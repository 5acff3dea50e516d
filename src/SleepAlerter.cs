/*
 * Trigger that wakes a unit: when an XObject hostile to alerter_object enters, it sends that unit
 * to Alert and destroys this trigger.
 */
using UnityEngine;

public class SleepAlerter : MonoBehaviour {
	
	public GameObject alerter_object {get;set;}
	
	void OnTriggerEnter(Collider col)
	{
		if(col.gameObject.tag!="XObject") return;
		
		if(col.gameObject.GetCombatController().IsEnemy(alerter_object))
		{
			alerter_object.GetBehaviorController().GotoState("Alert");
			Destroy(this.gameObject);
		}
	}
	
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How the unit looks. Nothing is drawn: the fx on the unit and the texts that float up from it
/// are kept as records, with the scale.
/// </summary>
public class AvatarController : XObjectBehaviour
{
	class Fx
	{
		public string id;
		public float endTime;
	}

	Dictionary<string, Fx> m_fxs = new Dictionary<string, Fx>();
	float m_scaleTarget = -1;
	float m_scaleSpeed;

	public List<string> flowTexts = new List<string>();

	/// <summary>
	/// The ids of the fx on the unit now.
	/// </summary>
	public List<string> fxIDs
	{
		get
		{
			List<string> ids = new List<string>();
			foreach (Fx fx in m_fxs.Values) ids.Add(fx.id);
			return ids;
		}
	}

	public string AddFX(GameObject sender, string fxID)
	{
		return AddFX(sender, null, fxID, null, 0);
	}

	public string AddFX(GameObject sender, string fxID, string skillID)
	{
		return AddFX(sender, null, fxID, skillID, 0);
	}

	/// <summary>
	/// An fx with a keepTime goes by itself after that time; the others stay until removed.
	/// </summary>
	public string AddFX(GameObject sender, JsonTree fxProp, string fxID, string skillID, float keepTime)
	{
		string uid = LocalUIDGenerator.NextUID();
		m_fxs[uid] = new Fx { id = fxID, endTime = keepTime > 0 ? Time.time + keepTime : float.MaxValue };
		return uid;
	}

	public void RemoveFX(string fxUID)
	{
		if (fxUID != null) m_fxs.Remove(fxUID);
	}

	public void RemoveAllFX()
	{
		m_fxs.Clear();
	}

	public void FlowText(string text, string style, string color)
	{
		flowTexts.Add(text);
	}

	public void FlowTextByID(string textID)
	{
		FlowTextByID(textID, null);
	}

	public void FlowTextByID(string textID, string arg)
	{
		string text = Localization.Get(textID);
		FlowText(string.IsNullOrEmpty(arg) ? text : text + " " + arg, "flow_buf", null);
	}

	public void FlowBuffText(string numericType, bool isBuff)
	{
		FlowText(Localization.Get(numericType) + (isBuff ? " +" : " -"), "flow_buf", isBuff ? "green" : "red");
	}

	public void ShowCombatBloodBar()
	{
	}

	public void HiddenCombatBloodBar()
	{
	}

	public void SetVisible(bool visible)
	{
	}

	public void FadeOut(int duration)
	{
	}

	/// <summary>
	/// Scales the unit towards targetScale at speed a second.
	/// </summary>
	public string Scale(float targetScale, float speed)
	{
		m_scaleTarget = targetScale;
		m_scaleSpeed = speed;
		return LocalUIDGenerator.NextUID();
	}

	public void CancelScale(string scaleUID)
	{
		m_scaleTarget = -1;
	}

	protected override void OnFrameUpdate()
	{
		foreach (var kv in new List<KeyValuePair<string, Fx>>(m_fxs))
		{
			if (kv.Value.endTime <= Time.time) m_fxs.Remove(kv.Key);
		}
		if (m_scaleTarget < 0) return;
		float s = Mathf.MoveTowards(transform.localScale.x, m_scaleTarget, m_scaleSpeed * Time.deltaTime);
		transform.localScale = new Vector3(s, s, s);
	}
}

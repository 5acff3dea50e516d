using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The unit's animations. Nothing is drawn: the clip lengths come from the "animation" config
/// row of the unit's model (its "res_path"), and the clip's time runs on the unit's own clock,
/// which stops while the unit is paused. Animation events fire at a point of the clip that plays.
/// </summary>
public class AnimationController : XObjectBehaviour
{
	class AnimationEvent
	{
		public float time;
		public EventDelegate.Callback cb;
	}

	JsonTree m_clips;
	float m_time;
	float m_clipStart;
	List<AnimationEvent> m_events = new List<AnimationEvent>();

	public string currentClip { get; private set; }
	public string currentSound { get; private set; }

	JsonTree clips
	{
		get
		{
			if (m_clips == null) m_clips = ConfigManager.GetConfig("animation", gameObject.GetPropController().GetString("res_path")) ?? new JsonTree();
			return m_clips;
		}
	}

	public bool HaveState(string anim)
	{
		return anim != null && clips.ContainsKey(anim);
	}

	public float GetAnimationLength(string anim)
	{
		return anim != null ? clips.GetFloat(anim) : 0;
	}

	public void Play(string anim)
	{
		Play(anim, false, null);
	}

	public void Play(string anim, JsonTree ps)
	{
		Play(anim, false, ps);
	}

	public void Play(string anim, bool loop, JsonTree ps)
	{
		currentClip = anim;
		currentSound = ps != null ? ps.GetString("sound") : null;
		m_clipStart = m_time;
	}

	/// <summary>
	/// Calls cb when the playing clip reaches time (a part of its length: 1 is its end).
	/// </summary>
	public void AddAnimationEvent(float time, EventDelegate.Callback cb)
	{
		m_events.Add(new AnimationEvent { time = m_clipStart + time * GetAnimationLength(currentClip), cb = cb });
	}

	public void ClearAnimationEvent()
	{
		m_events.Clear();
	}

	protected override void OnFrameUpdate()
	{
		m_time += Time.deltaTime;
		foreach (AnimationEvent e in m_events.ToArray())
		{
			if (e.time > m_time || !m_events.Remove(e)) continue;
			e.cb();
		}
	}

	/// <summary>
	/// The attach point (a bone) of that name under the unit, made when the model lacks it.
	/// </summary>
	public GameObject CheckFindAttach(string attachName)
	{
		Transform t = transform.Find(attachName);
		if (t != null) return t.gameObject;
		GameObject attach = new GameObject(attachName);
		attach.transform.parent = transform;
		attach.transform.localPosition = Vector3.zero;
		return attach;
	}
}

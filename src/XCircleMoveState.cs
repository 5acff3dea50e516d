/*
 * Moves the "sender" object from cfg along a DOTween Catmull-Rom path built from state_ps. The
 * path is a list of float triples in the sender's local space, and x is mirrored when the sender
 * faces against the attack direction. Pause and Resume pause and replay the sender's tweens. When
 * the tween completes, the unit returns to its previous state.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class XCircleMoveState : XBehaviorState {

    protected GameObject m_sender;
    protected IState.STATE m_state;

    public XCircleMoveState(string name, BehaviorController ctrl) : base(name, ctrl) {
    }

    public override void  Start(JsonTree cfg) {
        base.Start(cfg);

        m_sender = cfg.GetObject("sender") as GameObject;

        float keep_time = state_ps.GetFloat("keep_time");
        List<float> paths = state_ps.GetFloatList("path");

        // An empty path or a missing or dead sender ends the state at once.
        if (paths.Count == 0 || m_sender.IsNullOrDead()) {
            OnFinish();
            return;
        }

        Vector3 attack_direction = GlobalManager.GetAttackDirection();
        int delta_x;
        // For example, a sender facing away from the attack direction gets delta_x -1, so the
        // local point (1,0,2) becomes (-1,0,2).
        if (Vector3.Dot(m_sender.transform.forward, attack_direction) > 0) {
            delta_x = 1;
        } else {
            delta_x = -1;
        }

        // Every three floats make one point, so nine floats give three points.
        Vector3[] paths_3 = new Vector3[paths.Count / 3];
		Transform tran = m_sender.transform;
        Vector3 worldPos = tran.position;
        Vector3 localPos = tran.localPosition;
		int j=0;
        for (int i=0;i<paths.Count;i =i+3) {
			// Points are converted to world space with the sender's transform as it stands at
			// Start.
			Vector3 p = tran.TransformPoint(new Vector3(paths[i] * delta_x, paths[i + 1], paths[i + 2]));
            paths_3[j] = p;
			j++;

        }
        // SetOptions(true) closes the path, with a resolution of 10 per segment, over keep_time
        // seconds.
        tran.DOPath(paths_3, keep_time, PathType.CatmullRom, PathMode.Full3D, 10)
            .SetOptions(true)
            .OnComplete(delegate() {
                OnFinish();
            });

    }

    public override void Pause() {
        base.Pause();
        if (!m_sender.IsNullOrDead()) {
            m_sender.transform.DOPause();
        }
    }

    public override void Resume() {
        base.Resume();
        if (!m_sender.IsNullOrDead()) {
            m_sender.transform.DOPlay();
        }
    }

    /// <summary>
    /// The previous state is resumed only while this unit is still alive.
    /// </summary>
    private void OnFinish() {
        if (!gameObject.IsNullOrDead()) {
            m_behaviorCtrl.ResumeLastState();
        }
    }
	#region intererface
	public override bool IsCanUseActivateSkill ()
	{
		return false;
	}
    #endregion
}

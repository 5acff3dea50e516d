/*
 * A short random pause between Alert decisions. Start sets a deadline 0.4 to 0.8 seconds ahead of
 * GetTime, and Update returns to Alert once that deadline passes; events are ignored.
 */
using System;
using UnityEngine;

public class XAlertWaitState : XBehaviorState {

    private bool m_autoFindEnemy = false;
    private bool m_autoUseSkill  = false;
    private float m_timeOver = 0.0f;

    public XAlertWaitState(string name, BehaviorController ctrl)
        : base(name, ctrl)
    {
    }

    public override void Start(JsonTree cfg)
    {
        base.Start(cfg);
        this.m_timeOver = GetTime() + UnityEngine.Random.Range(0.4f, 0.8f);

    }

    public override void Update()
    {
        if(GetTime() > m_timeOver)
        {
            m_behaviorCtrl.GotoState("Alert");
        }
    }

    public override void OnEvent(JsonTree e)
    {
    }
}

/*
 * Tracks the player's daily, VIP and consecutive sign-ins from the "signin" prop tree and monthly
 * config. It tells the guide controller whether a sign-in action is pending, checking at start, on
 * each change to "signin", and on every smart update. Requests go to the server through the
 * request manager.
 */
using System;
using System.Collections.Generic;

public class SignInController : XActorBehaviour
{
    JsonTree m_signInProp;

    PropController m_propCtrl;

    protected override void OnStart()
    {
        m_signInProp = gameObject.GetPropController().GetSubJsonTree("signin");
        m_propCtrl = gameObject.GetPropController();

        CheckIsNeedHandle();
        m_propCtrl.SetPropertyChangeEventListener("signin", this, (XEvent e) =>
        {
            CheckIsNeedHandle();
        });

        m_waitInterval = 600; // 10分钟就够了
        StartSmartUpdate();
    }

    /// <summary>
    /// Flags a pending action if a normal sign-in is open, a VIP sign-in is open at the player's
    /// VIP level, or at least 3 consecutive sign-ins are waiting to be claimed.
    /// </summary>
    void CheckIsNeedHandle()
    {
        GuideController guideController = gameObject.GetGuideController();
        bool isNeedHandle = false;
        DateTime nsignIn = m_signInProp.GetTime("signin_time", DateTime.MinValue);

        if (this.IsCanNormalSignIn())
        {
            isNeedHandle = true;
        }
        else if (IsCanVipSignIn(m_propCtrl.GetInt("vip_level")))
        {
            isNeedHandle = true;
        }
        else if(this.consecSignInCount >= 3 )
        {
            isNeedHandle = true;
        }

        guideController.SetHandleState("signin", isNeedHandle);
    }

    override protected void SmartUpdate()
    {
        base.SmartUpdate();
        CheckIsNeedHandle();
    }

    // 获取签到列表
    public List<JsonTree> GetSignInList()
    {
        List<JsonTree> retList = new List<JsonTree>();
        DateTime now = todayZeroTime; // 以零点为准
        int curYear = now.Year;
        int curMonth = now.Month;
        string curMonthStr = curYear + "_" + curMonth;
        JsonTree currMonthTree = ConfigManager.GetConfig("signin", curMonthStr);

        int signin_begin_id = currMonthTree.GetInt("begin_id");
        int monthDays = DateTime.DaysInMonth(curYear, curMonth);
        int signin_end_id = signin_begin_id + monthDays;
        JsonTree signInListTree = ConfigManager.GetConfig("signin_list");
        for (int index = signin_begin_id; index < signin_end_id; index++)
        {
            JsonTree signItemDetailTree = signInListTree.GetSubJsonTree(index.ToString());
            retList.Add(signItemDetailTree);
        }

        return retList;
    }

    // 请求签到
    public void SignIn(UIEventCallback cb)
    {
        // The pooled tree is freed only in the response callback, so the callback runs on both
        // success and error. The callback gets data either way.
        JsonTree msg = JsonTree.AllocateJsonTree();
        msg.Clear();

        GlobalManager.requestMgr.Request("/signin/signin", msg, delegate(string url, JsonTree req, string e, JsonTree data)
        {
            JsonTree.FreeJsonTree(msg);

            if (cb != null)
            {
                cb(data);
            }
        });
    }

    // 能否普通签到
    public bool IsCanNormalSignIn()
    {
        // Open once 24 or more hours have passed since the last sign-in. A missing time reads as
        // DateTime.MinValue and so always qualifies.
        DateTime last_signtime = m_signInProp.GetTime("signin_time", DateTime.MinValue);
        if (XDateEx.GetHoursBetween(last_signtime, GlobalManager.serverUTCTime) >= 24)
        {
            return true;
        }
        return false;
    }

    // 是否可以VIP签到
    public bool IsCanPromptVipSignIn()
    {
        // The maximum level removes the level check, so this only asks whether today offers an
        // unclaimed VIP reward.
        return IsCanVipSignIn(int.MaxValue);
    }

    // 是否可以VIP签到
    public bool IsCanVipSignIn(int myVipLevel)
    {
        DateTime now = GlobalManager.serverUTCTime;
        DateTime nsignIn = m_signInProp.GetTime("signin_time", DateTime.MinValue);
        DateTime lastvipsignin_time = m_signInProp.GetTime("vip_signin_time", DateTime.MinValue);
        // A VIP sign-in needs a normal sign-in within the last 24 hours and no VIP sign-in in that
        // window.
        if (XDateEx.GetHoursBetween(nsignIn, now) <= 24)
        {
            if (XDateEx.GetHoursBetween(lastvipsignin_time, now) <= 24)
            {
                return false;
            }

            int curYear = now.Year;
            int curMonth = now.Month;
            string curMonthStr = curYear + "_" + curMonth;
            JsonTree currMonthTree = ConfigManager.GetConfig("signin", curMonthStr);

            int signin_begin_id = currMonthTree.GetInt("begin_id");
            // Today's entry is begin_id + signInCount - 1, because signInCount already includes
            // today's normal sign-in.
            JsonTree todayCfg = ConfigManager.GetConfig("signin_list", signin_begin_id + signInCount - 1);
            if (todayCfg == null)
            {
                GlobalManager.LogError("signin cfg null, beginID:" + signin_begin_id + " signInCount:" + signInCount);
                return false;
            }

            int reward_vip = todayCfg.GetInt("vip");
            // A vip value of 0 means the day has no VIP reward.
            if (reward_vip > 0 && myVipLevel >= reward_vip)
            {
                return true;
            }
        }
        return false;
    }

    // 领取连续签到奖励
    public void GetConsecSignInRewards(UIEventCallback cb)
    {
        if (this.consecSignInCount < 3)
        {
            UIMgr.instance.ShowMessage("s_error_consec_signin_count_no_enough");
            return;
        }

        JsonTree msg = JsonTree.AllocateJsonTree();
        msg.Clear();

        GlobalManager.requestMgr.Request("/signin/getConsecSigninRewards", msg, delegate(string url, JsonTree req, string e, JsonTree data)
        {
            JsonTree.FreeJsonTree(msg);

            if (cb != null)
            {
                cb(data);
            }
        });
    }

    //获取签到次数
    public int signInCount
    {
        get
        {
            // Counts from an earlier month or year read as 0, so the count restarts each month.
            int count = m_signInProp.GetInt("signin_count");
            DateTime dt = m_signInProp.GetTime("signin_time", DateTime.MinValue);
            if (dt.Month !=GlobalManager.serverUTCTime.Month || dt.Year != GlobalManager.serverUTCTime.Year)
            {
                return 0;
            }
            return count;
        }
    }

    public int consecSignInCount
    {
        get
        {
            int count = m_signInProp.GetInt("consec_signin_count");
            return count;
        }
    }

    public int todaySignInDate
    {
        get
        {
            DateTime nsignIn = m_signInProp.GetTime("signin_time", DateTime.MinValue);
            // A sign-in within the last 24 hours is already counted, so one is taken off.
            if (XDateEx.GetHoursBetween(nsignIn, GlobalManager.serverUTCTime) < 24)
            {
                return signInCount - 1;
            }
            return signInCount;
        }
    }

    DateTime todayZeroTime
    {
        get
        {
            // Day boundaries fall at the configured reset hour. Before that hour, the boundary is
            // the previous day's.
            DateTime now = XDateEx.GetSpecifiedHourTime(ConfigManager.misc.GetInt("signin_reset_time"), 0);
            if (GlobalManager.serverLocalTime.Hour < ConfigManager.misc.GetInt("signin_reset_time")) // 当前服务器时间小于6点
            {
                return now.AddDays(-1);
            }
            return now;
        }
    }
}

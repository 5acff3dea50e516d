/*
 * Keeps the player's friend list and friend requests, reading friend state from the main actor's
 * "friend" property subtree and sending each friend action to the server as a request. Query
 * methods read sub-trees of the cached m_friend, so OnStart must run before any of them. Action
 * methods check local limits, cooldowns or VIP levels first, then send a request and run the
 * caller's callback from the reply handler. On start, and on each change of the "friend" property,
 * it updates two guide handle states so the UI can flag incoming requests and friends with stamina
 * to take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
public class FriendController : XActorBehaviour
{
    /// <summary>
    /// Cached "friend" subtree of the main actor's properties; every list, count and cooldown
    /// getter below reads through it, and it stays null until OnStart runs.
    /// </summary>
    private JsonTree m_friend;
    private PropController m_propCtrl;

    protected override void OnStart()
    {
        base.OnStart();
        // Properties come from the global main actor here, while the change listener below is
        // registered on this object's own property controller.
        m_propCtrl = GlobalManager.main_actor.GetPropController();
        m_friend = m_propCtrl.GetSubJsonTree("friend");
        // The listener re-checks the guide flags on each later change; the direct call after it
        // covers the state already present at start.
        this.gameObject.GetPropController().SetPropertyChangeEventListener("friend", this,delegate(XEvent e)
        {
            CheckIsFriendEventNeedHandle();
        });
        CheckIsFriendEventNeedHandle();
    }
    private void CheckIsFriendEventNeedHandle()
    {
        var f_ctrl = this.gameObject.GetFeatureController();
        // While the friend feature is closed both guide states are left as they were.
        if (!f_ctrl.IsFeatureOpen("friend")) { return; }
        var guide_ctrl= this.gameObject.GetComponent<GuideController>();
        // True when at least one incoming request exists in "requests".
        guide_ctrl.SetHandleState("actor.friend.requset", GetFriendRequestList().Count > 0);
        var friends = GetFriendList();
        bool needStamina = false;
        // The loop stops at the first friend with stamina above zero, so the flag is true if any
        // friend has stamina waiting to be taken.
        foreach (var pair in friends)
        {
            JsonTree friend = pair.Value as JsonTree;
            if (friend.GetFloat("stamina") > 0)
            {
                needStamina = true;
                break;
            }
        }
        guide_ctrl.SetHandleState("actor.friend.friendList", needStamina);
    }
    /// <summary>
    /// 发起好友Request
    /// </summary>
    public void RequestAddFriend(string uid, EventDelegate.Callback cb)
    {
        // Only the friend count is checked here, not pending requests. For example, with a limit
        // of 50 and 50 friends, the error shows and no request is sent.
        if (isFriendCountMax)
        {
            UIMgr.instance.ShowMessage("s_error_friend_count_is_max");
        }
        else
        {
            JsonTree req = new JsonTree();
            req.SetString("uid", uid);
            // The handler does not read err; it shows the success message and runs cb whenever the
            // reply arrives.
            GlobalManager.requestMgr.Request("/friend/requestAddFriend", req, delegate(string url, JsonTree reqargs, string err, JsonTree data)
            {
                UIMgr.instance.ShowMessage("s_request_add_friend_success");
                if (cb != null) { cb(); }
            }, true);
        }
    }

    /// <summary>
    /// 主动取消好友申请
    /// </summary>
    /// <param name="uid"></param>
    public void CancelRequestAddFriend(string uid, EventDelegate.Callback cb)
    {
        JsonTree req = new JsonTree();
        req.SetString("uid", uid);
        GlobalManager.requestMgr.Request("/friend/cancelRequestAddFriend", req, delegate(string url, JsonTree reqargs, string err, JsonTree data)
        {
            if (cb != null) { cb(); }
        }, true);
    }
    /// <summary>
    /// 主动删除好友
    /// </summary>
    /// <param name="uid"></param>
    public void DelFriend(string uid, EventDelegate.Callback cb)
    {
        JsonTree req = new JsonTree();
        req.SetString("uid", uid);
        GlobalManager.requestMgr.Request("/friend/delFriend", req, delegate(string url, JsonTree reqargs, string err, JsonTree data)
        {
            // Any reply other than "ok" is shown as a localized error and cb is skipped.
            if (err != "ok")
            {
                UIMgr.instance.ShowMessage(Localization.Get(err));
                return;
            }
            // Applies the returned change_set to this object's properties so local state is
            // updated before cb runs.
            var change_set = data.GetSubJsonTree("change_set");
            this.gameObject.GetPropController().UpdatePropertySet(change_set);
            if (cb != null) { cb(); }
        }, true);
    }

    /*
    * @ method   AgreeAddFriend
    * @ depict   agree add friend
    */
    public void AgreeAddFriend(string uid, EventDelegate.Callback cb)
    {
        JsonTree req = new JsonTree();
        req.SetString("uid", uid);
        GlobalManager.requestMgr.Request("/friend/agreeAddFriend", req, delegate(string url, JsonTree reqargs, string err, JsonTree data)
        {
            if (cb != null) { cb(); }
        }, true);
    }
    /*
    * @ method   RefuseAddFriend
    * @ depict   refuse add friend
    */
    public void RefuseAddFriend(string uid, EventDelegate.Callback cb)
    {
        JsonTree req = new JsonTree();
        req.SetString("uid", uid);
        GlobalManager.requestMgr.Request("/friend/refuseAddFriend", req, delegate(string url, JsonTree reqargs, string err, JsonTree data)
        {
            if (cb != null) { cb(); }
        }, true);
    }
    /*
    * @ method   ClearAllRequest
    * @ depict   clear all add friend request
    */
    public void ClearAllRequest(EventDelegate.Callback cb)
    {
        JsonTree req = new JsonTree();
        // The body is empty because the request clears every pending request rather than one uid.
        GlobalManager.requestMgr.Request("/friend/clearAllAddFriendRequest", req, delegate(string url, JsonTree reqargs, string err, JsonTree data)
        {
            if (cb != null) { cb(); }
        }, true);
    }
    /*
    * @ method   GiveStamina
    * @ depict   give stamina
    */
    public void GiveStamina(string uid, EventDelegate.Callback cb)
    {
        // GetFriend looks the friend up by uid, and the cooldown check reads that friend's uid
        // back out.
        var friend = GetFriend(uid);
        if (!IsCanGiveStamina(friend))
        {
            UIMgr.instance.ShowMessage("s_error_give_stamina_tomorrow");
            return;
        }
        JsonTree req = new JsonTree();
        req.SetString("uid", uid);
        GlobalManager.requestMgr.Request("/friend/giveStamina", req, delegate(string url, JsonTree reqargs, string err, JsonTree data)
        {
            if (cb != null) {
                // The success message is built only when cb is set; it fills in the friend's name
                // and the configured stamina amount, not a value from the reply.
                UIMgr.instance.ShowMessage(string.Format(Localization.Get("s_give_friend_stamina_success"), friend.GetString("name"), ConfigManager.misc.GetInt("friend_give_stamina")));
                cb(); 
            }
        }, true);
    }

    /*
  * @ method   GiveAllStamina
  * @ depict   give all stamina
  */
    public void GiveAllStamina(EventDelegate.Callback cb)
    {
        int vip_level_limit = ConfigManager.misc.GetInt("friend_give_all_stamina_vip_level");
        int vip_level = m_propCtrl.GetInt("vip_level");
        // The player needs a VIP level of at least the limit. For example, with a limit of 5 and
        // level 3 the tip shows 5 and no request is sent; level 5 passes.
        if (vip_level_limit > vip_level)
        {
            string str = string.Format(Localization.Get("s_friend_open_vip_tip"), vip_level_limit);
            UIMgr.instance.ShowMessage(str);
            return;
        }

        GlobalManager.requestMgr.Request("/friend/giveAllStamina", new JsonTree(), delegate(string url, JsonTree reqargs, string err, JsonTree data)
        {
            if (cb != null)
            {
                // The number of friends served is read from "count" in the reply.
                string str = string.Format(Localization.Get("s_give_n_friend_stamina"), data.GetInt("count"));
                UIMgr.instance.ShowMessage(str);
                cb();
            }
        }, true);
    }

    /*
* @ method   TakeAllStamina
* @ depict   take all stamina
*/
    public void TakeAllStamina(EventDelegate.Callback cb)
    {
        int vip_level_limit = ConfigManager.misc.GetInt("friend_take_all_stamina_vip_level");
        int vip_level = m_propCtrl.GetInt("vip_level");
        if (vip_level_limit > vip_level)
        {
            string str = string.Format(Localization.Get("s_friend_open_vip_tip"), vip_level_limit);
            UIMgr.instance.ShowMessage(str);
            return;
        }

        GlobalManager.requestMgr.Request("/friend/takeAllStamina", new JsonTree(), delegate(string url, JsonTree reqargs, string err, JsonTree data)
        {
            // This one error key is shown through its localized template. Any other non-"ok" err
            // is shown as the raw string and cb is skipped.
            if (err == "s_error_take_stamina_tomorrow")
            {
                UIMgr.instance.ShowMessage(string.Format(Localization.Get("s_error_take_stamina_tomorrow"), maxFriendCount));
                return;
            }
            if (err != "ok")
            {
                UIMgr.instance.ShowMessage(err);
                return;
            }

            if (cb != null)
            {
                string str = string.Format(Localization.Get("s_take_n_friend_stamina"), data.GetInt("count"));
                UIMgr.instance.ShowMessage(str);
                cb();
            }
        }, true, true);
    }

    /*
    * @ method   TakeStamina
    * @ depict   take stamina
    */
    public void TakeStamina(string uid, EventDelegate.Callback cb)
    {
        var friend = GetFriend(uid);
        // The local check passes only when the friend's stamina value is above zero.
        if (!IsCanTakeStamina(friend))
        {
            UIMgr.instance.ShowMessage("s_error_stamina_had_get");
            return;
        }
        JsonTree req = new JsonTree();
        req.SetString("uid", uid);
        GlobalManager.requestMgr.Request("/friend/takeStamina", req, delegate(string url, JsonTree reqargs, string err, JsonTree data)
        {
            if (err == "s_error_take_stamina_tomorrow")
            {
                UIMgr.instance.ShowMessage(string.Format(Localization.Get("s_error_take_stamina_tomorrow"), maxFriendCount));
                return;
            }
            if (err != "ok")
            {
                UIMgr.instance.ShowMessage(err);
                return;
            }
            if (cb != null)
            {
                // The floating tip uses the configured stamina amount rather than a value from the
                // reply.
                UIFlowTip.FlowGetResourceTip("stamina", UnityEngine.Vector3.zero, ConfigManager.misc.GetInt("friend_give_stamina"));
                cb();
            }
        }, true, true);
    }
    #region
    /// <summary>
    /// Checks run in order: combined requests and friends against the limit, the player's own name,
    /// then an existing friend with that exact name. Only after all three pass does it search,
    /// confirm with a message box and send the add request.
    /// </summary>
    public void SearchFriendAndFriend(string name_or_id, EventDelegate.Callback cb)
    {
        if (isRequestFriendCountMax)
        {
            UIMgr.instance.ShowMessage("s_error_request_friend_count_is_max");
            return;
        }
        if (name_or_id == m_propCtrl.GetString("name"))
        {
            UIMgr.instance.ShowMessage("s_error_can_not_add_yourself_as_friend");
            return;
        }
        if (GetFriendByName(name_or_id) != null)
        {
            UIMgr.instance.ShowMessage("s_error_is_your_friend");
            return;
        }
        var req = new JsonTree();
        req.SetString("name", name_or_id);
        SearchFriend(name_or_id, delegate(JsonTree info)
        {
            UIMgr.instance.ShowMessageBox(string.Format(Localization.Get("s_make_sure_request_add_friend"), info.GetString("name")), MessageBoxMode.OK_CANCEL, delegate(JsonTree sel)
            {
                // Only a choice with btnIndex 1 sends the request, using the uid from the search
                // result; any other index drops it.
                if (sel.GetInt("btnIndex") == 1)
                {
                    RequestAddFriend(info.GetString("uid"), cb);
                }
            }, string.Empty);
        });
    }
    public void SearchFriend(string name, UIEventCallback cb)
    {
        JsonTree req = new JsonTree();
        req.SetString("name", name);
        GlobalManager.requestMgr.Request("/friend/searchFriend", req, delegate(string url, JsonTree reqargs, string err, JsonTree data)
        {
            JsonTree info = data.GetSubJsonTree("info");
            // When the reply has no "info" subtree, a not-found message naming the searched text
            // is shown and cb is never called.
            if (info == null)
            {
                UIMgr.instance.ShowMessage(string.Format(Localization.Get("s_can_not_found_user"), name));
                return;
            }
            if (cb != null)
            {
                cb(info);
            }
        }, true);
    }
    #endregion
    /**
     * @ method RefreshSuggestedFriend
     * @ depict 刷新推荐好友
     */
    public void RefreshSuggestedFriend(EventDelegate.Callback cb)
    {
        // Cooldown check; see IsCanRefresh.
        if (!IsCanRefresh())
        {
            UIMgr.instance.ShowMessage("s_error_refresh_later");
            return;
        }

        GlobalManager.requestMgr.Request("/friend/refreshSuggestFriends", JsonTree.Create(), delegate(string url, JsonTree reqargs, string err, JsonTree data)
        {
            if (cb != null) { cb(); }
        }, true);
    }
    /**
     * @ method TakeBrokerage
     * @ depict 提取佣金
     */
    public void TakeBrokerage(EventDelegate.Callback cb)
    {
        // The amount is read before the request, so the tip shows the brokerage held when the call
        // was made.
        int money = brokerage;
        GlobalManager.requestMgr.Request("/friend/takeBrokerage", JsonTree.Create(), delegate(string url, JsonTree reqargs, string err, JsonTree data)
        {
            if (cb != null)
            {
                UIFlowTip.FlowGetResourceTip("money", UnityEngine.Vector3.zero, money);
                cb();
            }
        }, true);
    }
    // ------------------------------------------------------------------
    public bool IsCanTakeStamina(JsonTree friend)
    {
        return friend.GetInt("stamina") > 0;
    }

    public bool IsCanGiveStamina(JsonTree friend)
    {
        // Hours since this friend last got stamina from the player, by the server clock. A friend
        // with no recorded time defaults to DateTime.MinValue and so counts as long ago.
        var lastHour = m_friend.GetTime("give_stamina_list." + friend.GetString("uid") + ".give_stamina_time", DateTime.MinValue).GetHoursBetween(GlobalManager.serverUTCTime);
        // Strictly more than 24 hours: a gap of exactly 24 still blocks giving.
        return lastHour > 24;
    }

    public JsonTree GetFriendRequestList()
    {
        return m_friend.GetSubJsonTree("requests");
    }
    public JsonTree GetMyFriendRequestList()
    {
        return m_friend.GetSubJsonTree("my_requests");
    }
    public JsonTree GetHireHeroList()
    {
        return m_friend.GetSubJsonTree("hire_hero_list");
    }
    public JsonTree GetFriend(string uid)
    {
        // Friends are keyed by uid inside "friends".
        return GetFriendList().GetSubJsonTree(uid);
    }
    public JsonTree GetFriendHero(JsonTree friend)
    {
        JsonTree hero = friend.GetSubJsonTree("hero");
        if (hero != null)
        {
            // This overload sets the config prototype on every call; the uid overload below sets
            // it only when it is null.
            hero.prototype = ConfigManager.GetConfig("object", hero.GetString("id"));
        }
        return hero;
    }
    public JsonTree GetFriendHero(string heroUID)
    {
        JsonTree friends = GetFriendList();
        foreach (var pair in friends)
        {
            JsonTree friend = pair.Value as JsonTree;
            // Returns the first friend whose "hero.uid" matches, or null when none does.
            if (friend.GetString("hero.uid") == heroUID)
            {
                JsonTree hero = friend.GetSubJsonTree("hero");
                if (hero.prototype == null)
                {
                    hero.prototype = ConfigManager.GetConfig("object", hero.GetString("id"));
                }
                return hero;
            }
        }
        return null;
    }

    /**
     * @ method GetFriendByName
     * @ depict 根绝指定名字获取指定好友信息
     */
    public JsonTree GetFriendByName(string name)
    {
        JsonTree friends = GetFriendList();
        foreach (var pair in friends)
        {
            JsonTree friend = pair.Value as JsonTree;
            // Exact, case-sensitive comparison; the first match wins.
            if (friend.GetString("name") == name)
            {
                return friend;
            }
        }
        return null;
    }
    /**
     * @ method GetFriendList
     * @ depict 获取好友列表
     */
    public JsonTree GetFriendList()
    {
        return m_friend.GetSubJsonTree("friends");
    }
    public List<JsonTree> GetFriendListBySort()
    {
        var friends = GetFriendList();
        List<JsonTree> list = new List<JsonTree>();
        foreach (var pair in friends)
        {
            list.Add(pair.Value as JsonTree);
        }
        // Friends who can take stamina come first, then friends who can only give, then the rest;
        // within each group, those who can give lead. For example, A (take and give), B (take
        // only), C (give only) and D (neither) sort as A, B, C, D. List.Sort is not stable, so
        // friends that compare equal may come out in any order.
        list.Sort(delegate(JsonTree lhs, JsonTree rhs) {
            bool lCanTake = IsCanTakeStamina(lhs);
            bool rCanTake = IsCanTakeStamina(rhs);

            bool lCanGive = IsCanGiveStamina(lhs);
            bool rCanGive = IsCanGiveStamina(rhs);

            if (lCanTake && rCanTake)
            {
                if (lCanGive && !rCanGive)
                {
                    return -1;
                }
                else if (!lCanGive && rCanGive)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }

            if (lCanTake)
            {
                return -1;
            }
            if (rCanTake)
            {
                return 1;
            }

            if (lCanGive)
            {
                if (rCanGive)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            if (rCanGive)
            {
                return 1;
            }
            return 0;
        });
        return list;
    }
    /**
     * @ method GetSuggestedFriendList
     * @ depict 获取推荐好友列表
     */
    public JsonTree GetSuggestedFriendList()
    {
        // Suggestions sit one level deeper, under "suggest_friend".
        return m_friend.GetSubJsonTree("suggest_friend.friends");
    }
    /// <summary>
    /// Searches the tree passed in rather than m_friend, which is why it can be static.
    /// </summary>
    public static JsonTree GetHiredFriend(JsonTree hiredFriends, string heroUID)
    {
        JsonTree friends = hiredFriends;
        foreach (var pair in friends)
        {
            JsonTree friend = pair.Value as JsonTree;
            if (friend.GetString("hero.uid") == heroUID)
            {
                return friend;
            }
        }
        return null;
    }
    public static JsonTree GetHiredFriendHero(JsonTree hiredFriends, string heroUID)
    {
        JsonTree hiredFriend = GetHiredFriend(hiredFriends, heroUID);
        if (hiredFriend != null)
        {
            JsonTree hero = hiredFriend.GetSubJsonTree("hero");
            if (hero.prototype == null)
            {
                // The prototype is filled in only on the first lookup and reused after that.
                hero.prototype = ConfigManager.GetConfig("object", hero.GetString("id"));
            }
            return hero;
        }
        return null;
    }
    public bool IsCanRefresh()
    {
        int refresh_min_second = ConfigManager.GetConfig("misc").GetInt("friend_suggest_refresh_min_second");
        // Measured against the server clock, in seconds. With no refresh time recorded,
        // DateTime.MinValue makes the wait count as over.
        var lastSec = m_friend.GetTime("suggest_friend.refresh_time", DateTime.MinValue).GetSecondsBetween(GlobalManager.serverUTCTime);
        // The wait must be strictly exceeded: with a minimum of 300 seconds, exactly 300 elapsed
        // still returns false.
        return lastSec > refresh_min_second;
    }
    public int maxFriendCount
    {
        get
        {
            // The limit comes from the main actor controller on this object.
            return this.gameObject.GetMainActorController().maxFriendCount;
        }
    }
    public int myRequestFriendCount
    {
        get { return GetMyFriendRequestList().Count; }
    }
    public int friendsCount
    {
        // LINQ Count() enumerates the friend entries; the request count above uses the Count
        // property.
        get { return GetFriendList().Count(); }
    }
    public DateTime giveStaminaResetTime
    {
        get
        {
            var ns = ConfigManager.GetConfig("misc").GetIntList("friend_give_stamina_reset_time");
            // The first two entries of the config list are passed to XDateEx.GetSpecifiedHourTime,
            // so the list needs at least two entries.
            return XDateEx.GetSpecifiedHourTime(ns[0],ns[1]);
        }
    }
    public bool isRequestFriendCountMax
    {
        // Outgoing requests count toward the limit. For example, with a limit of 50, 45 friends
        // and 5 pending requests, searching for new friends is blocked.
        get { return myRequestFriendCount + friendsCount >= maxFriendCount; }
    }
    public bool isFriendCountMax
    {
        get { return friendsCount >= maxFriendCount; }
    }
    public int brokerage
    {
        get
        {
            return m_friend.GetInt("brokerage");
        }
    }
}

/*
 * Handles in-app purchases from request to confirmation by keeping every live order as a JsonTree
 * in a map keyed by c_order_id, with its stage held in the "client_status" field. Orders enter
 * from RequestPay, from web orders in quick-sync data, or from local storage at start. One endless
 * coroutine visits them once per second: "wait_verify" orders get an HTTP check, "poll_server"
 * orders query the game server, and "pay_fail" or "pay_ok" orders are removed. A successful verify
 * fires "pay_on_success", which this class also listens to and which moves the order on to
 * polling. Only orders waiting for verification are written to local storage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PayController : XActorBehaviour
{
    /// <summary>
    /// Must be set before RestoreOrders and SaveOrders run, since both read or write through it.
    /// </summary>
    PlayerLocalStorageController m_localStorage;
    /// <summary>
    /// Every live order by c_order_id. The quick-sync listener and __RequestPay can add entries
    /// while __ProcessOrders is suspended mid-pass, and the same order object is changed in place
    /// by each stage.
    /// </summary>
    Dictionary<string, JsonTree> m_orderMap = new Dictionary<string, JsonTree>();

    // poll self server for pay result，根据自己的服务器进行查询
    int MAX_POLL_TIMES
    {
        // Read from config on every access, so a change applies at the next check. The default is
        // 6.
        get { return ConfigManager.misc.GetInt("max_poll_times", 6); }
    }

    // poll self server for pay result，根据自己的服务器进行查询
    int RETRY_TIME
    {
        // In seconds, because it is added to Time.realtimeSinceStartup. The default is 4.
        get { return ConfigManager.misc.GetInt("poll_retry_interval", 4); }
    }

    protected override void OnStart()
    {
        StartSmartUpdate();

        // Storage has to be fetched first, because RestoreOrders reads from it.
        m_localStorage = gameObject.GetPlayerLocalStorageController();

        // Restored orders go into the map before the processing coroutine starts, so its first
        // pass already verifies them.
        RestoreOrders();

        StartCoroutine(__ProcessOrders());

        // Fired by __VerifyOrderAsync once the verify URL answers "success". It turns a verified
        // order into a polled one.
        GlobalManager.instance.eventService.SetEventListener("pay_on_success", this, ev =>
        {
            OnClientPaySuccess(ev.ps);
        });

        gameObject.GetSyncController().SetQuickSyncListener(this, e =>
        {
            // Web orders that come with quick-sync data join the same pipeline as orders made in
            // the client.
            List<JsonTree> webOrderTrees = e.ps.GetSubJsonTreeList("web_order");
            if (webOrderTrees.Count > 0)
            {
                foreach (var order in webOrderTrees)
                {
                    Debug.Log(order.ToString());
                    AddWebOrder(order);
                }
            }
        });
    }

    /// <summary>
    /// Looks up the order by the event's c_order_id and starts polling it. An unknown id is only
    /// logged.
    /// </summary>
    private void OnClientPaySuccess(JsonTree ps)
    {
        JsonTree order = GetOrder(ps.GetString("c_order_id"));
        if (order != null)
        {
            StartPoll(order);
        }
        else
        {
            Debug.Log("order not found !" + ps.GetString("c_order_id"));
        }
    }

    // 发起真实的支付请求
    public void RequestPay(JsonTree sku)
    {
        // With no pay adapter, purchasing is refused and no order is created.
        if (UserPlatformMgr.instance.currentPayAdapter == null)
        {
            UIMgr.instance.ShowMessage("s_recharge_not_open");
            return;
        }

        StartCoroutine(__RequestPay(sku));
    }

    //有的web充值订单
    private void AddWebOrder(JsonTree order)
    {
        var actor = gameObject.GetPropController();
        string orderID = order.GetString("c_order_id");
        if (string.IsNullOrEmpty(orderID))
        {
            orderID = order.GetString("order_id");
            order.SetString("c_order_id", orderID);
        }

        if (m_orderMap.ContainsKey(orderID) == false)
        {
            m_orderMap[order.GetString("c_order_id")] = order;
            StartPoll(order);
        }
        else
        {
            Debug.Log(orderID + " exist!");
        }
    }

    /// <summary>
    /// Builds the order, stores it in the map before StartPay runs so that
    /// RequestServerVerification or "pay_on_success" can find it during payment, and then waits for
    /// the adapter's result.
    /// </summary>
    IEnumerator __RequestPay(JsonTree sku)
    {
        var psCtrl = gameObject.GetPropController();
        var actorCtrl = gameObject.GetMainActorController();
        var order = JsonTree.Create("userID", GlobalManager.instance.userInfo.GetString("userID"),
                                    "recharge_id", sku.GetString("id"),
                                    "price", sku.GetFloat("price"),
                                    "diamond", sku.GetInt("diamond"),
                                    "tag", sku.GetString("tag"),
                                    "currency_type", sku.GetString("currency_type"),
                                    "actor_uid", psCtrl.GetString("uid"),
                                    "actor_name", psCtrl.GetString("name"),
                                    "nation_id", actorCtrl.nation_id,
                                    "c_order_id", psCtrl.GetString("uid") + "_" + LocalUIDGenerator.NextUID(),
                                    "client_status", "request");
        m_orderMap[order.GetString("c_order_id")] = order;
        Debug.Log("start purchase " + order.GetString("recharge_id"));
        var w = this.StartCoroutine<JsonTree>(UserPlatformMgr.instance.currentPayAdapter.StartPay(order));
        yield return w.coroutine;
        var res = w.Value;
        var error = res.GetString("error");
        Debug.Log("purchase over " + error);
        switch (error)
        {
            case "ok":
                // "ok" starts polling straight away. A cancel marks the order pay_fail, and the
                // next pass removes it.
                StartPoll(order);
                break;
            case "purchase_cancelled":
                order.SetString("client_status", "pay_fail");
                break;
            // The order stays in "request". __ProcessOrders has no case for that status, so the
            // order waits in the map until an event such as "pay_on_success" moves it.
            case "event_mode":
                break;
            default:
                // Any other error string is passed on as the UI message.
                UIMgr.instance.ShowMessage(res.GetString("error"));
                break;
        }
        yield return null;
    }

    // poll self-server for pay result. max try times and retry interval is limited. other wise, client will be blocked
    void StartPoll(JsonTree order)
    {
        Debug.Log("start poll");
        order.SetString("client_status", "poll_server");
        order.SetInt("poll_times", 0);
        order.SetFloat("next_poll_time", Time.realtimeSinceStartup);
    }

    protected override void SmartUpdate()
    {
    }

    /// <summary>
    /// Gives the purchasable SKUs of the current recharge shop, cheapest first. Static, so it reads
    /// the main actor's props rather than this component's.
    /// </summary>
    public static List<JsonTree> GetActiveSkuList()
    {
        List<JsonTree> ls = new List<JsonTree>();

        var ptable = ConfigManager.GetConfig("recharge");
        string cur_shopid = UserPlatformMgr.instance.curRechargeShopID;

        var psCtrl = GlobalManager.main_actor.GetPropController();
        foreach (KeyValuePair<string, object> kv in ptable)
        {
            var post = kv.Value as JsonTree;
            if (post.GetString("recharge_shop_id") == cur_shopid) //只添加当前shopid对应的选项
            {
                // A SKU is hidden only if it has a buy limit and the player's history has reached
                // that limit under the same config version. For example, with buy_times 1 and
                // history times 1, version 2 in both hides it, while config version 3 shows it
                // again.
                JsonTree r = psCtrl.GetSubJsonTree("pay.history." + kv.Key);
                if (r != null)
                {
                    if (post.GetInt("buy_times") != 0)
                    {
                        if (r.GetInt("version") == post.GetInt("version"))
                        {
                            if (r.GetInt("times") >= post.GetInt("buy_times"))
                            {
                                continue;
                            }
                        }
                    }
                }

                ls.Add(post);
            }
        }

        ls.Sort((o1, o2) => o1.GetFloat("price").CompareTo(o2.GetFloat("price")));

        return ls;
    }

    // in days. if not bought, return 0. if expired, return negative value.
    public int GetGiftPlanRemainingDays(string gift_plan_id)
    {
        JsonTree giftPlan = gameObject.GetPropController().GetSubJsonTree("gift_plan");
        if (giftPlan == null)
        {
            return 0;
        }

        JsonTree gift = giftPlan.GetSubJsonTree(gift_plan_id);
        if (gift == null)
        {
            return 0;
        }

        return gift.GetInt("days");
    }

    /// <summary>
    /// Attaches the verify URL, stamps the day of the request, and moves the order to wait_verify.
    /// It then saves at once, so the order survives a restart before verification.
    /// </summary>
    public void RequestServerVerification(string c_order_id, string get_req)
    {
        JsonTree order = GetOrder(c_order_id);
        if (order == null)
        {
            Debug.Log("invalid order " + c_order_id);
            return;
        }

        Debug.Log("RequestServerVerification " + c_order_id);
        order.SetString("get_req", get_req);
        // Counts whole days since DateTime's zero point in local time. __VerifyOrderAsync compares
        // it with the current day to let old orders expire.
        order.SetInt("order_day", (int)(System.DateTime.Now.Ticks / System.TimeSpan.TicksPerDay));
        __StartVerify(order);
        SaveOrders();
    }

    /// <summary>
    /// Writes the wait_verify orders as JSON under keys order_0 to order_{n-1}, plus order_count =
    /// n. Keys above n left from an earlier save are not deleted, but RestoreOrders reads only up
    /// to order_count.
    /// </summary>
    void SaveOrders()
    {
        int save_count = 0;
        int total_count = 0;

        foreach (var kv in m_orderMap)
        {
            JsonTree order = kv.Value;
            string client_status = order.GetString("client_status");
            if (client_status == "wait_verify")
            {
                string s = order.ToString();
                m_localStorage.SetString("order_" + total_count, s);
                Debug.Log("save pending order " + s);
                ++total_count;
            }
        }

        save_count = total_count;

        m_localStorage.SetInt("order_count", save_count);
        m_localStorage.Save();
    }

    /// <summary>
    /// Reloads the orders saved by SaveOrders. Empty or unparsable entries are skipped, and each
    /// restored order is set to verify right away.
    /// </summary>
    void RestoreOrders()
    {
        int board_count = m_localStorage.GetInt("order_count", 0);
        for (int i = 0; i < board_count; ++i)
        {
            string s = m_localStorage.GetString("order_" + i, string.Empty);
            if (string.IsNullOrEmpty(s) == false)
            {
                JsonTree order = new JsonTree();
                if (order.SetJsonString(s))
                {
                    Debug.Log("restore pending order " + order.GetString("c_order_id"));
                    m_orderMap[order.GetString("c_order_id")] = order;
                    __StartVerify(order);
                }
            }
        }
    }

    /// <summary>
    /// Makes the order due for verification on the next pass.
    /// </summary>
    void __StartVerify(JsonTree order)
    {
        order.SetString("client_status", "wait_verify");
        order.SetFloat("next_verify_time", Time.realtimeSinceStartup);
    }

    /// <summary>
    /// Makes one verify attempt when the order is due. Expired orders fail. A network error keeps
    /// wait_verify and retries after RETRY_TIME. Any reply other than "success" fails the order and
    /// shows the text, and "success" hands the order on through "pay_on_success".
    /// </summary>
    IEnumerator __VerifyOrderAsync(JsonTree order)
    {
        float now = Time.realtimeSinceStartup;
        float next_time = order.GetFloat("next_verify_time");
        if (now < next_time)
        {
            yield break;
        }

        int cur_day = (int)(System.DateTime.Now.Ticks / System.TimeSpan.TicksPerDay);
        int order_day = order.GetInt("order_day");
        // Compares day numbers, which run on across years. For example, order_day 100 and today
        // 104 give 4, which is past the default 3, so the order fails.
        int delta = System.Math.Abs(cur_day - order_day);
        if (delta > ConfigManager.misc.GetInt("order_expire_days",3))
        {
            order.SetString("client_status", "pay_fail");
            yield break;
        }

        string get_req = order.GetString("get_req");
        var w_get = this.StartCoroutine<GetResult>(GlobalManager.instance.http.GetAsync(get_req));
        yield return w_get.coroutine;
        GetResult result = w_get.Value;
        Debug.Log("verify " + result.error);
        if (result.error != "ok")
        {
            order.SetFloat("next_verify_time", Time.realtimeSinceStartup + RETRY_TIME);
            // Returns before SaveOrders, so the order stays saved in wait_verify for the next try.
            yield break;
        }

        if (result.text != "success")
        {
            order.SetString("client_status", "pay_fail");
            UIMgr.instance.ShowMessageBox(result.text);
        }
        else
        {
            GlobalManager.instance.eventService.FireEvent("pay_on_success", order);//服务器验证支付成功
        }

        // The status has changed, so the order drops out of storage on this save.
        SaveOrders();
    }

    // poll self-server for pay result. max try times and retry interval is limited. other wise, client will be blocked
    IEnumerator __PollOrderAsync(JsonTree order)
    {
        // 查询支付次数，每6次提示支付失败。
        int poll_times = order.GetInt("poll_times");
        if (poll_times > MAX_POLL_TIMES)
        {
            order.SetString("client_status", "pay_fail");
            Debug.Log("pay poll time out");
            yield break;
        }

        float now = Time.realtimeSinceStartup;
        float next_time = order.GetFloat("next_poll_time");
        if (now < next_time)
        {
            yield break;
        }

        // The query sends an empty body rather than an order id. An ok reply therefore marks every
        // order in poll_server as pay_ok, not only the one being polled.
        var w = this.StartCoroutine<ReqResult>(GlobalManager.requestMgr.RequestAsync("/pay/queryOrderResult", JsonTree.Create(), true));
        yield return w.coroutine;
        Debug.Log("pay poll return " + w.Value.error+"," + poll_times);
        var r = w.Value;
        
        if (w.Value.error == "ok")
        {
            var rsp = r.res;

            foreach(var kv in m_orderMap)
            {
                JsonTree o = kv.Value;

                var online_status = o.GetString("client_status");
                if (online_status != "poll_server")
                {
                    continue;
                }

                o.SetString("client_status", "pay_ok");
                GlobalManager.instance.eventService.FireEvent("order_server_pay_ok", o);
            }

            // Rewards that carry a currency_type feed analytics. If none do, each order now in
            // pay_ok is reported instead.
            bool shown = false;
            List<JsonTree> rewards = rsp.GetSubJsonTreeList("rewards");
            if (rewards != null)
            {
                foreach (var rew in rewards)
                {
                    if (!string.IsNullOrEmpty(rew.GetString("currency_type")))
                    {
                        shown = true;
                        CheckOrderAnalytics(rew);
                    }

                    UIFlowTip.FlowGetRewards(Vector3.zero, rew);
                }
            }

            if (!shown)
            {
                foreach (var kv in m_orderMap)
                {
                    JsonTree o = kv.Value;

                    var online_status = o.GetString("client_status");
                    if (online_status != "pay_ok")
                    {
                        continue;
                    }

                    CheckOrderAnalytics(o);
                }
            }
        }

        // Runs after both an ok reply and an error. On error the order stays in poll_server and is
        // retried after RETRY_TIME.
        order.AddInt("poll_times", 1);
        order.SetFloat("next_poll_time", Time.realtimeSinceStartup + RETRY_TIME);
    }

    /// <summary>
    /// Skips analytics for test accounts. Otherwise it converts currency and price through the
    /// server config's exchange_rate tree, which changes the passed tree in place. For example,
    /// price 6 with an "A_rate" of 0.5 reports 3. It then reports the charge and fires
    /// "pay_server_ok".
    /// </summary>
    void CheckOrderAnalytics(JsonTree cur_order)
    {        
        Debug.Log("CheckOrderAnalytics");
        Debug.Log(cur_order.ToString());

        if (UserPlatformMgr.instance.IsTestAccount("") == false)
        {

            string currency_type = cur_order.GetString("currency_type");
            float price = cur_order.GetFloat("price");

            //换算率
            string new_currency_type = currency_type;
            float new_price = price;

            JsonTree exChangeRateTree = ResourceManager.serverConfig.GetSubJsonTree("exchange_rate");
            if (exChangeRateTree != null)
            {
                // The currency code itself is the default, and 1.0 is the default rate, so a
                // currency with no entry passes through unchanged.
                new_currency_type = exChangeRateTree.GetString(currency_type, currency_type);
                new_price = price * exChangeRateTree.GetFloat(currency_type + "_rate", 1.0f);

                cur_order.SetString("currency_type", new_currency_type);
                cur_order.SetFloat("price",new_price);
            }
         
            TalkingDataProvider.instance.OnChargeRequest(cur_order);
            TalkingDataProvider.instance.OnChargeSuccess(cur_order);
            GlobalManager.instance.eventService.FireEvent("pay_server_ok", cur_order);
        }
        else
        {
            Debug.Log(GlobalManager.instance.userInfo.GetString("userID") + " test account, no analytics");
        }
    }

    /// <summary>
    /// Runs forever. Each pass handles orders one at a time and waits for each verify or poll
    /// coroutine before the next. It then removes finished orders and sleeps one second, so a pass
    /// can take longer than RETRY_TIME.
    /// </summary>
    IEnumerator __ProcessOrders()
    {
        List<JsonTree> todeletes = new List<JsonTree>();

        while (true)
        {
            todeletes.Clear();

            // Iterates over a copy of the keys, because the map can gain entries while this loop
            // is suspended at a yield.
            List<string> keys = new List<string>(m_orderMap.Keys); // 确保pay成功之后不会删除listener
            foreach(var key in keys)
            {
                if (m_orderMap.ContainsKey(key) == false)
                {
                    Debug.LogError("wrong! key not found " + key);
                    continue;
                }
                JsonTree o = m_orderMap[key];
                string client_status = o.GetString("client_status");
                switch (client_status)
                {
                    case "wait_verify":
                        yield return StartCoroutine(__VerifyOrderAsync(o));
                        break;
                    case "poll_server":
                        yield return StartCoroutine(__PollOrderAsync(o));
                        break;
                    case "pay_fail":
                        todeletes.Add(o);
                        break;
                    case "pay_ok":
                        todeletes.Add(o);
                        break;
                }
            }

            // Removal waits until after the pass, so the map is never changed while it is being
            // walked.
            foreach (var o in todeletes)
            {
                Debug.Log("remove order " + o.GetString("c_order_id"));
                m_orderMap.Remove(o.GetString("c_order_id"));
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Returns null for an unknown id instead of throwing.
    /// </summary>
    JsonTree GetOrder(string c_order_id)
    {
        JsonTree o;
        if (m_orderMap.TryGetValue(c_order_id, out o))
        {
            return o;
        }
        return null;
    }
}

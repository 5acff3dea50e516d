/*
 * Singleton over the server nation list that GlobalDataMgr stores under "nation", pairing each
 * entry with its static "nation" config row as prototype. GetNationList filters nations by
 * mainland and visibility and can sort them. GetNationData finds a single nation and falls back to
 * its config row, and the name and power helpers build on it. IsCanEnterNation sends a request and
 * invokes the callback when it returns.
 */
using System;
using System.Collections.Generic;

public class NationMgr
{
    static NationMgr s_instance = new NationMgr();
    public static NationMgr instance
    {
        get { return s_instance; }
    }

    //添加修改：获取所有国家信息。
    public JsonTree GetAllNations()
    {
        return GlobalDataMgr.instance.GetData("nation");
    }

    //获取国家大陆列表
    public List<JsonTree> GetNationList(string mainland_id, bool includeNotOpen = false, bool isSort = false)
    {
        JsonTree nations = GlobalDataMgr.instance.GetData("nation");
        List<JsonTree> returnList = new List<JsonTree>();
        foreach (KeyValuePair<string, object> pair in nations)
        {
            JsonTree nation = pair.Value as JsonTree;
            // A missing open_time becomes DateTime.MaxValue, so the time check can never count
            // that nation as open. pre_show_time defaults to the open time.
            DateTime openTime = nation.GetTime("open_time", DateTime.MaxValue);
            DateTime showStart = nation.GetTime("pre_show_time", openTime);
            if (nation.GetString("mainland_id") == mainland_id)
            {
                if (!includeNotOpen)
                {
                    if (!nation.GetBool("is_open"))
                    {
                        continue;
                    }
                    // A nation is hidden only while the server time is before both its open time
                    // and its pre-show time, so it appears during the preview window before
                    // opening.
                    if (GlobalManager.serverUTCTime < openTime && GlobalManager.serverUTCTime < showStart)
                    {
                        continue;
                    }
                }

                // Attaches the static config row as the prototype of the nation entry being
                // returned.
                nation.prototype = ConfigManager.GetConfig("nation", nation.GetString("nation_id"));
                returnList.Add(nation);
            }
        }

        //排序
        if (isSort)
        {
            // Lower order comes first, and a missing order counts as 100000. On equal order, a
            // nation that is open and not full ranks ahead of one that is not, and between two
            // such nations the later open_time comes first.
            returnList.Sort((a, b) =>
            {
                DateTime openTimeA = a.GetTime("open_time");
                DateTime openTimeB = b.GetTime("open_time");
                bool full_a = a.GetString("status") == "full";
                bool full_b = b.GetString("status") == "full";

                int orderA = a.GetInt("order", 100000);
                int orderB = b.GetInt("order", 100000);

                //已开放且未满人
                bool isOpenA = a.GetBool("is_open")
                    && openTimeA < GlobalManager.serverUTCTime
                    && !full_a;
                bool isOpenB = b.GetBool("is_open")
                    && openTimeB < GlobalManager.serverUTCTime
                    && !full_b;

                if (orderA != orderB)
                {
                    return orderA < orderB ? -1 : 1;
                }
                else
                {
                    if (isOpenA && isOpenB)
                    {
                        if (openTimeA > openTimeB)
                        {
                            return -1;
                        }
                        else if (openTimeA < openTimeB)
                        {
                            return 1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                    else if (isOpenA)
                    {
                        return -1;
                    }
                    else if (isOpenB)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            });
        }
        return returnList;
    }


    public void IsCanEnterNation(string nationID, EventDelegate.Callback cb)
    {
		JsonTree userInfo = GlobalManager.instance.userInfo;

        JsonTree reqbody = new JsonTree();
        reqbody.SetString("nation_id", nationID);
        reqbody.SetString("userID", userInfo.GetString("userID"));
        reqbody.SetString("login_platform_id", userInfo.GetString("login_platform_id"));
        GlobalManager.requestMgr.Request(
            "/nationMgr/isCanEnterNation",
            reqbody,
            (url, body, error, retmsg) =>
            {
                if (cb != null)
                {
                    cb();
                }
            }, true, false);
    }

    /// <summary>
    /// Returns the matching server entry with its prototype set. If no entry matches, the config
    /// row itself is returned, which may be null; GetNationName and GetNationPower check for that.
    /// </summary>
    public JsonTree GetNationData(string nation_id)
    {
        JsonTree nations = GlobalDataMgr.instance.GetData("nation");
        JsonTree nationPrototype = ConfigManager.GetConfig("nation", nation_id);
        foreach (KeyValuePair<string, object> pair in nations)
        {
            JsonTree nation = pair.Value as JsonTree;
            if (nation_id == nation.GetString("nation_id"))
            {
                nation.prototype = nationPrototype;
                return nation;
            }
        }

        return nationPrototype;
    }

    public string GetNationName(string nationID)
    {
        JsonTree nationData = GetNationData(nationID);
        return nationData != null ? Localization.Get(nationData.GetString("name")) : string.Empty;
    }

    public int GetNationPower(string nationID)
    {
        JsonTree nationData = GetNationData(nationID);
        return nationData != null ? nationData.GetInt("nation_power") : 0;
    }
}

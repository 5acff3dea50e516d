/*
 * Tracks the player's mainline campaign (areas containing dungeons containing levels) by pairing
 * static config from ConfigManager with the player's saved prop trees. When a saved entry exists,
 * the lookups set the config as its prototype and return the entry; otherwise they return the bare
 * config. Unlocking is chained: a level needs its dungeon active and the previous level passed, a
 * dungeon needs its area active and the last level of the previous dungeon passed, and an area
 * needs the last level of the previous area passed. Entering, leaving, sweeping, boss resets, star
 * boxes and team updates all go to the server through GlobalManager.requestMgr and act in the
 * response callbacks. OnStart must run before any lookup, because it caches the mainline prop tree
 * and the main actor's prop controller. The /mainline/enter response stores the level info, and
 * the leave handler later reads it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

/// <summary>
/// 主线controller
/// </summary>
public class MainlineController : XActorBehaviour, IEnumerable, IEnumerable<JsonTree>
{
    // ------------------------------------------------------------------------------
    #region IEnumerable copy



    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
        // The non-generic enumerator forwards to the generic one, so foreach gets the same hero
        // sequence through either interface.
        return this.GetEnumerator();
    }



    #endregion

    // ------------------------------------------------------------------------------
    #region 支持foreach

    public IEnumerator<JsonTree> GetEnumerator()
    {
        // The team is kept as the keys of "mainline.team" in this object's own prop data, and each
        // key is a hero UID.
        JsonTree mainline_team = this.gameObject.GetPropController().GetSubJsonTree("mainline.team");
        if (mainline_team == null)
        {
            yield break;
        }

        string uid;
        JsonTree hero;

        foreach (var o in mainline_team)
        {
            uid = o.Key;

            hero = this.gameObject.GetHeroController().GetHeroByUID(uid);
            // UIDs that no longer resolve to a hero are skipped, so the sequence can be shorter
            // than the number of team entries.
            if (hero == null)
            {
                continue;
            }

            yield return hero;
        }
    }

    #endregion

    // ------------------------------------------------------------------------------
    #region 常量

    public const int MAX_MAINLINE_TEAM_HERO_COUNT = 5; 

    #endregion

    // ------------------------------------------------------------------------------
    #region 初始化

    protected override void OnStart()
    {
        base.OnStart();

        // These two caches back every lookup below. m_mainlineProp comes from this object's props,
        // while m_propCtrl comes from the global main actor.
        this.m_mainlineProp = this.gameObject.GetPropController().GetSubJsonTree("mainline");
        this.m_propCtrl = GlobalManager.main_actor.GetPropController();
    }

    #endregion

    // ------------------------------------------------------------------------------
    #region 叶

    public MAINLINE_LEVEL_TYPE GetLevelType(string levelID)
    {
        return (MAINLINE_LEVEL_TYPE)ConfigManager.GetConfig("levels", levelID).GetInt("type");
    }

    /// <summary>
    /// 获取大区列表
    /// </summary>
    public List<JsonTree> GetAreaList()
    {
        List<JsonTree> list = new List<JsonTree>();
        // The result keeps the order of the "big_areas" config list. Unknown IDs add a null entry
        // at their position, because GetArea returns null for them.
        List<string> areaIDlist = ConfigManager.GetConfig("mainline").GetStringList("big_areas");
        foreach (string areaID in areaIDlist)
        {
            JsonTree area = this.GetArea(areaID);
            list.Add(area);
        }

        return list;
    }

    /// <summary>
    /// 获取一个主线关卡的道具
    /// </summary>
    public JsonTree GetLevel(string levelID)
    {
        JsonTree config = ConfigManager.GetConfig("levels", levelID);
        if (config == null)
        {
            Debug.LogError("unknown level, id:" + levelID);
            return null;
        }

        string dungeonID = config.GetString("dungeon_id");
        string areaID = config.GetString("area_id");

        // The saved level sits under a dotted path. For example, area "a1", dungeon "d2" and level
        // "l3" give "areas.a1.dungeons.d2.levels.l3".
        JsonTree prop = this.m_mainlineProp.GetSubJsonTree("areas." + areaID + ".dungeons." + dungeonID + ".levels." + levelID);
        if (prop != null)
        {
            // The config becomes the saved entry's prototype. A level with no saved entry returns
            // the config itself, so callers read fields such as star_level or pass_count from
            // whichever tree comes back.
            prop.prototype = config;
            return prop;
        }

        return config;
    }

    /// <summary>
    /// 获取副本下的一个关卡
    /// </summary>
    public JsonTree GetLevel(JsonTree dungeon, string levelID)
    {
        JsonTree config = ConfigManager.GetConfig("levels", levelID);
        if (config == null)
        {
            Debug.LogError("unknown level, id:" + levelID);
            return null;
        }

        // A null dungeon still yields the config, whereas an unknown level ID yields null.
        if (dungeon == null)
        {
            Debug.LogError("dungeon is null");
            return config;
        }

        // prop
        JsonTree levels = dungeon.GetSubJsonTree("levels");
        if (levels != null)
        {
            JsonTree prop = levels.GetSubJsonTree(levelID);
            if (prop != null)
            {
                prop.prototype = config;
                return prop;
            }
        }

        return config;
    }

    /// <summary>
    /// 获取一个大区的道具
    /// </summary>
    public JsonTree GetArea(string areaID)
    {
        JsonTree config = ConfigManager.GetConfig("mainline_area", areaID);
        if (config == null)
        {
            Debug.LogError("unknown area , id:" + areaID);
            return null;
        }

        // prop
        JsonTree areasProp = this.m_mainlineProp.GetSubJsonTree("areas");
        if (areasProp != null)
        {
            JsonTree prop = areasProp.GetSubJsonTree(areaID);
            if (prop != null)
            {
                prop.prototype = config;
                return prop;
            }
        }

        return config;
    }

    /// <summary>
    /// 获取某大区当前的星数
    /// </summary>
    public int GetAreaCurStarNum(JsonTree area)
    {
        // Current stars for an area are the sum of GetDungeonCurStarNum over every entry from
        // GetDungeonList.
        List<JsonTree> dungeonList = this.GetDungeonList(area);
        int num = 0;
        foreach (var dungeon in dungeonList)
        {
            num += this.GetDungeonCurStarNum(area, dungeon);
        }

        return num;
    }

    /// <summary>
    /// 获取某大区的星数总数
    /// </summary>
    public int GetAreaStarCount(JsonTree area)
    {
        // The maximum for an area is the sum of each dungeon's maximum, which is three stars per
        // normal or treasure level.
        List<JsonTree> dungeonList = this.GetDungeonList(area);
        int num = 0;
        foreach (var dungeon in dungeonList)
        {
            num += this.GetDungeonStarCount(area, dungeon);
        }

        return num;
    }

    /// <summary>
    /// 领取一个大区的宝箱
    /// </summary>
    public void OpenAreaStarBox(JsonTree area, int boxIndex, UIEventCallback cb)
    {
        JsonTree packet = new JsonTree();
        packet.SetString("area_id", area.GetString("id"));
        // The box index goes to the server as a string, next to the area's "id".
        packet.SetString("box_index", boxIndex.ToString());

        GlobalManager.requestMgr.Request("/mainline/openAreaStarBox", packet, delegate(string url, JsonTree req, string error, JsonTree data) { 
            // Only the "rewards" subtree of the response is passed to the callback.
            JsonTree drop = data.GetSubJsonTree("rewards");

            if (cb != null)
            {
                cb(drop);
            }
            
        });
    }

    /// <summary>
    /// 星数宝箱是否已打开
    /// </summary>
    public bool IsAreaBoxOpened(JsonTree area, int boxIndex)
    {
        // The key is built from the index: box 2 reads "open_star_box_2". An absent key counts as
        // not opened.
        return area.GetBool("open_star_box_" + boxIndex, false);
    }

    /// <summary>
    /// 获取副本
    /// </summary>
    public JsonTree GetDungeon(JsonTree area, string dungeonID)
    {
        // Any exception here, for example from a null area, is logged and turns into a null
        // result.
        try
        {
            JsonTree config = ConfigManager.GetConfig("dungeons", dungeonID);
            if (config == null)
            {
                Debug.LogError("unknown dungeons , id:" + dungeonID);
                return null;
            }

            // prop
            JsonTree dungeons = area.GetSubJsonTree("dungeons");
            if (dungeons != null)
            {
                JsonTree prop = dungeons.GetSubJsonTree(dungeonID);
                if (prop != null)
                {
                    prop.prototype = config;
                    return prop;
                }
            }

            return config;
        }
        catch (Exception ex)
        {
            GlobalManager.LogException(ex);
            return null;
        }
    }

    /// <summary>
    /// 获取副本的当前星数
    /// </summary>
    public int GetDungeonCurStarNum(JsonTree area, JsonTree dungeon)
    {
        List<JsonTree> levelList = this.GetLevelList(area, dungeon);
        int num = 0;
        foreach (var level in levelList)
        {
            // Stars earned are the star_level of each normal level plus each treasure level of the
            // dungeon.
            num += level.GetInt("star_level");
        }

        levelList = this.GetTreasureLevelList(area, dungeon);
        foreach (var level in levelList)
        {
            num += level.GetInt("star_level");
        }

        return num;
    }

    /// <summary>
    /// 获取副本最大星数
    /// </summary>
    public int GetDungeonStarCount(JsonTree area, JsonTree dungeon)
    {
        List<JsonTree> levelList = this.GetLevelList(area, dungeon);
        int num = 0;
        foreach (var level in levelList)
        {
            // Every level counts as a fixed three stars whatever it contains. For example, 4
            // normal levels and 1 treasure level give 15.
            num += 3;
        }

        levelList = this.GetTreasureLevelList(area, dungeon);
        foreach (var level in levelList)
        {
            num += 3;
        }

        return num;
    }


    /// <summary>
    /// 获取某个大地区下的副本列表
    /// </summary>
    public List<JsonTree> GetDungeonList(JsonTree area)
    {
        List<JsonTree> list = new List<JsonTree>();
        List<string> dungeonIDlist = area.GetStringList("dungeon_ids");
        for (int i = 0; i < dungeonIDlist.Count; ++i)
        {
            // GetDungeon returns null for unknown IDs, and that null is still added, so positions
            // stay aligned with "dungeon_ids".
            JsonTree dungeon = this.GetDungeon(area, dungeonIDlist[i]);
            list.Add(dungeon);
        }

        return list;
    }

    /// <summary>
    /// 获取某个副本下的关卡列表
    /// </summary>
    public List<JsonTree> GetLevelList(JsonTree area, JsonTree dungeon)
    {
        List<JsonTree> list = new List<JsonTree>();
        List<string> levelIDlist = dungeon.GetStringList("level_ids");
        for (int i = 0; i < levelIDlist.Count; ++i)
        {
            string levelID = levelIDlist[i];
            // The dungeon-scoped GetLevel is used here, so progress comes from this dungeon's
            // "levels" subtree.
            JsonTree level = this.GetLevel(dungeon, levelID);
            list.Add(level);
        }

        return list;
    }

    /// <summary>
    /// 获取某个副本下的宝藏关卡列表
    /// </summary>
    public List<JsonTree> GetTreasureLevelList(JsonTree area, JsonTree dungeon)
    {
        List<JsonTree> list = new List<JsonTree>();
        // Treasure levels are listed separately under "treasure_level_ids" and are not part of
        // "level_ids".
        List<string> levelIDlist = dungeon.GetStringList("treasure_level_ids");
        for (int i = 0; i < levelIDlist.Count; ++i)
        {
            string levelID = levelIDlist[i];
            JsonTree level = this.GetLevel(dungeon, levelID);
            list.Add(level);
        }

        return list;
    }

    /// <summary>
    /// 大区是否激活
    /// </summary>
    public bool IsAreaActivate(string areaID)
    {
        try
        {
            List<string> list = ConfigManager.GetConfig("mainline").GetStringList("big_areas");
            int index = list.IndexOf(areaID);
            // The first area in "big_areas" is always active. An ID missing from the list is never
            // active.
            if (index == 0)
            {
                return true;
            }
            if (index == -1)
            {
                return false;
            }

            // 上一个大地区最后一个副本最后一个关卡通关算激活
            string lastAreaID = list[index - 1];
            JsonTree lastArea = this.GetArea(lastAreaID);

            List<string> dungeonIDlist = lastArea.GetStringList("dungeon_ids");
            JsonTree dungeon = this.GetDungeon(lastArea, dungeonIDlist[dungeonIDlist.Count - 1]);

            List<string> levelIDlist = dungeon.GetStringList("level_ids");
            JsonTree lastLevel = this.GetLevel(dungeon, levelIDlist[levelIDlist.Count - 1]);

            return this.IsLevelPass(lastLevel);
        }
        catch (Exception ex)
        {
            GlobalManager.LogException(ex);
            return false;
        }
    }

    /// <summary>
    /// 副本是否激活
    /// </summary>
    public bool IsDungeonActivate(string areaID, string dungeonID, bool ignoreLevel = false)
    {
        try
        {
            // A dungeon is never active while its area is inactive, and that check runs before the
            // dungeon's own conditions.
            if (this.IsAreaActivate(areaID) == false)
            {
                return false;
            }

            JsonTree dungeon_config = ConfigManager.GetConfig("dungeons").GetSubJsonTree(dungeonID);
            // With ignoreLevel set, the player-level gate is skipped. For example, activate_level
            // 20 against player level 15 returns false unless ignoreLevel is true.
            if (!ignoreLevel && dungeon_config.GetInt("activate_level") > this.m_propCtrl.GetInt("level"))
            {
                return false;
            }

            // A config flag "is_close" locks the dungeon whatever the player's progress.
            if (dungeon_config.GetBool("is_close"))
            {
                return false;
            }

            JsonTree area = this.GetArea(areaID);
            List<string> dungeonIDlist = area.GetStringList("dungeon_ids");
            int index = dungeonIDlist.IndexOf(dungeonID);
            if (index == -1)
            {
                return false;
            }

            // The first dungeon of an active area needs nothing more.
            if (index == 0)
            {
                return true;
            }

            // A later dungeon needs the last entry of the previous dungeon's "level_ids" passed;
            // treasure levels play no part.
            string lastDungeonID = dungeonIDlist[index - 1];
            JsonTree lastDungeon = this.GetDungeon(area, lastDungeonID);

            List<string> levelIDlist = lastDungeon.GetStringList("level_ids");
            JsonTree lastLevel = this.GetLevel(lastDungeon, levelIDlist[levelIDlist.Count - 1]);

            return this.IsLevelPass(lastLevel);
        }
        catch (Exception ex)
        {
            GlobalManager.LogException(ex);
            return false;
        }
    }

    public bool IsLevelPass(JsonTree level)
    {
        // Any one of three signs counts as passed: the "pass" flag, at least one star, or the
        // "once" flag.
        return level.GetBool("pass") || level.GetInt("star_level") > 0 || level.GetBool("once");
    }

    /// <summary>
    /// 获取关卡通关次数
    /// </summary>
    public int GetLevelPassCount(string levelID)
    {
        JsonTree level = this.GetLevel(levelID);
        return level.GetInt("pass_count");
    }

    /// <summary>
    /// 关卡是否满星通关
    /// </summary>
    public bool IsLevelMaxStarPass(string levelID)
    {
        JsonTree level = this.GetLevel(levelID);
        // Only exactly three stars counts as a full-star pass.
        return level.GetInt("star_level") == 3;
    }

    /// <summary>
    /// 普通关卡是否激活
    /// </summary>
    public bool IsMainlineLevelActivate(string levelID)
    {
        try
        {
            JsonTree level_config = ConfigManager.GetConfig("levels", levelID);
            string areaID = level_config.GetString("area_id");
            string dungeonID = level_config.GetString("dungeon_id");
            JsonTree area = this.GetArea(areaID);
            JsonTree dungeon = this.GetDungeon(area, dungeonID);
            JsonTree level = this.GetLevel(dungeon, levelID);

            // Treasure levels skip the area and dungeon checks entirely. They unlock only when the
            // level named by their "condition_level_id" is passed.
            if (level.GetEnum<MAINLINE_LEVEL_TYPE>("type") == MAINLINE_LEVEL_TYPE.Treasure)
            {
                string condition_level_id = level.GetString("condition_level_id");
                JsonTree condition_level = this.GetLevel(dungeon, condition_level_id);
                // A treasure level that names itself, or names nothing, as its condition is logged
                // as a config error and stays locked.
                if (levelID == condition_level_id || string.IsNullOrEmpty(condition_level_id))
                {
                    GlobalManager.LogException(new Exception("mainline condition_level_id config error, level id" + areaID + "_" + dungeonID + "__" + levelID));
                    return false;
                }
                return this.IsLevelPass(condition_level);
            }
            else
            {
                // Normal levels need their dungeon active, including the player-level gate, and
                // then the previous entry in "level_ids" passed.
                if (this.IsDungeonActivate(areaID, dungeonID) == false)
                {
                    return false;
                }

                List<string> levelIDlist = dungeon.GetStringList("level_ids");
                int index = levelIDlist.IndexOf(levelID);
                if (index == -1)
                {
                    return false;
                }
                // The first normal level of an active dungeon is unlocked at once.
                if (index == 0)
                {
                    return true;
                }

                string lastLevelID = levelIDlist[index - 1];
                // The predecessor is read through GetLevel(string), which walks m_mainlineProp,
                // rather than through the dungeon tree used above.
                JsonTree lastLevel = this.GetLevel(lastLevelID);

                return this.IsLevelPass(lastLevel);
            }
        }
        catch (Exception ex)
        {
            GlobalManager.LogException(ex);
            return false;
        }
    }

    /// <summary>
    /// 重置挑战boss关卡(wish api)
    /// </summary>
    public void ResetBossLevel(string areaID, string dungeonID, string levelID, EventDelegate.Callback cb)
    {
        JsonTree levelprop = this.GetLevel(levelID);

        int curTimes = this.GetBossLevelCurResetTimes(levelprop);
        int maxTimes = this.GetBossLevelMaxResetTimes();

        // Resets are capped per level. Once the level's "reset_times" reaches the main actor's
        // maximum, no purchase is offered.
        if (curTimes >= maxTimes)
        {
            UIMgr.instance.ShowMessage("s_buy_times_used_up");
            return;
        }

        // The diamond price depends on how many resets were already bought, so each further reset
        // can cost a different amount.
        int needDiamond = this.GetResetBossLevelNeedDiamond(curTimes);
        if (this.m_propCtrl.GetInt("diamond") < needDiamond)
        {
            UIMgr.instance.ShowMessage("s_error_no_enough_diamond");
            return;
        }

        // The prompt shows the price and the current reset count. Only a result with btnIndex 1
        // sends the reset request.
        UIMgr.instance.ShowMessageBox(string.Format(Localization.Get("s_buy_mainline_boss_level_times_tips"), needDiamond, curTimes), MessageBoxMode.OK_CANCEL, delegate(JsonTree o)
        {
            int btnIndex = o.GetInt("btnIndex");
            if (btnIndex == 1)
            {
                JsonTree packet = new JsonTree();
                packet.SetString("area_id", areaID);
                packet.SetString("dungeon_id", dungeonID);
                packet.SetString("level_id", levelID);

                GlobalManager.requestMgr.Request("/mainline/resetBossLevelTimes", packet, delegate(string url, JsonTree req, string error, JsonTree data)
                {
                    // Listeners get the reset level's ID before the caller's callback runs.
                    GlobalManager.instance.eventService.FireEvent("reset_mainline_boss_level", JsonTree.Create("level_id", levelID));

                    if (cb != null)
                    {
                        cb();
                    }
                });
            }
        });
    }

    /// <summary>
    /// 购买挑战boss关卡的次数
    /// </summary>
    public int GetResetBossLevelNeedDiamond(int times)
    {
        MainActorController controller = GlobalManager.main_actor.GetMainActorController();
        // The buy-resource config row for the given count supplies the price in its
        // "reset_mainline_boss_level" column.
        JsonTree buyConfig = controller.GetBuyResourceCfg(times);
        return buyConfig.GetInt("reset_mainline_boss_level");
    }

    /// <summary>
    /// 获取当前重置次数
    /// </summary>
    public int GetBossLevelCurResetTimes(JsonTree levelprop)
    {
        int times = levelprop.GetInt("reset_times");
        return times;
    }

    /// <summary>
    /// 获取最大重置次数
    /// </summary>
    public int GetBossLevelMaxResetTimes()
    {
        return GlobalManager.main_actor.GetMainActorController().max_reset_mainline_boss_level_times;
    }

    /// <summary>
    /// 获取BOSS关剩余次数
    /// </summary>
    public int GetBossLevelRemainingTimes(JsonTree prop)
    {
        int remainingTimes = 0;

        int cur_times = prop.GetInt("cur_times");
        int free_times = prop.GetInt("free_times");
        // Remaining boss attempts are free_times minus cur_times. For example, 3 free and 1 used
        // leaves 2. The value goes negative if cur_times exceeds free_times.
        remainingTimes = free_times - cur_times;

        return remainingTimes;
    }

    /// <summary>
    /// 扫荡
    /// </summary>
    public void SweepsLevel(JsonTree levelInfo, bool multi, UIEventCallback callback)
    {
        // Sweeping needs at least one saved team entry, read through the team property.
        if (this.team.Count < 1)
        {
            UIMgr.instance.ShowMessage("s_no_enough_team_hero");
            return;
        }

        // 判断vip
        int sweeps_need_vip = ConfigManager.misc.GetInt("mainline_multi_sweeps_vip");
        // The VIP requirement applies only to multi-sweeps. A single sweep skips it.
        if (multi && m_propCtrl.GetInt("vip_level") < sweeps_need_vip)
        {
            string vip_message = string.Format(Localization.Get("s_error_multi_sweep_need_vip"), sweeps_need_vip);
            UIMgr.instance.ShowMessage(vip_message);
            return;
        }

        // 判断剩余次数
        JsonTree level = this.GetLevel(levelInfo.GetString("level_id"));
        int times = 1;

        // A single sweep counts as 1. A multi-sweep on a boss level uses all remaining boss
        // attempts, and on other levels it uses the configured multiSweepsTimes.
        if (multi)
        {
            // boss关多次扫荡的次数等于剩余的boss次数(免费+购买的次数)
            if (level.GetEnum<MAINLINE_LEVEL_TYPE>("type") == MAINLINE_LEVEL_TYPE.Boss)
            {
                times = this.GetBossLevelRemainingTimes(level);
            }
            else
            {
                times = this.multiSweepsTimes;
            }


        }

        // Zero or negative counts, which can come from boss levels with no attempts left, stop the
        // sweep.
        if (times <= 0)
        {
            UIMgr.instance.ShowMessage("s_mainline_not_enough_times");
            return;
        }

        // 判断扫荡券
        int count = GlobalManager.main_actor.GetItemController().GetItemCount(this.sweepsTicketItemID);
        // When tickets fall short, the whole sweep is priced in diamonds at times ×
        // "sweeps_once_need_diamond" (default 1). For example, 10 sweeps at 5 each cost 50.
        if (count < times)
        {
            int needDiamond = times * ConfigManager.misc.GetInt("sweeps_once_need_diamond", 1);

            JsonTree item = ConfigManager.GetConfig("item", this.sweepsTicketItemID);
            string tipsText = string.Format(Localization.Get("s_sweeps_ticket_not_enough"), Localization.Get(item.GetString("name")), needDiamond);

            UIMgr.instance.ShowOKCancelMessageBox(tipsText, delegate()
            {
                // The diamond balance is checked again only after the player confirms, and it is
                // compared against the full price.
                if (this.m_propCtrl.GetInt("diamond") < needDiamond)
                {
                    UIMgr.instance.ShowMessage("s_error_no_enough_diamond");
                    return;
                }

                // The request carries only the multi flag, not the computed count; the count
                // served only the local checks and the price.
                this.__SweepsLevel(levelInfo, multi, callback);
            });
            return;
        }

        this.__SweepsLevel(levelInfo, multi, callback);
    }

    void __SweepsLevel(JsonTree levelInfo, bool multi, UIEventCallback callback)
    {
        JsonTree packet = new JsonTree();

        packet.SetString("area_id", levelInfo.GetString("area_id"));
        packet.SetString("dungeon_id", levelInfo.GetString("dungeon_id"));
        packet.SetString("level_id", levelInfo.GetString("level_id"));
        packet.SetBool("multi", multi);

        GlobalManager.requestMgr.Request("/mainline/sweepsLevel", packet, delegate(string url, JsonTree body, string error, JsonTree retmsg)
        {
            // Any error other than "ok" is shown and ends the flow. The VIP error is re-formatted
            // with the configured VIP level, and other errors are shown as they stand.
            if (error != "ok")
            {
                if (error == "s_error_multi_sweep_need_vip")
                {
                    int sweeps_need_vip = ConfigManager.misc.GetInt("mainline_multi_sweeps_vip");
                    string vip_message = string.Format(Localization.Get("s_error_multi_sweep_need_vip"), sweeps_need_vip);
                    UIMgr.instance.ShowMessage(vip_message);
                }
                else
                {
                    UIMgr.instance.ShowMessage(error);
                }
                return;
            }

            // Listeners get the level ID and the multi flag, and then the caller's callback
            // receives the full response.
            GlobalManager.instance.eventService.FireEvent("sweep_mainline_level", JsonTree.Create("level_id", levelInfo.GetString("level_id"), "multi", multi));

            if (callback != null)
            {
                callback(retmsg);
            }

        }, true, true);
    }

    /// <summary>
    /// 是否已经在编队里了
    /// </summary>
    public bool IsInTeam(JsonTree hero)
    {
        // Membership is decided by matching the hero's "uid" against the team's keys.
        foreach (KeyValuePair<string, object> pair in this.team)
        {
            if (pair.Key == hero.GetString("uid"))
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    // ------------------------------------------------------------------------------
    #region 字段以及属性

    public int multiExploreTimes
    {
        get
        {
            // Read from misc config on every access, with 10 as the default.
            return ConfigManager.GetConfig("misc").GetInt("mainline_multi_explore_times", 10);
        }
    }

    public int multiSweepsTimes
    {
        get
        {
            return ConfigManager.GetConfig("misc").GetInt("mainline_multi_sweeps_times", 10);
        }
    }

    /// <summary>
    /// The item ID of the sweep ticket is read from misc config on every access.
    /// </summary>
    public string sweepsTicketItemID
    {
        get
        {
            return ConfigManager.GetConfig("misc").GetString("sweeps_use_item_id");
        }
    }

    public JsonTree team
    {
        get
        {
            // Never returns null. With no saved team, it gives a fresh empty JsonTree that is not
            // attached to the prop data.
            return this.m_propCtrl.GetSubJsonTree("mainline.team") ?? new JsonTree();
        }
    }

    /// <summary>
    /// 主线关卡的信息（进游戏之前的数据）
    /// </summary>
    public JsonTree levelInfo
    {
        get
        {
            return this.m_levelInfo;
        }
    }


    private JsonTree m_mainlineProp;
    private PropController m_propCtrl;
    /// <summary>
    /// Set only in the /mainline/enter response and read in OnLeaveMainlineReturn, so it holds the
    /// most recently entered level.
    /// </summary>
    private JsonTree m_levelInfo;

    #endregion

    // ------------------------------------------------------------------------------
    #region 编队

    public List<JsonTree> GetTeamHeros()
    {
        List<JsonTree> list = new List<JsonTree>();

        if (team == null)
        {
            return list;
        }

        HeroController heroCtrl = this.gameObject.GetHeroController();
        foreach (KeyValuePair<string, object> pair in team)
        {
            // Unlike the enumerator, this adds whatever GetHeroByUID returns, with no filtering.
            list.Add(heroCtrl.GetHeroByUID(pair.Key));
        }

        // The list is sorted in place by FormationController before it is returned.
        FormationController.SortHeros(list);

        return list;
    }

    /// <summary>
    /// 获取编队的战力
    /// </summary>
    public int GetTeamCombatPower()
    {
        List<JsonTree> list = this.GetTeamHeros();
        int combatPower = 0;

        foreach (JsonTree hero in list)
        {
            // Team power is the plain sum of each listed hero's combat power.
            combatPower += HeroController.GetCombatPower(hero);
        }

        return combatPower;
    }

    #endregion

    // ------------------------------------------------------------------------------
    #region 进入关卡

    /// <summary>
    /// 进入主线关卡
    /// </summary>
    public void EnterMainlineLevel(JsonTree levelInfo, JsonTree team)
    {
        string levelID = levelInfo.GetString("level_id");
        string dungeonID = levelInfo.GetString("dungeon_id");
        string areaID = levelInfo.GetString("area_id");

        // The level's tree is fetched up front because the response callback reads its map, spawn
        // group, battle time and camera.
        JsonTree levelProp = this.GetLevel(levelID);

        string error;
        // The reason for failing is returned as a localization key and translated here.
        if (!this.IsCanEnterLevel(levelInfo, out error))
        {
            UIMgr.instance.ShowMessage(Localization.Get(error));
            return;
        }

        JsonTree packet = new JsonTree();

        packet.SetString("area_id", areaID);
        packet.SetString("dungeon_id", dungeonID);
        packet.SetString("level_id", levelID);
        // The team sent here is the method's parameter, not the saved team property.
        packet.SetSubJsonTree("team", team);

        GlobalManager.requestMgr.Request("/mainline/enter", packet, delegate(string url, JsonTree req, string e, JsonTree data)
        {
            // The level info is stored only after the server responds, so the leave handler reads
            // the level that was actually entered.
            this.m_levelInfo = levelInfo;

            TalkingDataProvider.instance.OnLevelBegin(levelID);

            // The battle's "on_over" handler is RequestLeaveLevel, which reports the outcome to
            // the server when the battle ends.
            GlobalManager.instance.StartBattle("mainline", JsonTree.Create(
                "scene_name", levelProp.GetString("map"),
                "spawn_group_name", levelProp.GetString("spawn_id"),
                "max_battle_time", levelProp.GetInt("max_battle_time"),
                "camera", levelProp.GetStringList("camera"),
                "level_info", levelInfo,
                "a_player", this.gameObject,
                "drop_info", data.GetSubJsonTree("drop_info"),
                "on_over", new XEventHandler(this.RequestLeaveLevel)
            ));
        }, true, false);
    }

    /// <summary>
    /// Checks run in order and the first failure sets error: activation, boss attempts, stamina,
    /// team size, spawn config. For example, 5 stamina against need_stamina 6 gives
    /// "s_stamina_not_enough". On success error is "ok".
    /// </summary>
    public bool IsCanEnterLevel(JsonTree levelInfo, out string error)
    {
        string levelID = levelInfo.GetString("level_id");
        string dungeonID = levelInfo.GetString("dungeon_id");
        string areaID = levelInfo.GetString("area_id");

        JsonTree levelProp = this.GetLevel(levelID);
        

        if (!IsMainlineLevelActivate(levelID))
        {
            error = "s_level_not_activate";
            return false;
        }

        // Only boss levels are limited by remaining attempts, with at least one needed.
        if (levelProp.GetInt("type") == (int)MAINLINE_LEVEL_TYPE.Boss)
        {
            int times = this.GetBossLevelRemainingTimes(levelProp);

            if (times < 1)
            {
                error = "s_mainline_not_enough_times";
                return false;
            }
        }

        if (this.m_propCtrl.GetInt("stamina") < levelProp.GetInt("need_stamina"))
        {
            error = "s_stamina_not_enough";
            return false;
        }

        // The saved team property is checked here, not a team passed to EnterMainlineLevel.
        if (team.Count < 1)
        {
            error = "s_no_enough_team_hero";
            return false;
        }

        string spwanID = levelProp.GetString("spawn_id");
        if (SpawnMgr.IsSpawnNotConfigOrNull(spwanID))
        {
            error = "s_error_no_spawn_monster";
            GlobalManager.LogException(new Exception("mainline level id:" + levelID + " not config spawn monster"));
            return false;
        }

        error = "ok";
        return true;
    }

    /// <summary>
    /// The battle's end event supplies result, level_info and dead_count, which are forwarded to
    /// /mainline/leave.
    /// </summary>
    private void RequestLeaveLevel(XEvent e)
    {
        string result = e.ps.GetString("result");
        JsonTree levelInfo = e.ps.GetSubJsonTree("level_info");
        int deadCount = e.ps.GetInt("dead_count");

        JsonTree packet = new JsonTree();

        // 通关的信息
        packet.SetString("result", result);
        packet.SetString("area_id", levelInfo.GetString("area_id"));
        packet.SetString("dungeon_id", levelInfo.GetString("dungeon_id"));
        packet.SetString("level_id", levelInfo.GetString("level_id"));
        packet.SetInt("dead_count", deadCount);

        GlobalManager.requestMgr.Request("/mainline/leave", packet, this.OnLeaveMainlineReturn, true, true);
    }

    private void OnLeaveMainlineReturn(string url, JsonTree req, string error, JsonTree msg)
    {
        // On a server error, the player sees the message and is sent back to the city once they
        // dismiss it.
        if (error != "ok")
        {
            UIMgr.instance.ShowOKMessageBox(error, delegate { CityMgr.instance.EnterCity(); });
            return;
        }

        string levelID = this.levelInfo.GetString("level_id");

        string result = req.GetString("result");
        // A response marked "repeat_request" goes straight to the city without any result screens
        // or events.
        bool repeat = msg.GetBool("repeat_request");

        if (repeat)
        {
            CityMgr.instance.EnterCity();
            return;
        }

        // Only the exact result "success" counts as a win; any other value is treated as a
        // failure.
        if (result == "success")
        {
            TalkingDataProvider.instance.OnLevelSuccess(levelID);

            // Result screens are skipped while TestManager reports testing, but tracking and
            // events still run.
            if(TestManager.instance.isTesting == false)
            {
                UILevelCombatSuccess.ShowCombatLevelSuccessUI("mainline", msg.GetSubJsonTree("rewards"), team);
            }

            // 指导流程
            base.gameObject.GetGuideController().OnMainlineLevelWin();
        }
        else
        {
            TalkingDataProvider.instance.OnLevelFail(levelID, "unknown");

            if (TestManager.instance.isTesting == false)
            {
                UILevelCombatFail.ShowCombatLevelFail("mainline");
            }
        }

        // Both outcomes fire "mainline_combat_over" with the result string.
        UIMgr.instance.eventService.FireEvent("mainline_combat_over", JsonTree.Create("result", result));
    }

    #endregion

    // ------------------------------------------------------------------------------
    #region 英雄编队

    public void UpdateTeam(JsonTree team, EventDelegate.Callback cb)
    {
        // An empty or null team is refused locally and never sent.
        if (team == null || team.Count < 1)
        {
            UIMgr.instance.ShowMessage("s_at_last_select_a_hero");
            return;
        }

        GlobalManager.requestMgr.Request("/mainline/updateTeam", JsonTree.Create("team", team), 
            delegate(string url, JsonTree req, string error, JsonTree msg)
            {
                if (cb != null)
                {
                    cb();
                }
            }
        );
    }

    #endregion

    // ------------------------------------------------------------------------------
    #region 联机测试

    private string GetLastActivateLevelID()
    {
        // Each stage keeps the last active entry and stops at the first inactive one: first areas,
        // then that area's dungeons, then that dungeon's normal levels. The result is the furthest
        // unlocked level.
        List<string> ids = ConfigManager.GetConfig("mainline").GetStringList("big_areas");

        // 按大地区
        string areaID = null;
        foreach(string lareaID in ids)
        {
            if (this.IsAreaActivate(lareaID))
            {
                areaID = lareaID;
            }
            else
            {
                break;
            }
        }

        JsonTree area = this.GetArea(areaID);
        List<string> dungeonIDlist = area.GetStringList("dungeon_ids");

        string dungeonID = null;
        foreach (string ldungeonID in dungeonIDlist)
        {
            if (this.IsDungeonActivate(areaID, ldungeonID))
            {
                dungeonID = ldungeonID;
            }
            else
            {
                break;
            }
        }

        JsonTree dungeon = this.GetDungeon(area, dungeonID);
        List<string> levelIDlist = dungeon.GetStringList("level_ids");

        string levelID = null;
        foreach (string llevelID in levelIDlist)
        {
            if (this.IsMainlineLevelActivate(llevelID))
            {
                levelID = llevelID;
            }
            else
            {
                break;
            }
        }

        return levelID;
    }

    #endregion

    // ------------------------------------------------------------------------------
    #region 显示关卡UI

    public void ShowLevelUI(string levelID, bool isCheckLevelActivate)
    {
        this.StartCoroutine(this.ShowLevelUIAsync(levelID, isCheckLevelActivate));
    }

    public IEnumerator ShowLevelUIAsync(string levelID, bool isCheckLevelActivate)
    {
        // The level ID "0" is taken to mean the furthest unlocked level.
        if (levelID == "0")
        {
            levelID = this.GetLastActivateLevelID();
        }

        JsonTree levelCfg = ConfigManager.GetConfig("levels", levelID);
        if (levelCfg == null)
        {
            GlobalManager.LogException(new Exception("level not exist.level id:" + levelID));
            yield break;
        }

        string areaID = levelCfg.GetString("area_id");
        string dungeonID = levelCfg.GetString("dungeon_id");

        // 关卡是否解锁
        if (!IsMainlineLevelActivate(levelID))
        {
            // When isCheckLevelActivate is false, the UI opens even for a locked level.
            if (isCheckLevelActivate)
            {
                UIMgr.instance.ShowMessage("s_level_not_activate");
                yield break;
            }
        }
        
        // Opens the dungeon UI on the level's area and dungeon with the level as its sub-UI, and
        // waits for that coroutine to finish.
        yield return this.StartCoroutine(UIMgr.instance.ShowUIAsync("DungeonUI", JsonTree.Create(
            "areaID", areaID,
            "dungeonID", dungeonID,
            "sub_ui", levelID)));
    }

    #endregion
}

/*
 * Builds a static index from the "memory" config that groups memory ids by hero_id, and uses it to
 * look up memories by quality and sub-quality, sum their growth bonuses and work out a hero's next
 * memory step. On start the component fetches its sibling controllers, rebuilds the index and
 * listens for changes to items, money and hero, so the guide handle states are recomputed whenever
 * one of them changes. ActivateMemory sends a server request and shows a level-up panel after a
 * delay if the hero's quality moved. The static helpers read the shared index, so they find
 * nothing until InitIndex has run on some instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

public class MemoryController : XActorBehaviour, IEnumerable<JsonTree>
{
    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
        return (IEnumerator)GetEnumerator();
    }

    /// <summary>
    /// Shared by all instances and keyed by hero_id. Each list keeps memory ids in config iteration
    /// order, and GetMemory returns the first match, so that order decides ties.
    /// </summary>
    static Dictionary<string, List<string>> s_heroMemoryIndex = new Dictionary<string, List<string>>();

    /// <summary>
    /// Clearing first means a second call rebuilds the index rather than appending duplicate ids to
    /// the existing lists.
    /// </summary>
    void InitIndex()
    {
        s_heroMemoryIndex.Clear();
        JsonTree config = ConfigManager.GetConfig("memory");
        GlobalManager.Assert(config != null);

        foreach (KeyValuePair<string, object> pair in config)
        {
            string id = pair.Key;
            JsonTree memory = pair.Value as JsonTree;

            // Memories with the same hero_id land in one list; the first id seen for a hero
            // creates the list.
            string heroId = memory.GetString("hero_id");

            List<string> memorys;
            if (s_heroMemoryIndex.TryGetValue(heroId, out memorys))
            {
                memorys.Add(id);
            }
            else
            {
                memorys = new List<string>();
                memorys.Add(id);
                s_heroMemoryIndex[heroId] = memorys;
            }
        }
    }

    PropController m_psCtrl;
	HeroController m_heroCtrl;
    GuideController m_guideCtrl;
    ItemController m_itemCtrl;
	MainActorController m_actorCtrl;

    protected override void OnStart()
    {
        base.OnStart();
        // The index must be built before the first CheckIsMemoryNeedHandle call below, which
        // reaches it through GetNextMemoryNeedActivate.
        InitIndex();

		m_psCtrl = gameObject.GetPropController();
		m_heroCtrl = gameObject.GetHeroController();
		m_guideCtrl = gameObject.GetGuideController();
        m_itemCtrl = gameObject.GetItemController();
		m_actorCtrl = gameObject.GetMainActorController();

        // Items, money and hero all feed the affordability checks, so a change to any of them
        // re-evaluates every handle state.
        m_psCtrl.SetPropertyChangeEventListener("items", this, (e) =>
            {
                CheckIsMemoryNeedHandle();
            });

        m_psCtrl.SetPropertyChangeEventListener("money", this, (e) =>
            {
                CheckIsMemoryNeedHandle();
            });

        m_psCtrl.SetPropertyChangeEventListener("hero", this, (e) =>
            {
                CheckIsMemoryNeedHandle();
            });

        // Run once now so the guide states are set before any property change fires.
        CheckIsMemoryNeedHandle();
    }

    /// <summary>
    /// Makes two passes. For owned heroes, "actor.hero.&lt;uid&gt;.memory" is set when the next
    /// memory step is affordable. For heroes not yet activated, "actor.hero.&lt;id&gt;.activate" is
    /// set when the owned activation item count is high enough. The first key uses the instance uid
    /// and the second the config id.
    /// </summary>
    void CheckIsMemoryNeedHandle()
    {
		foreach (JsonTree hero in m_heroCtrl)
        {
			// A null entry ends the whole method, so the activation pass below is skipped as well.
			if (hero == null)
			{
				//reload fail.
				return;
			}

			JsonTree heroProp = m_heroCtrl.GetHeroByUID(hero.GetString("uid"));
			string heroUid = heroProp.GetString("uid");

			// This is null when the hero has no next step or no memory config matches it, and
			// IsMemoryCanActivate then reports false.
			JsonTree memory = GetNextMemoryNeedActivate(heroProp);
			bool isMemoryCanActivate = IsMemoryCanActivate(memory);
			m_guideCtrl.SetHandleState("actor.hero." + heroUid + ".memory", isMemoryCanActivate);
        }

        List<JsonTree> heros = m_heroCtrl.GetNoActivateHeros(o => true);
		foreach (JsonTree h in heros)
		{
			string id = h.GetString("id");
			int count = m_itemCtrl.GetItemCount(h.GetString("activate_item_id"));
			int needCount = h.GetInt("activate_item_count");
			// The item count may equal the requirement. For example, 30 owned against 30 needed
			// gives true.
			bool state = count >= needCount;
			m_guideCtrl.SetHandleState("actor.hero." + id + ".activate", state);
		}
    }

	/// <summary>
	/// Determines whether this instance is memory can activate the specified memory.
	/// </summary>
	/// <returns><c>true</c> if this instance is memory can activate the specified memory; otherwise, <c>false</c>.</returns>
	/// <param name="memory">Memory.</param>
    public bool IsMemoryCanActivate(JsonTree memory)
    {
        // A null memory (no next step) can never be activated.
        if (memory == null)
        {
			return false;
        }

		// Money is checked before items, so a shortage of money returns false without looking up
		// any item counts.
		if (m_actorCtrl.money < memory.GetInt("need_money"))
		{
			return false;
		}

        // need_item entries are converted to id/count pairs, and every pair must be covered by the
        // owned count. An empty list passes.
        List<string> itemStringArray = memory.GetStringList("need_item");
        List<ID_Count> items = JsonTree.ToID_CountArray(itemStringArray);
        for (int i = 0; i < items.Count; ++i)
        {
            int needCount = items[i].count;
            if (m_itemCtrl.GetItemCount(items[i].id) < needCount)
            {
                return false;
            }
        }
        return true;
    }

    public new IEnumerator<JsonTree> GetEnumerator()
    {
        return null;
    }

    /// <summary>
    /// Returns the first memory in index order whose quality and sub_quality both match. It returns
    /// null if the hero id is not indexed or nothing matches.
    /// </summary>
    public static JsonTree GetMemory(JsonTree hero, int quality, int sub_quality)
    {
        List<string> memorys;

        if (s_heroMemoryIndex.TryGetValue(hero.GetString("id"), out memorys))
        {
            foreach (string memoryId in memorys)
            {
                JsonTree memory = ConfigManager.GetConfig("memory", memoryId);
                if (memory != null
                    && memory.GetInt("quality") == quality
                    && memory.GetInt("sub_quality") == sub_quality)
                {
                    return memory;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Collects every indexed memory of the hero at exactly this quality, in index order. It
    /// returns an empty list rather than null when there are none.
    /// </summary>
    public static List<JsonTree> GetAllMemories(JsonTree hero, int quality)
    {
        List<JsonTree> returnMemors = new List<JsonTree>();

        List<string> memorys;
        if (s_heroMemoryIndex.TryGetValue(hero.GetString("id"), out memorys))
        {
            foreach (string memoryId in memorys)
            {
                JsonTree memory = ConfigManager.GetConfig("memory", memoryId);
                if (memory != null && memory.GetInt("quality") == quality)
                {
                    returnMemors.Add(memory);
                }
            }
        }
        return returnMemors;
    }

    /// <summary>
    /// Accumulates the n_cp_grow of every memory at or below (quality, sub_quality) into
    /// memoryAddGrow, adds one to each entry and multiplies the hero's base n_cp_grow by it. For
    /// example, a base of 10 with memory bonuses of 0.1 and 0.2 gives 10 × 1.3 = 13.
    /// </summary>
    public static JsonTree GetQualityTotalGrow(JsonTree hero, int quality, int sub_quality)
    {
        JsonTree heroConfig = ConfigManager.GetConfig("object", hero.GetString("id"));
        JsonTree grow = heroConfig.GetSubJsonTree("n_cp_grow");

        JsonTree memoryAddGrow = new JsonTree();

        List<string> memorys;
        if (s_heroMemoryIndex.TryGetValue(hero.GetString("id"), out memorys))
        {
            foreach (string memoryId in memorys)
            {
                JsonTree memory = ConfigManager.GetConfig("memory", memoryId);
                if (memory == null)
                {
                    continue;
                }

                int memoryQuality = memory.GetInt("quality");
                int memorySubQuality = memory.GetInt("sub_quality");
                // Memories are ordered first by quality and then by sub_quality, so a higher
                // quality is always skipped.
                if (memoryQuality > quality)
                {
                    continue;
                }

                // At the same quality, only sub-qualities up to the given one count.
                if (memoryQuality == quality && memorySubQuality > sub_quality)
                {
                    continue;
                }

                JsonTree nCPGrow = memory.GetSubJsonTree("n_cp_grow");

                memoryAddGrow.AddNumberic(nCPGrow, true);
            }
        }

        JsonTree totalGrow = new JsonTree();
        // The multiplication is applied to totalGrow, a new tree filled from the base grow, rather
        // than to the config subtree it was read from.
        totalGrow.Replace(grow);
        memoryAddGrow.EachAddNumber(1f);//全部加一
        totalGrow.mulNumberic(memoryAddGrow);

        return totalGrow;
    }

    public static JsonTree GetNormalizedQualityTotalGrow(JsonTree hero, int quality, int sub_quality)
    {
        JsonTree totalGrow = GetQualityTotalGrow(hero, quality, sub_quality);
        return NormalizeGrowValue(totalGrow);
    }

    /// <summary>
    /// Without a sub-quality, the whole tier is counted by using the highest sub-quality configured
    /// for that quality.
    /// </summary>
    public static JsonTree GetQualityTotalGrow(JsonTree hero, int quality)
    {
        int maxSubQuality = GetMaxSubQuality(hero, quality);
        return GetQualityTotalGrow(hero, quality, maxSubQuality);
    }

    /// <summary>
    /// Divides each value by grow_max from that property's property_desc row. The divisor is 1 when
    /// the row or the field is missing. For example, 15 with a grow_max of 30 gives 0.5.
    /// </summary>
    public static JsonTree NormalizeGrowValue(JsonTree grow)
    {
        JsonTree returnGrow = new JsonTree();
        foreach (KeyValuePair<string, object> pair in grow)
        {
            string name = pair.Key;
            JsonTree propDesc = ConfigManager.GetConfig("property_desc", name);
            if (propDesc == null)
            {
                propDesc = JsonTree.Empty;
            }
            float normalizedGrowValue = grow.GetFloat(name) / propDesc.GetFloat("grow_max", 1f);
            returnGrow.SetFloat(name, normalizedGrowValue);
        }
        return returnGrow;
    }

    /// <summary>
    /// Combines GetNextQuality and GetMemory. It is null at the top tier or when no memory is
    /// configured for the computed step.
    /// </summary>
    public static JsonTree GetNextMemoryNeedActivate(JsonTree hero)
    {
        int needQuality, needSubQuality;
        bool hasNext = GetNextQuality(hero, out needQuality, out needSubQuality);
        return (!hasNext) ? null : GetMemory(hero, needQuality, needSubQuality);
    }

    //返回 下一个quality，和subquality可能的返回值。
    //如果返回false，说明紫色品级最大了，不需要再回忆了
    public static bool GetNextQuality(JsonTree hero, out int quality, out int sub_quality)
    {
        int currentQuality = hero.GetInt("quality");
        int maxSubQuality = GetMaxSubQuality(hero, currentQuality);
        quality = currentQuality;
        sub_quality = hero.GetInt("sub_quality");
        // At the last sub-quality the hero moves to the next quality at sub 0, unless it is
        // already at max_hero_quality. Otherwise the sub-quality goes up by one. For example, with
        // a max sub of 2, (3,2) becomes (4,0) and (3,1) becomes (3,2).
        if (hero.GetInt("sub_quality") == maxSubQuality)
        {
            int max = ConfigManager.GetConfig("misc").GetInt("max_hero_quality");
            if (currentQuality >= max)
            {
                return false;
            }
            quality = quality + 1;
            sub_quality = 0;
        }
        else
        {
            sub_quality = sub_quality + 1;
        }
        return true;
    }

    //返回 某个武将的 第几个quality档次
    //比如 有 金一 金二 。。。。。 共 18 （9个品质，每个有3 sub_quality ） 个 回忆   参数为 金品质 3 档次 则 返回 7
    public static int GetQualitySN(string heroID, int quality, int sub_quality )
    {
        int retn = 0;

        List<string> memorys;
        if (s_heroMemoryIndex.TryGetValue(heroID, out memorys))
        {
            // Counts the memories of strictly lower quality plus those of the same quality with a
            // sub_quality at or below the given one. With qualities 0 and 1, each having subs 0 to
            // 2, the query (1,1) gives 3 + 2 = 5.
            foreach (string memoryId in memorys)
            {
                JsonTree memory = ConfigManager.GetConfig("memory", memoryId);
                if (memory != null)
                {
                    if (memory.GetInt("quality") < quality)  //当前品质 之前的品质
                    {
                        retn++;
                    }
                    else if (memory.GetInt("quality") == quality && memory.GetInt("sub_quality") <= sub_quality) //当前品质，小于等于 当前 档次
                    {
                        retn++;
                    }
                }
            }
        }

        return retn;
    }

    //返回 某个武将的 第几个quality档次
    //比如 有 金一 金二 。。。。。 共 18 （9个品质，每个有3 sub_quality ） 个 回忆  当前武将的品质 金品质 3 档次 则 返回 7
    //参数为 武将对象
    public static int GetQualitySN(JsonTree hero)
    {
        int quality = hero.GetInt("quality");
        int sub_quality = hero.GetInt("sub_quality");
        string heroID = hero.GetString("id");

        return GetQualitySN(heroID, quality, sub_quality);
    }


    /// <summary>
    /// Starts from 0, so a quality with no memories returns 0, the same as a quality whose only
    /// sub-quality is 0.
    /// </summary>
    public static int GetMaxSubQuality(JsonTree hero, int quality)
    {
        List<JsonTree> memorys = GetAllMemories(hero, quality);
        int maxSubQuality = 0;
        foreach (JsonTree memory in memorys)
        {
            if (memory.GetInt("sub_quality") > maxSubQuality)
            {
                maxSubQuality = memory.GetInt("sub_quality");
            }
        }
        return maxSubQuality;
    }

    /// <summary>
    /// The old quality and sub-quality are captured before the request, so the callback can compare
    /// them with the hero's values at the time it runs. The panel appears only if the hero tree has
    /// changed by then, and it is shown 0.8 seconds later. cb runs first, before that check.
    /// </summary>
    public void ActivateMemory(JsonTree hero, string memory_id, EventDelegate.Callback cb)
    {
        int old_quality = hero.GetInt("quality");
        int old_sub_quality = hero.GetInt("sub_quality");

        GlobalManager.requestMgr.Request("memory/activate", JsonTree.Create(
            "hero_uid", hero.GetString("uid"),
            "memory_id", memory_id
            ),
            (url, req, error, res) =>
            {
                if (cb != null)
                {
                    cb();
                }

                if (hero.GetInt("quality") != old_quality ||
                    hero.GetInt("sub_quality") != old_sub_quality)
                {
                    DelayCall(0.8f, (ev) =>
                    {
                        UIHeroQualityLevelup.Show(hero, old_quality, old_sub_quality, hero.GetInt("quality"), hero.GetInt("sub_quality"));
                    });
                }

            }, true, false);
    }
}

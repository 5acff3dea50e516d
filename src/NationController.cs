/*
 * Exposes the player's nation and corps values. On start it reads nation_id from the player's
 * properties and resolves it through NationMgr, falling back to an empty tree so the getters
 * return defaults. Nation bonuses come from the nation_grow config row for the nation's current
 * level. OpenNationMainUI first joins a corps when the player has none.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class NationController : XActorBehaviour
{
    PropController m_propCtrl;

    JsonTree m_nationProp; //所在国家的数据
    JsonTree m_myNationProp;

    protected override void OnStart()
    {
        base.OnStart();

        m_propCtrl = gameObject.GetPropController();

        string nationID = m_propCtrl.GetString("nation_id");
        // The empty-tree fallback keeps the property getters from dereferencing null when the
        // nation is unknown.
        m_nationProp = NationMgr.instance.GetNationData(nationID) ?? new JsonTree();

        m_myNationProp = gameObject.GetPropController().GetSubJsonTree("nation");
    }

    public void OpenNationMainUI()
    {
        // Corps level 0 means no corps. A join request is sent, and once it returns a prompt
        // naming the corps is shown; the main UI opens only after OK.
        if (corpsLevel == 0)
        {
            GlobalManager.requestMgr.Request("corps/join", new JsonTree(), (url, req, e, data) =>
            {
                UIMgr.instance.ShowOKMessageBox(string.Format(Localization.Get("s_join_corps_level_prompt"), corpsName), () =>
                {
                    UINationMain.Show();
                });

            }, true, false);
        }
        else
        {
            UINationMain.Show();
        }
    }

    #region 国家属性
    public string nationID
    {
        get { return m_nationProp.GetString("nation_id"); }
    }

    public int nationLevel
    {
        get { return m_nationProp.GetInt("level"); }
    }

    public int nationPower
    {
        get { return m_nationProp.GetInt("nation_power"); }
    }

    public string nationName
    {
        get { return Localization.Get(m_nationProp.GetString("name")); }
    }

    //添加的百分比
    public float staminaAddPercent
    {
        get { return GetResourceAddpercent("stamina"); }
    }

    public float energyAddPercent
    {
        get { return GetResourceAddpercent("energy"); }
    }

    public float moneyAddPercent
    {
        get { return GetResourceAddpercent("money"); }
    }

    public float nobilityHonorAddPercent
    {
        get { return GetResourceAddpercent("nobility_honor"); }
    }

    public float nobilityMoneyAddPercent 
    {
		get { return GetResourceAddpercent("nobility_money");  }
    }

    /// <summary>
    /// Looks up the nation_grow row for the current nation level, and yields 0 for every resource
    /// when that level has no row.
    /// </summary>
    float GetResourceAddpercent(string resourceName)
    {
        JsonTree nationGrow = ConfigManager.GetConfig("nation_grow", nationLevel);
        return nationGrow != null ? nationGrow.GetFloat(resourceName) : 0;
    }

    public int wmlFragmentCount
    {
        get 
        {
            float per = GetResourceAddpercent("wml_fragment_count");
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even one, so
            // 2.5 gives 2 and 3.5 gives 4.
            return Convert.ToInt32(per); 
        }
    }

    //根据国家等级计算军团数
    public int getNationCorpsCountShow(int count)
    {
        int factor0 = ConfigManager.misc.GetInt("corps_count_show_factor_1", 1);
        int factor1 = ConfigManager.misc.GetInt("corps_count_show_factor_2", 1);

        // Both factors default to 1, so with no config a count of 5 is shown as 5 × 1 + 1 = 6.
        int result = count * factor0 + factor1;
        return result;
    }

    public int getNaitonHeroQualityCountShow(int count)
    {
        int factor0 = ConfigManager.misc.GetInt("hero_quality_count_show_factor_1", 1);
        int factor1 = ConfigManager.misc.GetInt("hero_quality_count_show_factor_2", 1);

        int result = count * factor0 + factor1;
        return result;
    }

    public int getNationNobilityCountShow(int count)
    {
        int factor0 = ConfigManager.misc.GetInt("nobility_count_show_factor_1", 1);
        int factor1 = ConfigManager.misc.GetInt("nobility_count_show_factor_2", 1);

        int result = count * factor0 + factor1;
        return result;
    }

    #endregion

    #region 军团属性
    public int corpsLevel
    {
        get { return m_propCtrl.GetInt("corps_level"); }
    }

    public string corpsName
    {
        get
        {
            // Level 0 shares the level-1 name, which is what the join prompt displays.
            if (corpsLevel == 0)
            {
                return Localization.Get("s_corps_level_1");
            }

            return Localization.Get("s_corps_level_" + corpsLevel);
        }
    }
    #endregion
}

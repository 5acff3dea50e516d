/*
 * Exposes the main player's stats, read from the property controller and from the vip and
 * actor_grow configs, and reacts to level and VIP level changes with popups shown one frame later.
 * It also runs purchase flows for energy, stamina and other resources, and dispatches action
 * commands. Each purchase compares the used count against the VIP limit, picks a cost row by that
 * count, asks for confirmation, then sends the server request. OnStart must run before any
 * property or purchase method is used, since it fills the controller fields they all read through.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


public class MainActorController : XActorBehaviour
{
	/// <summary>
	/// Controllers looked up from the same game object in OnStart; every property and purchase
	/// method below reads through them, so none may be used before OnStart runs.
	/// </summary>
	PropController m_psCtrl;
	HeroController m_heroCtrl;
	EventController m_eventCtrl;
	NationController m_nationCtrl;
	GuideController m_guideCtrl;

	/// <summary>
	/// Last level and VIP level seen by the change listeners; comparing against these filters out
	/// change events that leave the value unchanged, so popups appear only on a real change.
	/// </summary>
	int m_curLevel;
	int m_curVipLevel;

	protected override void OnStart()
	{
		base.OnStart();
		m_psCtrl = gameObject.GetPropController();
		m_eventCtrl = gameObject.GetEventController();
		m_nationCtrl = gameObject.GetNationCotroller();
		m_guideCtrl = gameObject.GetGuideController();
		m_heroCtrl = gameObject.GetHeroController();

		m_curLevel = m_psCtrl.GetInt("level");
		m_curVipLevel = m_psCtrl.GetInt("vip_level");
		// On every level change event this reloads the actor_grow row for the current level into
		// the property prototype. Only if the level differs from m_curLevel does it report to
		// analytics, tell the guide controller and queue the popup.
		m_eventCtrl.SetEventListener("property_change.level", this, delegate(XEvent e)
		{
			int level = m_psCtrl.GetInt("level");
			m_psCtrl.SetPrototype(ConfigManager.GetConfig("actor_grow", level));

			if(level != m_curLevel)
			{
				level = m_psCtrl.GetInt("level");

				TalkingDataProvider.instance.OnLevelChange(level);

				m_guideCtrl.OnLevelUp();

				// The level baseline advances immediately, and the previous level is captured for
				// the deferred popup.
				int lastLevel = m_curLevel;
				m_curLevel = level;
				// The popup is shown one frame later; the captured lastLevel and level keep their
				// values, e.g. going from 9 to 10 shows lastLevel 9 and curLevel 10 even if
				// m_curLevel changes again meanwhile.
				NextFrame(delegate(XEvent o)
				{
					UIMgr.instance.ShowUI("LevelUpUI", JsonTree.Create("lastLevel", lastLevel, "curLevel", level));
				}); 
			}
		});

		// Same pattern as the level listener, without the prototype reload or the guide and
		// analytics calls.
		m_eventCtrl.SetEventListener("property_change.vip_level", this, delegate(XEvent e)
  		{
			int vip_level = m_psCtrl.GetInt("vip_level");
			if(vip_level != m_curVipLevel)
			{
				int lastVipLevel = m_curVipLevel;
				m_curVipLevel = vip_level;
				NextFrame(delegate(XEvent o)
				{
					UIMgr.instance.ShowUI("VIPLevelUpUI", JsonTree.Create("lastLevel", lastVipLevel, "curLevel", vip_level));
				}); 
			}
		});

		// Re-evaluates the new activity hint whenever new_act_count changes; the call after this
		// registration covers the value already present at start.
		gameObject.GetPropController().SetPropertyChangeEventListener("new_act_count", this, delegate(XEvent e)
		{
			CheckHasNewActivity();
		});

		CheckHasNewActivity();
	}

	void CheckHasNewActivity()
	{
		// Any count above zero turns the guide handle on; zero or a negative count turns it off.
		bool hasNewActivity = GlobalManager.main_actor.GetPropController().GetInt("new_act_count") > 0;
		m_guideCtrl.SetHandleState("new_act", hasNewActivity);
	}

	void Update()
	{
	}

	public string uid
	{
		get { return m_psCtrl.GetString("uid"); }
	}
	public string id
	{
		get { return m_psCtrl.GetString("id"); }
	}

	public string actor_name
	{
		get { return m_psCtrl.GetString("name"); }
	}

	public string nation_name
	{
		get { return gameObject.GetNationCotroller().nationName; }
	}

	public string nation_id
	{
		get { return gameObject.GetNationCotroller().nationID; }
	}
	
	public int level
	{
		get { return m_psCtrl.GetInt("level");}
	}

	public int honor 
	{
		get { return m_psCtrl.GetInt("honor"); }
	}
	
	public int vip_level
	{
		get { return m_psCtrl.GetInt("vip_level"); }
	}

	/// <summary>
	/// With N rows in the vip config the highest level is N - 1, e.g. 16 rows give 15, which fits
	/// levels counted from zero.
	/// </summary>
	public int max_vip_level
	{
		get { return ConfigManager.GetConfig("vip").Count - 1; }
	}
	
	/// <summary>
	/// The max_* getters read the limit from the vip config row for the current VIP level, while
	/// the matching buy_* getters read the times already used from vip.* properties; the purchase
	/// methods compare the two.
	/// </summary>
	public int max_buy_money_times
	{
		get
		{
			JsonTree cfg = ConfigManager.GetConfig("vip", vip_level);
			return cfg.GetInt("buy_money_times");
		}
	}

	public int buy_money_times
	{
		get{ return m_psCtrl.GetInt("vip.buy_money_times"); }
	} 
	
	public int max_buy_energy_times
	{
		get
		{
			JsonTree cfg = ConfigManager.GetConfig("vip", vip_level);
			return cfg.GetInt("buy_energy_times");
		}
	}
	
	public int max_gift_sweep_item_count
	{
		get
		{
			JsonTree cfg = ConfigManager.GetConfig("vip", vip_level);
			return cfg.GetInt("sweep_item_count");
		}
	}
	
	public int buy_energy_times
	{
		get{ return m_psCtrl.GetInt("vip.buy_energy_times"); }
	}
	
	public int max_buy_stamina_times
	{
		get
		{
			JsonTree cfg = ConfigManager.GetConfig("vip", vip_level);
			return cfg.GetInt("buy_stamina_times");
		}
	}

	public int max_buy_sp_times
	{
		get
		{
			JsonTree cfg = ConfigManager.GetConfig("vip", vip_level);
			return cfg.GetInt("buy_sp_times");
		}
	}	
	public int max_buy_wml_power_times
	{
		get
		{
			JsonTree cfg = ConfigManager.GetConfig("vip", vip_level);
			return cfg.GetInt("buy_wml_power_times");
		}
	}

	public int buy_sp_times
	{
		get{ return m_psCtrl.GetInt("vip.buy_sp_times"); }
	}
	
	public int max_buy_arena_times
	{
		get
		{
			JsonTree cfg = ConfigManager.GetConfig("vip", vip_level);
			return cfg.GetInt("buy_arena_times");
		}
	}

	public int max_buy_twm_times
	{
		get
		{
			JsonTree cfg = ConfigManager.GetConfig("vip", vip_level);
			return cfg.GetInt("buy_twm_times");
		}
	}

	public int buy_arena_times
	{
		get{ return m_psCtrl.GetInt("vip.buy_arena_times"); }
	}

	public int buy_twm_times
	{
		get{ return m_psCtrl.GetInt("vip.buy_twm_times"); }
	}
	
	public int buy_stamina_times
	{
		get{ return m_psCtrl.GetInt("vip.buy_stamina_times"); }
	}
	
	public int buy_wml_power_times
	{
		get{ return m_psCtrl.GetInt("vip.buy_wml_power_times"); }
	}
	
	public int buy_reset_blood_battle_times
	{
		get { return m_psCtrl.GetInt("vip.buy_reset_blood_battle_times"); }
	}
	
	public int max_reset_mainline_boss_level_times
	{
		get
		{
			JsonTree cfg = ConfigManager.GetConfig("vip", vip_level);
			return cfg.GetInt("reset_mainline_boss_level_times");
		}
	}
	
	public int max_buy_reset_blood_battle_times
	{
		get
		{
			JsonTree cfg = ConfigManager.GetConfig("vip", vip_level);
			return cfg.GetInt("buy_reset_blood_battle_times");
		}
	}
	
	/// <summary>
	/// Returns the buy_resource row for a purchase count, falling back to the nearest lower count
	/// that has a row. For example, with rows up to 5 a count of 7 tries 7, then 6, then returns
	/// row 5. If no row exists all the way down to 0, it returns null.
	/// </summary>
	public JsonTree GetBuyResourceCfg(int times)
	{
		JsonTree cfg = ConfigManager.GetConfig("buy_resource", times);
		while(cfg == null && times > 0)
		{
			--times;
			cfg = ConfigManager.GetConfig("buy_resource", times);
		}
		return cfg;
	}    
	
	public int money 
	{
		get { return m_psCtrl.GetInt("money"); }
	}

	public int stamina
	{
		get { return m_psCtrl.GetInt("stamina"); }
	}

	public int diamond
	{
		get { return m_psCtrl.GetInt("diamond"); }
	}

	/// <summary>
	/// The max values and needExp come from the actor_grow row of the current level, so they follow
	/// the level as soon as it changes.
	/// </summary>
	public int maxStamina
	{
		get { return actorGrowCfg.GetInt("max_stamina"); }
	}

	public int energy
	{
		get { return m_psCtrl.GetInt("energy"); }
	}
	
	public int maxEnergy
	{
		get { return actorGrowCfg.GetInt("max_energy"); }
	}

	//经验相关
	public int needExp
	{
		get {return actorGrowCfg.GetInt("need_exp"); }
	}

	//获取角色等级相关配置
	public JsonTree actorGrowCfg
	{
		get {return ConfigManager.GetConfig("actor_grow", m_psCtrl.GetString("level"));}
	}

	public int maxFriendCount
	{
		get { return actorGrowCfg.GetInt("max_friend");}
	}

	public JsonTree nobiltiy
	{
		get {return GameObjectComponentEx.GetArenaController(gameObject).nobility;}
	}
	public int nobiltiy_level
	{
		get {return nobiltiy.GetInt("nobility");}
	}

	public bool IsStaminaEnough(int needStamina)
	{
		return stamina >= needStamina;
	}

	/// <summary>
	/// Stops with a message once the used count reaches the VIP limit; otherwise it prices the next
	/// purchase from the row for the used count and asks for confirmation before sending the
	/// request.
	/// </summary>
	public void BuyEnergy()
	{
		// 检查购买次数
		if (buy_energy_times >= max_buy_energy_times)
		{
			UIMgr.instance.ShowMessage("s_buy_times_used_up");
			return;
		}
		JsonTree buyCost = this.GetBuyResourceCfg(buy_energy_times);
		int originEnergyAdd = buyCost.GetInt("buy_energy_count");
		// The nation bonus is a fraction of the base amount, e.g. base 120 with energyAddPercent
		// 0.1 gives 12 extra and 132 shown as the total. The cost uses the vip discount, which
		// defaults to 1.0, so a cost of 50 at 0.8 becomes 40.
		int nationEnergyAdd = Convert.ToInt32(m_nationCtrl.energyAddPercent * originEnergyAdd);
		float buyCostDiscount = m_psCtrl.GetFloat("vip.buy_energy_discount", 1.0f);
		int discountedCost = Mathf.RoundToInt(buyCostDiscount * buyCost.GetInt("buy_energy"));
		string msg = string.Format(Localization.Get("s_buy_energy_prompt"),
		                           discountedCost,
		                           (originEnergyAdd + nationEnergyAdd), nationEnergyAdd, buy_energy_times);
		UIMgr.instance.ShowOKCancelMessageBox(msg,
		                                      delegate()
        {
            // The server performs the purchase; on reply the buy_energy event is fired on the
            // global event service for listeners to refresh.
            GlobalManager.requestMgr.Request("/vip/buyEnergy", new JsonTree(), delegate(string url, JsonTree req, string error, JsonTree res)
            {
                GlobalManager.instance.eventService.FireEvent("buy_energy", JsonTree.Empty);
            });
        }, null, m_psCtrl.GetString("slogan.buy_energy_tip"));
    }

    /// <summary>
    /// Mirrors BuyEnergy with stamina keys, the nation stamina bonus and the buy_stamina event.
    /// </summary>
    public void BuyStamina()
    {
        // 检查购买次数
        if (buy_stamina_times >= max_buy_stamina_times)
        {
            UIMgr.instance.ShowMessage("s_buy_times_used_up");
            return;
        }
        JsonTree buyCost = this.GetBuyResourceCfg(buy_stamina_times);
        int originStaminaAdd = buyCost.GetInt("buy_stamina_count");
        int nationStaminaAdd = Convert.ToInt32(m_nationCtrl.staminaAddPercent * originStaminaAdd);
        float buyCostDiscount = m_psCtrl.GetFloat("vip.buy_stamina_discount", 1.0f);
        int discountedCost = Mathf.RoundToInt(buyCostDiscount * buyCost.GetInt("buy_stamina"));
        string msg = string.Format(Localization.Get("s_buy_stamina_prompt"),
                                            discountedCost,
                                            (originStaminaAdd + nationStaminaAdd), nationStaminaAdd, buy_stamina_times);
        UIMgr.instance.ShowOKCancelMessageBox(msg,
                                              delegate()
        {
            GlobalManager.requestMgr.Request("/vip/buyStamina", new JsonTree(), delegate(string url, JsonTree req, string error, JsonTree res)
            {
                GlobalManager.instance.eventService.FireEvent("buy_stamina", JsonTree.Empty);
            });
        }, null, m_psCtrl.GetString("slogan.buy_stamina_tip"));
    }

    public void BuyWmlPower(EventDelegate.Callback cb)
    {
        // 检查购买次数
        if (buy_wml_power_times >= max_buy_wml_power_times)
        {
            UIMgr.instance.ShowMessage("s_buy_times_used_up");
            return;
        }
        JsonTree buyCost = this.GetBuyResourceCfg(buy_wml_power_times);
        // The prompt shows how much wml_power can still be added, the misc maximum minus the
        // current value; cb runs after the server replies.
        int availWmlPower = ConfigManager.misc.GetInt("max_wml_power") - m_psCtrl.GetInt("wml_power");
        string msg = string.Format(Localization.Get("s_buy_wml_prompt"), buyCost.GetInt("buy_wml_power"), availWmlPower, buy_wml_power_times); 
        UIMgr.instance.ShowOKCancelMessageBox(msg, delegate() {
        	GlobalManager.requestMgr.Request("/vip/buyWmlPower", new JsonTree(), delegate(string url, JsonTree req, string error, JsonTree ret)
        	{
        		if(cb != null)	cb();
        	});
        });
    }
	
	public void ShowBuyStaminaMessageBox()
	{
		// Runs BuyStamina only when the button with index 1 is pressed; other buttons do nothing
		// here.
		UIMgr.instance.ShowMessageBox("s_buy_stamina_tip", MessageBoxMode.OK_CANCEL, delegate (JsonTree e)
		                              {
			if (e.GetString("btnIndex") == "1")
			{
				BuyStamina();
			}
		});
	}
	
	/// <summary>
	/// Same check, price and confirm sequence as the other purchases, with cb called after the
	/// server replies.
	/// </summary>
	public void BuyResetBloodBattleTimes(EventDelegate.Callback cb)
	{
		if (buy_reset_blood_battle_times >= max_buy_reset_blood_battle_times)
		{
			UIMgr.instance.ShowMessage("s_buy_times_used_up");
			return;
		}
		JsonTree buyCost = this.GetBuyResourceCfg(buy_reset_blood_battle_times);
		string msg = string.Format(Localization.Get("s_buy_reset_blood_battle_times_prompt"),
		                           buyCost.GetInt("buy_reset_blood_battle"), buy_reset_blood_battle_times);
		UIMgr.instance.ShowOKCancelMessageBox(msg,
	                                      delegate()
	      {
	          GlobalManager.requestMgr.Request("/vip/buyResetBloodBattleTimes",
		                                           new JsonTree(),
		                                           delegate(string url, JsonTree req, string error, JsonTree res)
		     {
					if(cb != null)
						cb();
		     });
	     });
	}

	private int __CalulateBuyMoneyCount() 
	{
		// 计算公式：	m = k1 * (1 + l/k2) * (1 + t/k3)
		// 角色等级l，原始金钱k1，购买次数t，由系数k2,k3调节增长速度。
		JsonTree formula = ConfigManager.formula;
		// Example: factor_1 1000, level 10, factor_2 20, 2 purchases used and factor_3 4 give 1000
		// * 1.5 * 1.5 = 2250. The divisors are floats, so level and count are not truncated by
		// integer division.
		float   moneyCount = formula.GetFloat("buy_money_factor_1")
									* (1.0f + level / formula.GetFloat("buy_money_factor_2"))
									* (1.0f + buy_money_times / formula.GetFloat("buy_money_factor_3"));
		return Convert.ToInt32(moneyCount);
	}
	/// <summary>
	/// Base amount plus the nation bonus, e.g. 2250 with moneyAddPercent 0.2 gives 450 more and
	/// 2700 in total; GetNationAddMoneyCount returns the same 450 on its own, so the two stay
	/// consistent.
	/// </summary>
	public int CalulateBuyMoneyCount() 
	{
		// 金钱计算公式: 金钱数（加成后）= 原始金钱数 + X（原始金钱数 * 加成比例）
		int moneyCount = __CalulateBuyMoneyCount();
		int moneyAdd = Convert.ToInt32(m_nationCtrl.moneyAddPercent * moneyCount);
		return moneyCount + moneyAdd;
	}

    public int GetNationAddMoneyCount()
    {
        int moneyCount = __CalulateBuyMoneyCount();
        int moneyAdd = Convert.ToInt32(m_nationCtrl.moneyAddPercent * moneyCount);
        return moneyAdd;
    }

    public void ExecuteAction(JsonTree action)
	{
		StartCoroutine(ExecuteActionAsync(action));
	}

	/// <summary>
	/// An open_ui value takes precedence over cmd, and an empty or unknown cmd does nothing. The
	/// buy cases call the dialog methods directly instead of waiting on them, since those only open
	/// a confirmation box.
	/// </summary>
	public IEnumerator ExecuteActionAsync(JsonTree action)
	{
        string open_ui = action.GetString("open_ui");
		if (!string.IsNullOrEmpty(open_ui))
		{
			yield return StartCoroutine(UIMgr.instance.ShowUIAsync(open_ui, action, false));
		}
		else
		{
            string cmd = action.GetString("cmd");
			if (!string.IsNullOrEmpty(cmd))
			{
				switch (cmd)
				{
                    case "explore":
					yield return StartCoroutine(GlobalManager.main_actor.GetExploreController().EnterExploreAsync()); 
					break;

					case "shop":
                    yield return StartCoroutine(UIShop.ShowShopAsync(action.GetString("param_1"))); 
					break;

					case "level":
                    yield return StartCoroutine(GlobalManager.main_actor.GetMainlineController().ShowLevelUIAsync(action.GetString("param_1"), false)); 
					break;

                    case "buy_stamina":
                    GlobalManager.main_actor.GetMainActorController().BuyStamina();
					break;

					case "buy_energy":
					GlobalManager.main_actor.GetMainActorController().BuyEnergy();
                    break;
				}
			}
		}
	}

	// 获得自己的战斗力
	public int GetTeamCombatPower()
	{
		// Sums HeroController.GetCombatPower over every hero the hero controller enumerates; with
		// no heroes the result is 0.
		int curCombatPower = 0;
		IEnumerator enumerator =  m_heroCtrl.GetEnumerator();
		while(enumerator.MoveNext())
		{
			JsonTree heroJson = (JsonTree)enumerator.Current;
			curCombatPower += HeroController.GetCombatPower(heroJson);
		}
		return curCombatPower;
	}
}

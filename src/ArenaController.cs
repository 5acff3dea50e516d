/*
 * Runs the main player's arena mode on top of the actor's property tree. Read-only properties read
 * arena.* values and rows of the nobility config, and the server methods send requests whose
 * replies drive the next step. A combat runs in three steps: StartCombat builds an opponent actor
 * and asks the server to start, OnStartCombatReturn launches the battle, and OnArenaOver reports
 * the result and shows rewards. The matched opponent list is rebuilt on start, after matching and
 * after each successful combat report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArenaController : XActorBehaviour {
    const string MP_SPAWN_POINT = "HeroSpawnPoint";
    const string OPP_SPAWN_POINT = "OpponentSpawnPoint";

    FormationController m_formationCtrl;
    PropController m_psCtrl;
    HeroController m_heroCtrl;
    /// <summary>
    /// Opponent actor of the current combat. Each StartCombat replaces it, and its uid is read
    /// again when the combat ends.
    /// </summary>
    GameObject m_opponentActor;
    /// <summary>
    /// GetMatchedActors returns this same list, and UpdateMatchedOpponents clears and refills it in
    /// place, so callers holding it see the change.
    /// </summary>
    List<JsonTree> m_matched = new List<JsonTree>();

    public ArenaController(){
    }

    protected override void OnStart() {
        base.OnStart();

        m_formationCtrl = this.gameObject.GetComponent<FormationController>();
        m_psCtrl = this.gameObject.GetPropController();
        m_heroCtrl = this.gameObject.GetHeroController();

        // A change of arena.nobility shows the level-up window through DelayCall rather than
        // directly inside the property listener.
        this.gameObject.GetPropController().SetPropertyChangeEventListener("arena.nobility", this, delegate(XEvent ev1) {
            DelayCall(1, delegate(XEvent ev2) {
                UINobilityLevelup.Show();
            });
        });

        UpdateMatchedOpponents();
    }

    public JsonTree team {
        get {
            return m_psCtrl.GetSubJsonTree("arena.team");
        }
    }

    /// <summary>
    /// Main-player heroes revive at the hero spawn point and all other heroes at the opponent spawn
    /// point.
    /// </summary>
    void OnRequestLive(XEvent e){
         GameObject go = e.ps.GetObject("gameObject") as GameObject;
        if(go.IsMainPlayerHero()){
            Relive(go, MP_SPAWN_POINT);
        }else{
            Relive(go, OPP_SPAWN_POINT);
        }
    }

    void Relive(GameObject go, string sp){
        // GameObject.Find returns null when no active object has this name. The result is passed
        // to the Relive state as relive_sp.
        GameObject sp_go = GameObject.Find(sp);
        go.GetBehaviorController().GotoState("Relive", JsonTree.Create("relive_sp", sp_go));
    }

    //巅峰种子数
    public JsonTree nobility {
        get {
            return ConfigManager.GetConfig("nobility", m_psCtrl.GetString("arena.nobility"));
        }
    }

    //下个种子级数
    public JsonTree next_nobility{
        get{
            // Returns null once the level reaches misc.max_nobility, otherwise the row for the
            // next level: level 4 with a max of 10 gives row 5.
            int n = m_psCtrl.GetInt("arena.nobility");
            if(n >= ConfigManager.GetConfig("misc").GetInt("max_nobility")){
                return null;
            }else{
                n += 1;
                return ConfigManager.GetConfig("nobility", n);
            }
        }
    }
    //最大挑战场数
    public int max_challenge_times {
        get {
            return nobility.GetInt("max_challenge_times");
        }
    }
    //剩余挑战场数
    public int challenge_times {
        get {
            return m_psCtrl.GetInt("arena.challenge_times");
        }
    }
    //最大匹配次数
    public int max_match_times {
        get {
            return ConfigManager.misc.GetInt("max_match_times");
        }
    }
    //剩余匹配次数
    public int match_times {
        get {
            return m_psCtrl.GetInt("arena.match_times");
        }
    }
    //本服排名
    public int rank {
        get {
            return m_psCtrl.GetInt("arena.rank");
        }
    }
    //本周获得星数
    public int stars_weekly {
        get {
            return m_psCtrl.GetInt("arena.stars_weekly");
        }
    }

    //获取当前排名
    public string rank_desc {
        get {
            if (m_psCtrl.GetInt("arena.rank") != (int)ARENA_RANK.NOT_RANKED) {
                int sizeRank = m_psCtrl.GetInt("arena.rank_size");
                int myRank = m_psCtrl.GetInt("arena.rank");
                // Share of ranked players this one is ahead of, using integer division: rank 50
                // out of 200 gives 100 * 150 / 200 = 75.
                int percentageSurpass = (100 * (sizeRank - myRank)) / sizeRank;
                return string.Format(Localization.Get("s_arena_rank_desc_have_rank"), percentageSurpass).ToString();

            }
            return Localization.Get("s_arena_rank_desc_no_rank");
        }
    }

    //////////////SERVER METHODS//////////////
    public void StartCombat(JsonTree opponent) {
        // With no challenges left or no team heroes, a message is shown and nothing is sent.
        if (this.challenge_times <= 0) {
            UIMgr.instance.ShowMessage("s_arena_no_challenge_times");
            return;
        }
        if (this.team.Count < 1) {
            UIMgr.instance.ShowMessage("s_no_enough_team_hero");
            return;
        }
        // Only one opponent actor exists at a time, so the previous one is destroyed first.
        if (m_opponentActor) {
            Destroy(m_opponentActor);
        }

        m_opponentActor = ObjectBuilder.CreateEmptyActor(ACTOR_LIFE.DONT_DELETE, opponent);

        JsonTree req = JsonTree.Create("opponent_uid", m_opponentActor.GetPropController().GetString("uid")); // uid not include in opponent json
        GlobalManager.requestMgr.Request("arena/startCombat", req, OnStartCombatReturn);
    }
    /// <summary>
    /// Starts the battle with this player as a_player, the opponent actor as b_player and
    /// OnArenaOver as the on_over handler.
    /// </summary>
    void OnStartCombatReturn(string url, JsonTree req, string error, JsonTree msg) {
        GlobalManager.instance.StartBattle("arena", JsonTree.Create(
            "a_player", this.gameObject,
            "b_player", m_opponentActor,
            "max_battle_time", ConfigManager.misc.GetInt("arena_max_battle_time"),
            "on_over", new XEventHandler(this.OnArenaOver)
            ));
    }

    /// <summary>
    /// Sends the whole team as uids mapped to empty subtrees. cb runs when the request returns,
    /// whatever the error value.
    /// </summary>
    public void UpdateTeamConfig(List<string> hero_uids, EventDelegate.Callback cb) {
        var hs = new JsonTree();
        foreach(var h in hero_uids)
            hs.SetSubJsonTree(h, new JsonTree());
        GlobalManager.requestMgr.Request(
            "arena/updateTeam", 
            JsonTree.Create("team", hs), 
            delegate(string url, JsonTree req, string error, JsonTree res) {
                if (cb != null) {
                    cb();
                }
            }
        );
    }

    public void AddHeroToTeam(JsonTree hero, EventDelegate.Callback cb) {
        // If the hero is already in the team or the team is full, nothing is sent and cb is not
        // called.
        if (IsInTeam(hero)) {
            return;
        }
        if (team.Count >= ConfigManager.GetConfig("misc").GetInt("max_team_hero_count")) {
            return;
        }
        List<string> heros = team.Keys.ToList();
        heros.Add(hero.GetString("uid"));
        UpdateTeamConfig(heros, cb);
    }

    public void RemoveHeroFromTeam(JsonTree hero, EventDelegate.Callback cb) {
        if (IsInTeam(hero) == false) {
            return;
        }
        List<string> heros = team.Keys.ToList();
        heros.Remove(hero.GetString("uid"));
        UpdateTeamConfig(heros, cb);
    }

    /// <summary>
    /// Sends an empty seq when misc.close_combat_verify is set, otherwise the combat sequence
    /// recorded by CombatVerifyMgr.
    /// </summary>
    void OnArenaOver(XEvent ev) {
        // record combat sequence
        List<JsonTree> seq = ConfigManager.misc.GetBool("close_combat_verify") ? new List<JsonTree>() : CombatVerifyMgr.instance.GetCombatSequence();
        
        // winner
        GameObject winner = ev.ps.GetObject("winner") as GameObject;
        // No winner, or any winner other than this player's own object, counts as fail.
        string result = (this.gameObject == winner) ? "success" : "fail";
        
        var last_nob = nobility;
        
        GlobalManager.requestMgr.Request(
            "arena/endCombat", 
            JsonTree.Create(
            "result", result, 
            "seed", GlobalManager.instance.currentBattleState.combatSeed,
            "opponent_uid", m_opponentActor.GetPropController().GetString("uid"),
            "seq", seq), 
            delegate(string url, JsonTree req, string err, JsonTree res) {
            // An error reply or a repeat_request reply sends the player back to the city without
            // rewards. Only a clean reply refreshes the opponents and opens ArenaRewardUI.
            if(err != "ok"){
                UIMgr.instance.ShowOKMessageBox(err, ()=>{
                    CityMgr.instance.EnterCity();
                });
                return;
            }
            if(res.GetBool("repeat_request")){
                CityMgr.instance.EnterCity();
                return;
            }
            UpdateMatchedOpponents();
            UIMgr.instance.ShowUI("ArenaRewardUI", res);
        }, true, true);
    }

    public List<JsonTree> GetTeamHeros() {
        var heros = new List<JsonTree>();
        var team = m_psCtrl.GetSubJsonTree("arena.team");
        if(team == null) return heros;
        var hCtrl = this.gameObject.GetHeroController();
        foreach(var hero in team) // exist uids
            heros.Add(hCtrl.GetHeroByUID(hero.Key));
        // Orders heroes by ascending line-up type. List.Sort is not stable, so heroes of equal
        // type may come back in any order.
        heros.Sort((JsonTree e1, JsonTree e2) => {
            var type1 = HeroController.GetHeroLineUpType(e1);
            var type2 = HeroController.GetHeroLineUpType(e2);
            return type1.CompareTo(type2);
        });
        return heros;
    }

    public void MatchOpponents(EventDelegate.Callback cb) {
        // The opponents are rebuilt after the reply whether or not it reports an error, then cb
        // runs if given.
        GlobalManager.requestMgr.Request("/arena/matchOpponents", JsonTree.Create(), delegate(string url, JsonTree req, string error, JsonTree res) {
            UpdateMatchedOpponents();
            if (cb != null) cb();
        });
    }

    /////////////////////////////////////////
    void UpdateMatchedOpponents() {
        // Clearing first stops repeated calls from piling up entries. Without an
        // arena.match.opponents subtree the list stays empty.
        DestroyMatchedActors();

        JsonTree opponents = gameObject.GetPropController().GetSubJsonTree("arena.match.opponents");
        if (opponents == null) return;
        foreach(var a1 in opponents){
            JsonTree json = a1.Value as JsonTree;
            m_matched.Add(json);
        }
    }
    public List<JsonTree> GetMatchedActors() {
        return m_matched;
    }
    void DestroyMatchedActors() {
        m_matched.Clear();
    }

    public JsonTree GetArenaInfo() {
        var a = this.gameObject.GetPropController().GetSubJsonTree("arena");
        // Attaches the nobility config row for the current level as the prototype of the arena
        // subtree, and getConsecWinThreshold and GetHeroCD read the tree built this way.
        a.prototype = ConfigManager.GetConfig("nobility", a.GetString("nobility"));
        return a;
    }

    /// <summary>
    /// Reads reward_consec_wins_stars as pairs of wins threshold and stars. threshold ends as the
    /// first threshold above consec_win, or the last threshold if all are reached. reward_stars is
    /// the stars of the highest threshold reached, or 0 if none is reached. Example: with
    /// [3,1,5,2,10,5] and consec_win 6, thresholds 3 and 5 are reached and 10 is not, giving
    /// threshold 10 and reward_stars 2. An empty list gives 0 and 0, and an unpaired last value is
    /// skipped.
    /// </summary>
    public void getConsecWinThreshold(int consec_win, out int threshold, out int reward_stars) {
        JsonTree di = GetArenaInfo();
        List<int> diList = di.GetIntList("reward_consec_wins_stars");
        threshold = 0;
        reward_stars = 0;
        for(int i = 0; i < diList.Count - 1; i += 2) {
            if (consec_win < diList[i]) {
                threshold = diList[i];
                break;
            } else {
                threshold = diList[i];
                reward_stars = diList[i + 1];
            }
        }
    }

    public bool IsInTeam(JsonTree hero) {
        JsonTree hs = m_psCtrl.GetSubJsonTree("arena.team");
        foreach (var h in hs) {
            if (h.Key == hero.GetString("uid")) {
                return true;
            }
        }
        return false;
    }

    public int GetTeamCombatPower() {
        List<JsonTree> heros = GetTeamHeros();
        int power = 0;
        foreach(var hero in heros){
            power += HeroController.GetCombatPower(hero);
        }
        return power;
    }

    /// <summary>
    /// Returns whole seconds until the hero's next_restore_time in hero_cd, measured against server
    /// UTC time, and 0 when the hero has no entry or the time has passed. A restore time of
    /// 12:00:30 with now at 12:00:00 gives 30.
    /// </summary>
    public int GetHeroCD(JsonTree hero) {

        JsonTree config = GetArenaInfo();
        JsonTree cd_cfg = config.GetSubJsonTree("hero_cd");
        JsonTree hero_cfg = cd_cfg.GetSubJsonTree(hero.GetString("uid"));
        if (hero_cfg == null) return 0;

        DateTime time = hero_cfg.GetTime("next_restore_time");
        DateTime now = GlobalManager.serverUTCTime;

        if (now > time) return 0;
        else return (int)(time - now).TotalSeconds;
    }

    public void BuyChallengeTimes() {
        MainActorController mAC = GlobalManager.main_actor.GetMainActorController();

        //如果今日已经购买的此项资源次数等于用户vip等级允许的此项购买的最大次数，则提示次数已用完
        if (mAC.buy_arena_times >= mAC.max_buy_arena_times) {
            UIMgr.instance.ShowMessage("s_buy_times_used_up");
            return;
        }
        // The price row is chosen by how many purchases have already been made, and the prompt
        // shows two values from that row plus the count.
        JsonTree buyCfg = mAC.GetBuyResourceCfg( mAC.buy_arena_times );

        string msg = string.Format (Localization.Get ("s_buy_arena_prompt"),
                                    buyCfg.GetInt("buy_arena_times"),
                                    buyCfg.GetInt("buy_arena_times_count"),
                                    mAC.buy_arena_times
        ).ToString ();
        
        // The purchase is sent only on OK, and its reply tells ArenaUI to refresh.
        UIMgr.instance.ShowOKCancelMessageBox(msg, delegate() {
            GlobalManager.requestMgr.Request("/vip/buyArenaChallengeTimes", new JsonTree(), delegate(string url, JsonTree req, string error, JsonTree res) {
                UIMgr.instance.OnEvent("ArenaUI", "UpdateUI", null);
            });
        }, delegate() {
        });
    }

    //获取称号
    public static string GetNobilityName(int n) {
        return Localization.Get(ConfigManager.GetConfig("nobility", n).GetString("name"));
    }
    public bool IsOpen(){
        return this.gameObject.GetFeatureController().IsFeatureOpen("ArenaUI");
    }

    /// <summary>
    /// Editor context-menu entry that runs Test as a coroutine.
    /// </summary>
    [ContextMenu("Test")]
    void __Test() {
        this.StartCoroutine(Test());
    }

    public override System.Collections.IEnumerator Test() {
        yield return this.StartCoroutine(CheckScript());        
    }

    /// <summary>
    /// Checks each nobility row. reward_consec_wins_stars, which getConsecWinThreshold reads in
    /// pairs, and reward_items must have even lengths, and every row except NOBILITY_LONE_WOLF
    /// needs a daily_mail_id.
    /// </summary>
    IEnumerator CheckScript() {
        // 种子数配置
        JsonTree cfg = ConfigManager.GetConfig("nobility");
        foreach(var o in cfg) {
            JsonTree n_cfg = o.Value as JsonTree;

            // 奖励星数配置检测
            GlobalManager.Assert(n_cfg.GetIntList("reward_consec_wins_stars").Count % 2 == 0);

            // 奖励物品检测
            GlobalManager.Assert(n_cfg.GetStringList("reward_items").Count % 2 == 0);

            // 奖励邮件检测
            if (n_cfg.GetInt("nobility") != (int)ARENA_TITLE.NOBILITY_LONE_WOLF) {
                GlobalManager.Assert(!string.IsNullOrEmpty(n_cfg.GetString("daily_mail_id")));
            }
        }

        yield break;
    }
}

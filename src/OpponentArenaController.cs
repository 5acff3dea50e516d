/*
 * Reads an opponent actor's arena data from its property tree. Each defense-team uid is resolved
 * to a hero tree that is given its object config row as prototype, and the team's combat power is
 * summed through HeroController.
 */
using System.Collections.Generic;

public class OpponentArenaController : XSmartBehaviour {

    public OpponentArenaController(){
    }

    protected override void OnStart() {
        base.OnStart();
    }

    public List<JsonTree> GetTeamHeros() {
        var heros = new List<JsonTree>();
        var team = this.gameObject.GetPropController().GetSubJsonTree("arena.defense_team");
        if(team == null) return heros;
        foreach(var hero in team) // exist uids
            heros.Add(GetHero(hero.Key));
        return heros;
    }
    //巅峰种子数
    public JsonTree nobility{
        get{
            return ConfigManager.GetConfig("nobility", this.gameObject.GetPropController().GetString("arena.nobility"));
        }
    }

    public JsonTree GetHero(string uid) {
        var hero = this.gameObject.GetPropController().GetSubJsonTree("hero."+uid);
        // The prototype is set only when the hero tree has none, so the config is looked up once
        // per hero tree.
        if(hero.prototype == null) hero.prototype = ConfigManager.GetConfig("object", hero.GetString("id"));
        return hero;
    }

    public int GetTeamCombatPower() {
        List<JsonTree> heros = GetTeamHeros();
        return HeroController.GetTeamCombatPower(heros);
    }
}

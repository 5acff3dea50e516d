/*
 * Replays a recorded battle. It builds the two actors from the report, starts the battle with the
 * report's seed and a callback, then returns to the city and destroys the actors when the battle
 * ends. A single shared instance holds the current pair.
 */
using UnityEngine;

public class PlaybackMgr
{
    GameObject m_aplayer;
    GameObject m_bplayer;

    static PlaybackMgr _instance = new PlaybackMgr();
    public static PlaybackMgr instance
    {
        get { return _instance; }
    }

    public void StartPlayback(string type, JsonTree report)
    {
        // Destroys any actors left from a previous replay before new ones are created.
        ClearResource();

        JsonTree aplayer = report.GetSubJsonTree("a_player");
        JsonTree bplayer = report.GetSubJsonTree("b_player");

        // Each side is built from its own sub-tree of the report.
        m_aplayer = ObjectBuilder.CreateEmptyActor(ACTOR_LIFE.DONT_DELETE, aplayer);
        m_bplayer = ObjectBuilder.CreateEmptyActor(ACTOR_LIFE.DONT_DELETE, bplayer);

        GlobalManager.instance.StartBattle(type, JsonTree.Create("a_player", m_aplayer, "b_player", m_bplayer, "on_over", new XEventHandler(OnPlaybackOver), "seed", (uint)report.GetInt("seed")));
    }

    void OnPlaybackOver(XEvent ev)
    {
        GameObject player = ev.ps.GetObject("winner") as GameObject;

        CityMgr.instance.EnterCity();
        ClearResource();
    }

    void ClearResource()
    {
        // Unity's bool conversion is false for a destroyed or unset object, so repeated calls are
        // harmless.
        if (m_aplayer)
        {
            Object.Destroy(m_aplayer);
        }

        if (m_bplayer)
        {
            Object.Destroy(m_bplayer);
        }
    }
}

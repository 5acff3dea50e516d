/*
 * Shows a modal list of servers with ping and a latency grade, and reports the player's choice
 * through a callback. Show packs the region list and callback into the event parameters, and
 * OnShow unpacks them. OnShow then restores the last choice by matching the name saved in
 * PlayerPrefs under "cur_region_server". UpdateUI runs again every frame from Update, so changing
 * ping values and the selection highlight keep refreshing while the screen is open. Tapping a row
 * stores it in the static selected field and in PlayerPrefs; the select button calls the callback
 * only once a region is chosen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIRegionSelect : XUI 
{
    private List<JsonTree> m_region_list;
    private EventDelegate.Callback m_cb;
    /// <summary>
    /// Static so other code can read the chosen region after the callback runs; it is reset to null
    /// on each show.
    /// </summary>
    public static JsonTree selected;

    private UIRegionSelect()
    {
        modal = XUI.MODAL_TYPE.MODAL_WITH_DARK;
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow( XEvent e )
    {
        base.OnShow(e);
        this.m_region_list = e.ps.GetObject("region_list") as List<JsonTree>;
        this.m_cb = e.ps.GetObject("cb") as EventDelegate.Callback;
        // Clearing first means a saved name that matches no listed region leaves nothing selected.
        UIRegionSelect.selected = null; 

        foreach( JsonTree region in this.m_region_list )
        {
            if( PlayerPrefs.GetString("cur_region_server") == region.GetString("name") )
            {
                UIRegionSelect.selected = region;
                break;
            }
        }

        this.UpdateUI();
    }

    private void Update()
    {
        // Rebuilding every frame keeps the ping labels and highlight current as region entries
        // change.
        this.UpdateUI();
    }

    private void UpdateUI()
    {
        try
        {
            XList region_list = this.xWidget<XList>("region_list");
            region_list.Resize( this.m_region_list.Count );

            for( int i = 0; i < region_list.count; i++ )
            {
                UIWidget wobj = region_list[i];
                JsonTree region = this.m_region_list[i];
                wobj.GetWidget<UILabel>("name").SetTextKey( region.GetString("name") );

                int ping_val = region.GetInt("ping_val");
                string ping_val_text = string.Empty;

                // A negative ping_val shows "---" and grades as slow; 0 and above show as, for
                // example, " 120 ms".
                if( ping_val >= 0 )
                {
                    ping_val_text = string.Format( " {0} ms", ping_val).ToString();
                }
                else
                {
                    ping_val_text = "---";
                }

                wobj.GetWidget<UILabel>("ping_val").text = ping_val_text;

                string ping_grade = string.Empty;
                string ping_sprite = string.Empty;
                UILabel pe = wobj.GetWidget<UILabel>("ping_grade");

                if( ping_val < 0 )
                {
                    ping_grade = "s_ping_slow";
                    ping_sprite = "icon_latency_3";
                    pe.color = Color.red;
                }
                else if( ping_val < 2000 )
                {
                    ping_grade = "s_ping_fast";
                    pe.SetTextKey( ping_grade );
                    pe.color = Color.green;
                    ping_sprite = "icon_latency_1";
                }
                else if( ping_val < 5000 )
                {
                    ping_grade = "s_ping_normal";
                    ping_sprite = "icon_latency_2";
                    pe.color = Color.yellow;
                }
                else
                {
                    ping_grade = "s_ping_slow";
                    ping_sprite = "icon_latency_3";
                    pe.color = Color.red;
                }

                wobj.GetWidget<UILabel>("ping_grade").SetTextKey( ping_grade );
                wobj.GetWidget<UISprite>("icon_latency").spriteName = ping_sprite;

                // Selection is compared by reference, so only the JsonTree instances in
                // m_region_list can match.
                if( UIRegionSelect.selected == region )
                {
                    wobj.gameObject.FindSubObject("selected").SetActive(true);
                }
                else
                {
                    wobj.gameObject.FindSubObject("selected").SetActive(false);
                }

                NGUIEx.SetListener( wobj.GetComponent<UIButton>(), delegate{
                    UIRegionSelect.selected = region;
                    // The name is saved at once, so the choice persists for the next show even if
                    // select is never pressed.
                    PlayerPrefs.SetString("cur_region_server",region.GetString("name"));
                });
            }

            NGUIEx.SetListener( this.xButton("select"), delegate
            {
                if(UIRegionSelect.selected == null)
                {
                    UIMgr.instance.ShowMessage("s_select_region_first");
                    return;
                }

                this.m_cb();
            });
        }
        catch(Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public static void Show( List<JsonTree> region_list, EventDelegate.Callback cb )
    {
        // The keys region_list and cb must match those OnShow reads back through e.ps.GetObject.
        UIMgr.instance.ShowUI("RegionSelectUI",JsonTree.Create("region_list",region_list,"cb",cb));
    }
}

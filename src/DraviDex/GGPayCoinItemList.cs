/*
 * Builds one pref instance for each price-plan entry as children of this transform and fills it
 * through GGPayItem.Init. Portrait uses a single column with rows 0.8 apart. Landscape uses two
 * columns at x −2 and +2, rows 0.6 apart and items scaled to 0.75. Background stripes alternate by
 * row. Existing children are not removed first, so each call adds a further set of items.
 */
using UnityEngine;

namespace DraviDex
{
    public class GGPayCoinItemList : MonoBehaviour
    {
        public GameObject pref;

        private float item_height = 0.8f;
       
        public void Generate(JSONArray list)
        {
            if (ViewController.isPortrait() )
            {
                for (int i = 0; i < list.Count; i++ )
                {
                    GameObject g = Instantiate(pref) as GameObject;
                    g.transform.parent = transform;
                    g.transform.localPosition = Vector3.down * i * item_height;


                    GG.SetLayerRecursively(g, GG.layer);

                    // Every odd item hides its background, which stripes the column.
                    if (i % 2 == 1)
                    {
                        g.GetComponent<GGPayItem>().bg.SetActive(false);
                    }
                    g.GetComponent<GGPayItem>().Init(
                        string.Empty + (int)list[i]["amount"].AsDouble,
                        list[i]["currency"],
                        string.Empty + (int)list[i]["game_money_amount"].AsDouble,
                        list[i]["game_currency"]);
                }
            }
            else
            {
                // This overwrites the field, so the 0.6 spacing persists for later calls.
                item_height = 0.6f;

                float x_scale = 2f;

                for (int i = 0; i < list.Count; i++)
                {
                    GameObject g = Instantiate(pref) as GameObject;
                    g.transform.parent = transform;
                    g.transform.localScale = Vector3.one * 0.75f;
                    // Integer division pairs the items into rows: i = 5 gives row 2 at y −1.2, and
                    // being odd it moves to the right column at x +2.
                    g.transform.localPosition = Vector3.down * (i/2) * item_height;

                    GG.SetLayerRecursively(g, GG.layer);

                    // Striping follows the row rather than the item, so both items of a row share
                    // a background state.
                    if ((i/2) % 2 == 1)
                    {
                        g.GetComponent<GGPayItem>().bg.SetActive(false);
                    }

                    if (i % 2 == 1)
                    {
                        g.transform.localPosition += Vector3.right * x_scale;
                    }
                    else
                    {
                        g.transform.localPosition -= Vector3.right * x_scale;
                    }


                    g.GetComponent<GGPayItem>().Init(
                        string.Empty + (int)list[i]["amount"].AsDouble,
                        list[i]["currency"],
                        string.Empty + (int)list[i]["game_money_amount"].AsDouble,
                        list[i]["game_currency"]);
                }

            }
        }


    
    }
}

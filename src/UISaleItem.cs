/// <summary>
/// Shows a dark modal dialog for one item, which arrives as the show event's JsonTree, and lets the
/// player pick a count and then sell, use, decompose or open it. ShowSaleItemUI opens the dialog.
/// OnShow stores the item and the main actor's item controller, then UpdateUI fills the header, the
/// captions and the price panels. The SaleBtn listener is registered once in OnStart and reads the
/// stored item when it is clicked. It sends the chosen count to the controller and closes the
/// dialog in the reply callback. Clicking the screen also closes it.
/// </summary>
public class UISaleItem : XUI
{
    JsonTree m_item;
    ItemController m_itemCtrl;

    private UISaleItem()
    {
        modal = MODAL_TYPE.MODAL_WITH_DARK;
    }

    protected override void OnStart()
    {
        base.OnStart();

        xButton("SaleBtn").SetListener(delegate
        {

            // The type and sub type are read at click time, so the listener always acts on the
            // item from the most recent OnShow, not on the one shown when it was registered.
            ITEM_TYPE itemType = m_item.GetEnum<ITEM_TYPE>("type");
            string item_sub_type = m_item.GetString("sub_type");

            XSelectNumWidget xSelectNumWidget = xWidget<XSelectNumWidget>("SelectNum");
            // Only consumables with sub type "2" go through OpenRandomBox. Every other item,
            // including the ones captioned as use or decompose, is sent to SaleItem with the
            // selected count.
            if (itemType == ITEM_TYPE.CONSUMABLE && item_sub_type == "2")
            {
                m_itemCtrl.OpenRandomBox(m_item.GetString("id"), xSelectNumWidget.GetNum(), delegate(JsonTree retmsg)
                {
                    // The reward reply is passed on to the floating reward tip, anchored at the
                    // zero vector, before the dialog closes.
                    UIFlowTip.FlowGetRewards(UnityEngine.Vector3.zero, retmsg);
                    CloseUI();
                });
            }
            else
            {
                m_itemCtrl.SaleItem(m_item.GetString("id"), xSelectNumWidget.GetNum(), delegate
                {
                    CloseUI();
                });
            }

        });
    }

    protected override void OnShow(XEvent e)
    {
        base.OnShow(e);

        // The controller must be assigned before UpdateUI runs, because both the header and the
        // count selector query it for the owned count of this item id.
        m_itemCtrl = GlobalManager.main_actor.GetItemController();
        m_item = e.ps;

        UpdateUI();
    }



    void UpdateUI()
    {
        UpdateHeader();
        UpdateTitleDesc();
        UpdateContent();
    }

    void UpdateHeader()
    {
        xLabel("EquipName").SetTextKey(m_item.GetString("name"));
        xLabel("ItemCount").text = string.Format(Localization.Get("s_has_item_count"),
            m_itemCtrl.GetItemCount(m_item.GetString("id")));

        xWidget<XViewBox>("Header").SetItem(m_item);
    }

    void UpdateTitleDesc()
    {
        UILabel xSinglePriceTitle = gameObject.GetWidget<UILabel>("SinglePriceTitle");
        UILabel xSelectCountTitle = gameObject.GetWidget<UILabel>("SelectCountTitle");
        UILabel xSaleBtn = gameObject.GetWidget<UILabel>("SaleBtn");
        UILabel xTotalPriceTitle = gameObject.GetWidget<UILabel>("TotalPriceTitle");

        ITEM_TYPE itemType = m_item.GetEnum<ITEM_TYPE>("type");
        string item_sub_type = m_item.GetString("sub_type");
        // The branches are checked in order, so sub type "2" wins over the general consumable
        // case. A consumable with sub type "1", or an equip below quality 3, falls through to the
        // plain selling captions.
        if (itemType == ITEM_TYPE.CONSUMABLE && item_sub_type == "2")
        {
            xSinglePriceTitle.SetTextKey("s_use_single_random_can_get");
            xSelectCountTitle.SetTextKey("s_select_use_count");
            xSaleBtn.SetTextKey("s_make_sure_use");
            xTotalPriceTitle.SetTextKey("s_use_single_random_can_get");
        }
        else if (itemType == ITEM_TYPE.CONSUMABLE && item_sub_type != "1")
        {
            xSinglePriceTitle.SetTextKey("s_use_single_can_get");
            xSelectCountTitle.SetTextKey("s_select_use_count");
            xSaleBtn.SetTextKey("s_make_sure_use");
            xTotalPriceTitle.SetTextKey("s_can_get");
        }
        else if (itemType == ITEM_TYPE.EQUIP && m_item.GetInt("quality") >= 3)
        {
            xSinglePriceTitle.SetTextKey("s_decompose_can_get");
            xSelectCountTitle.SetTextKey("s_select_decompose_count");
            xSaleBtn.SetTextKey("s_make_sure_decompose");
            xTotalPriceTitle.SetTextKey("s_can_get");
        }
        else
        {
            xSinglePriceTitle.SetTextKey("s_selling_price");
            xSelectCountTitle.SetTextKey("s_select_sale_count");
            xSaleBtn.SetTextKey("s_make_sure_sale");
            xTotalPriceTitle.SetTextKey("s_can_get");
        }
    }

    void UpdateContent()
    {
        UnityEngine.GameObject xPriceObj = GameObjectEx.FindSubObjectRecursive(gameObject, "Price");
        // The unit price panel is hidden entirely when the item's can_sale flag is false.
        if (m_item.GetBool("can_sale"))
        {
            xPriceObj.SetActive(true);
            xPriceObj.GetComponent<XItemPricePanel>().SetPrice(m_item);
        }
        else
        {
            xPriceObj.SetActive(false);
        }

        UnityEngine.GameObject xCurPriceObj = GameObjectEx.FindSubObjectRecursive(gameObject, "CurPrice");
        XSelectNumWidget xSelectNumWidget = this.xWidget<XSelectNumWidget>("SelectNum");
        // The selector ranges from 1 to the owned count. Each change reports the new number under
        // "num", and the current price panel is repriced for that count.
        xSelectNumWidget.SetSelectNumWidget(1, m_itemCtrl.GetItemCount(m_item.GetString("id")), delegate(JsonTree retmsg)
        {
            int selectNum = retmsg.GetInt("num");
            xCurPriceObj.GetComponent<XItemPricePanel>().SetPrice(m_item, selectNum);
        });
    }

    static public void ShowSaleItemUI(JsonTree item)
    {
        UIMgr.instance.ShowUI("SaleItemUI", item);
    }

    protected override void OnClickScreen()
    {
        base.OnClickScreen();
        CloseUI();
    }
}

/*
 * Shows a modal dialog for entering a redeem code. The redeem button, wired once in OnStart,
 * ignores an empty code and otherwise posts it to /activity/redeem. The response callback closes
 * the dialog and shows the rewards subtree from the response.
 */
using UnityEngine;

public class UIRedeem : XUI
{
    private UIRedeem()
    {
        modal = XUI.MODAL_TYPE.MODAL_WITH_DARK;
    }

    protected override void OnStart()
    {
        base.OnStart();

        NGUIEx.SetListener( this.xButton("redeem"), delegate{
            
            string code = this.xWidget<UIInput>("code").value;
            
            if(string.IsNullOrEmpty(code))
            {
                return;
            }
            
            GlobalManager.requestMgr.Request("/activity/redeem",JsonTree.Create("code",code),delegate( string url, JsonTree req, string error, JsonTree res ) 
            {
                // The dialog closes before the reward popup is shown, using the "rewards" subtree
                // of the response.
                this.CloseUI();
                UIFlowTip.FlowGetRewards( Vector3.zero, res.GetSubJsonTree("rewards"), null );
            }, true, false);
        });
    }

    protected override void OnShow( XEvent e )
    {
        base.OnShow(e);
        UpdateUI();
    }

    private void UpdateUI()
    {

    }
}

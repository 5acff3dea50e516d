/*
 * A dark-backdrop modal panel whose start and show hooks do only base work.
 */
using UnityEngine;

public class UIWmlRule : XUI
{
	WmlController m_wmlCtrl;
	PropController m_propCtrl;

	UIWmlRule()
    {
		modal = MODAL_TYPE.MODAL_WITH_DARK;
    }

	protected override void OnStart()
	{
		base.OnStart();
	}

	protected override void OnShow(XEvent e)
	{
		base.OnShow(e);
	}
}

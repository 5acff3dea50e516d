using System.Collections.Generic;

using UnityEngine;

public class ReviewController : XActorBehaviour
{
    private PropController m_psCtrl;
    private EventController m_eventCtrl;
    private ReviewController() { }

    protected override void OnStart()
    {
        base.OnStart();
        m_psCtrl = this.gameObject.GetPropController();

    }
    public void CheckAskForReview(float delaySecToShow=0)
    {
        bool ask_review = m_psCtrl.GetBool("review.ask_review");        
        Debug.Log("check review:"+ask_review);
        if (!ask_review  
            || GlobalManager.instance.guideMgr.IsInGuide())
        {
            return;
        }

        string title = Localization.Get("s_ask_for_review_title");
        string content = Localization.Get("s_ask_for_review_content");

        string appID = string.Empty;
        Dictionary<string, string> btnIndexs = new Dictionary<string, string>()
        {
            {"0","no_rate"},
            {"1","rate_later"},
            {"2","rate_now"}
        };

        Debug.Log("app id:" + appID);
        
        this.DelayCall(delaySecToShow, delegate (XEvent e) {
            NativeToolkit.RateApp(title, content, Localization.Get("s_rate_now"), Localization.Get("s_rate_later"),
                Localization.Get("s_no_rate"), appID, delegate (string str)
                {
                    Debug.Log(str);
                    AskReviewResult(btnIndexs[str]);
                });
        });

    }

    private void AskReviewResult(string idx)
    {
        string os = "android";
#if UNITY_IOS
        os = "ios";
#endif
        GlobalManager.requestMgr.Request("review/reviewResult", JsonTree.Create("select_result", idx, "os", os ), null, true);
    }
}

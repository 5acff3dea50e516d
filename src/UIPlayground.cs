/*
 * Builds a test screen that exercises several custom widgets and tween sequences. OnShow primes
 * the grow bar and wires the "play" button. Each press plays two effects, sets a star level,
 * starts a counter and queues two skill layout passes on a TimeSequence. It also runs the view box
 * scale animation and attaches the checkbox listener that grows or shrinks the bar. __layout and
 * vbScaleAnimation run only from the play button and from sequence callbacks; the context menu
 * entry opens the screen in the editor.
 */
using UnityEngine;
using System;

public class UIPlayground : XUI
{
    private UIPlayground()
    {
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    protected override void OnShow( XEvent e )
    {
		// The try covers only the setup; the button delegate runs later, outside this block, so
		// exceptions thrown inside it are not logged here.
		try
		{
            base.OnShow(e);

            xWidget<XGrowSlideBar>( "XGrowProcessBar" ).SetTargetValue(10,1,false,11,HeroController.s_heroGrowList);

            NGUIEx.SetListener(xButton("play"), delegate {

                UIMgr.instance.PlayFX( xWidget<UIWidget>( "abcd" ), "ui/pointOfInterest", 5.0f );
                UIMgr.instance.PlayFX(xWidget<UIWidget>("vb_glow"), "ui/pointOfInterest", 5.0f);

                XStarLevel starLevel = xWidget<XStarLevel>("star");
                starLevel.SetStarLevel(3,"1");

                TimeSequence ts = gameObject.CheckAddComponent<TimeSequence>();
                // The component may already exist from an earlier press, so Clear drops any queued
                // actions before the two layout passes are added again.
                ts.Clear();
                // The same __layout callback is queued at 0 and 5 seconds; the int it receives
                // picks which layout target set is used.
                ts.AddDelayedAction(0,null,__layout);
                ts.AddDelayedAction(5,null,__layout);
                ts.Begin();


                xWidget<XCounter>("counter").StartCount( 80, 1254, 2);
                vbScaleAnimation();

                // The listener is attached on every press, and each toggle moves the grow bar by
                // 192 up (checked) or down (unchecked).
                xWidget<XCheckBox>("XCheckbox").SetListener( delegate( bool isCheck ){
                    Debug.Log(isCheck);

                    if (isCheck)
                    {
                        xWidget<XGrowSlideBar>("XGrowProcessBar").AddValue(192, true);
                    }
                    else
                    {
                        xWidget<XGrowSlideBar>("XGrowProcessBar").ReduceValue( 192, true );
                    }

                });

                xWidget<XCheckBox>("XCheckbox").SetCheck( false );

            });
		}
		catch( Exception ex )
		{
			GlobalManager.LogException( ex );
		}
    }

    private void __layout( object userdata, int no )
    {
        GameObject skill_list = gameObject.FindSubObjectRecursive("skill_list");

        TimeSequence ts = skill_list.CheckAddComponent<TimeSequence>();
        ts.Clear();

        // A no value of 0 selects layout_1; any other value selects layout_2.
        GameObject layout = gameObject.FindSubObjectRecursive( no == 0 ? "layout_1" : "layout_2" );
        
        for ( int i = 0; i < skill_list.transform.childCount; i++ )
        {
            GameObject skill = skill_list.transform.GetChild(i).gameObject;
            
            // Children are staggered by half a second: child 0 starts at 0 s, child 1 at 0.5 s,
            // child 2 at 1.0 s, each tween lasting 0.5 s.
            ts.AddDelayedAction( 0.5f * i, null, delegate( object __userdata, int __no ) 
            {
                // The target is the layout child indexed by the __no the sequence passes in, so
                // layout must have a child at every index that value reaches.
                GameObject target = layout.transform.GetChild(__no).gameObject;
                UITweenSequence uts = skill.CheckAddComponent<UITweenSequence>();
                Vector3 pos = target.transform.position;
                TweenPosition tp = TweenPosition.Begin( skill, 0.5f, pos );
            });
        }
        
        ts.Begin();
    }

    private void vbScaleAnimation()
    {
        JsonTree itemconfig = ConfigManager.GetConfig("item", "2001");
        TimeSequence ts = xWidget<XViewBox>("vb").gameObject.CheckAddComponent<TimeSequence>();
        ts.Clear();

        XViewBox viewbox = xWidget<XViewBox>("vb");
        viewbox.SetItem(itemconfig);
        Vector3 oldScale = viewbox.transform.localScale;
        // The box jumps to 2.5 times its size and then shrinks back; a scale of (1,1,1) becomes
        // (2.5,2.5,2.5) before tweening back to (1,1,1).
        Vector3 newScale = oldScale * 2.5f;

        viewbox.transform.localScale = newScale;

        ts.AddDelayedAction(0f, null, delegate(object userdata, int noo)
            {
            TweenScale.Begin(viewbox.gameObject, 0.4f, oldScale);
        
        });

        // The glow starts when the 0.4 s shrink tween ends and stops 0.3 s later, at 0.7 s.
        ts.AddDelayedAction(0.4f, null, delegate(object userdata, int noo)
        {
            viewbox.StartGlow("vb_glow");
        });

        ts.AddDelayedAction(0.4f + 0.3f, null, delegate(object userdata, int noo)
        {
            viewbox.EndGlow();
        });

        ts.Begin();
    }

    [ContextMenu("Show")]
    private void Test()
    {
        UIMgr.instance.ShowUI("PlaygroundUI");
    }
    
    
}

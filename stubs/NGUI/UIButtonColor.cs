// Stand-in for UIButtonColor (NGUI 3.x): the base of UIButton; it only tints in NGUI, so nothing is kept here.
public class UIButtonColor : UIWidgetContainer
{
}

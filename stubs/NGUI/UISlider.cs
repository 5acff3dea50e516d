// Stand-in for UISlider (NGUI 3.x): a progress bar the user can drag; the value is all that is kept.
public class UISlider : UIProgressBar
{
}

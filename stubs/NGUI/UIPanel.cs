// Stand-in for UIPanel (NGUI 3.x): keeps the depth and alpha the game sets; clips and draws nothing.
public class UIPanel : UIRect
{
	public int depth;
}

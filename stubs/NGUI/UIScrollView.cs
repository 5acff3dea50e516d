// Stand-in for UIScrollView (NGUI 3.x): nothing scrolls without a screen, so resetting keeps the state as it is.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition() { }
}

// Stand-in for UIForwardEvents (NGUI 3.x): sends the events it is set to forward on to the target object.
using UnityEngine;

public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onPress;
	public bool onClick;

	protected void OnPress(bool isPressed)
	{
		if (onPress && target != null) target.SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
	}

	protected void OnClick()
	{
		if (onClick && target != null) target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
}

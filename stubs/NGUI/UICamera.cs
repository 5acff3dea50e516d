// Stand-in for UICamera (NGUI 3.x): NGUI's input. There is no screen, so the host acts as the user through Click and Press,
// which deliver to one GameObject the messages NGUI sends when a touch lands on it.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Vector3 lastWorldPosition;

	/// <summary>
	/// A tap on the object at its world position: OnPress(true), OnPress(false), then OnClick, sent to all its scripts.
	/// False (nothing sent) when the object is inactive, its collider is off or its UIButton is disabled.
	/// </summary>
	public static bool Click(GameObject go)
	{
		if (!Press(go, true)) return false;
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	public static bool Press(GameObject go, bool pressed)
	{
		if (!CanTouch(go)) return false;
		lastWorldPosition = go.transform.position;
		go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	static bool CanTouch(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		UIButton button = go.GetComponent<UIButton>();
		return button == null || button.isEnabled;
	}
}

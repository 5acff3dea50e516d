// Stand-in for UIWidgetContainer (NGUI 3.x): the base of NGUI's interactive controls.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}

// Stand-in for UIFont (NGUI 3.x): a font reference object; keeps the dynamic font chosen for the language.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public Font dynamicFont;
}

// Stand-in for the GG SDK's message popup (the type of GG.pop): the message shown, and whether the player dismissed it.
using UnityEngine;

namespace DraviDex
{
	public class GGPopup : MonoBehaviour
	{
		public string message;
		public bool okayed;
	}
}

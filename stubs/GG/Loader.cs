// Stand-in for Loader (GG platform SDK): the pay popup's loading indicator; only its GameObject is shown and hidden.
using UnityEngine;

namespace DraviDex
{
	public class Loader : MonoBehaviour
	{
	}
}

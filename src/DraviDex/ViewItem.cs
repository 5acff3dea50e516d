using UnityEngine;

namespace DraviDex {
	/*
	 * GG Classic Interface
	*/
	
	public class ViewItem: MonoBehaviour {
		
		public float height = 0;
		public float original_height = 0;
		
		// Use this for initialization
		void Start () {
			// Captures the inspector height so ResetHeight can undo runtime changes.
			original_height = height;
		}
		
		public void ResetHeight() {
			height = original_height;
		}
	}
 
}

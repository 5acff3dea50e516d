using UnityEngine;

namespace DraviDex {
	public class GGHug : MonoBehaviour {

		public Transform to_hug;
		public float offset = 0;
		private Transform me;

		// Use this for initialization
		void Awake () {
			me = transform;
		}
	
		// Update is called once per frame
		void Update () {
			// Only x follows to_hug, shifted by offset; y and z keep their own values.
			me.position = new Vector3(to_hug.position.x + offset, me.position.y, me.position.z);
		}
	}
}

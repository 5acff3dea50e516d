/*
 * On start, deactivates every sibling under the parent, leaving only this object active.
 */
using UnityEngine;

public class ChildStartMutex : MonoBehaviour {
	void Start () {
	    foreach(Transform child in transform.parent)
        {
            if(child != transform)
            {
                child.gameObject.SetActive(false);
            }
        }
	}
}

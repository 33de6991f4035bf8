/*
 * Forwards visibility changes to recievingObject as BecameVisible and BecameInvisible messages,
 * doing nothing while it is unset.
 */
using UnityEngine;

public class DetectOnRender : MonoBehaviour {

	public GameObject recievingObject;	

	void  OnBecameVisible () {
		if(recievingObject != null)
			recievingObject.SendMessage("BecameVisible", SendMessageOptions.DontRequireReceiver);
	}
	
	
	void  OnBecameInvisible () {
		if(recievingObject != null)
			recievingObject.SendMessage("BecameInvisible", SendMessageOptions.DontRequireReceiver);
	}
	
}

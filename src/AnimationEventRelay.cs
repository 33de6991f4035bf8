/*
 * Forwards an animation event by name to destinationObject through SendMessage, ignoring missing
 * receivers.
 */
using UnityEngine;

public class AnimationEventRelay : MonoBehaviour {
	
	public GameObject destinationObject;
	
	public void EventRelay(string functionName)
	{
		destinationObject.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
	}

}

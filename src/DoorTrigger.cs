/*
 * Plays the open or close animation half a second after something enters or leaves the trigger
 * box.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(BoxCollider))]
public class DoorTrigger : MonoBehaviour 
{
	public string OpenAnimation;
	public string CloseAnimation;
	private Animation doorAnimation;

	void Awake()
	{
		doorAnimation = GetComponent<Animation>();
	}
	
	/// <summary>
	/// Each call runs on its own and does not cancel an earlier pending call, so a quick exit after
	/// an entry plays both animations in turn.
	/// </summary>
	public IEnumerator PlayDoorAnimation(string animationName, float delay) 
	{
		yield return new WaitForSeconds (delay);

		doorAnimation.Play (animationName);
	}

	void OnTriggerEnter(Collider other)
	{
		print(other.gameObject.name);
		StartCoroutine (PlayDoorAnimation (OpenAnimation, 0.5f));
	}

	void OnTriggerExit(Collider other)
	{
		print(other.gameObject.name);
		StartCoroutine (PlayDoorAnimation (CloseAnimation, 0.5f));
	}
}

/*
 * Reports every trigger entry to the creature sound as a footstep.
 */
using UnityEngine;

public class CreatureFootTrigger : MonoBehaviour
{
	public CreatureSound creatureSound;

	private void OnTriggerEnter(Collider other)
	{
		creatureSound.FireFootstep(other.gameObject, GetComponent<AudioSource>());
    }
}

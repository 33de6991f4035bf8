/*
 * Switches the scene between cave and surface state when the player leaves this box trigger. Which
 * side they leave on, measured against the trigger's forward axis, decides whether they went in or
 * out. Terrain drawing, the player's cave flag and the cave object group are set to match.
 */
using UnityEngine;

[RequireComponent(typeof (BoxCollider))]
public class HiveEntranceTrigger : MonoBehaviour
{
	public bool IsInTrigger;
	public GameObject caveObjects;

	private void Start()
	{
	    if(caveObjects != null)
            caveObjects.SetActive(false);
	}

	public void OnTriggerEnter()
	{
		IsInTrigger = true;
	}

	public void OnTriggerExit()
	{
	    var playerInTriggerPosition = (Player.Transform.position - transform.position).normalized;
	    // A positive dot means the player left on the forward side and counts as leaving the cave.
	    // For example, a player straight ahead gives 1 and one straight behind gives -1. Exactly
	    // side-on gives 0, which falls to the entering branch.
	    var dot = Vector3.Dot(playerInTriggerPosition, transform.forward);

		if(dot > 0)
		{
            new MessageExitCave();
            Player.IsInCave = false;

            foreach (Terrain terrain in Terrain.activeTerrains)
            {
                terrain.drawHeightmap = true;
                terrain.drawTreesAndFoliage = true;
            }

            if (caveObjects != null)
                caveObjects.SetActive(false);
		}
		else
		{
            new MessageEnterCave(transform.position);
            Player.IsInCave = true;
            
            foreach (Terrain terrain in Terrain.activeTerrains)
            {
                terrain.drawHeightmap = false;
                terrain.drawTreesAndFoliage = false;
            }

            if (caveObjects != null)
                caveObjects.SetActive(true);
		}

        print("Player Is In Cave: " + Player.IsInCave);
		IsInTrigger = false;
	}
}

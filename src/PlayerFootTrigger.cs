/*
 * Turns a foot's trigger contacts into footstep sounds. On objects tagged Terrain it also places a
 * footprint effect where a ray cast 1 unit straight down hits the ground mask. GetIdealPosition
 * uses the same downward ray to snap a position to the ground, returning it unchanged on a miss.
 */
using UnityEngine;

public class PlayerFootTrigger : MonoBehaviour
{
	public PlayerSoundController playerSoundController;
	public int footID = 0;
	public void OnTriggerEnter(Collider other)
	{
        playerSoundController.FootStep(other.gameObject, transform.position, footID);

        //Spawn a sand footprint if on terrain
        if (other.gameObject.tag == "Terrain")
        {
            RaycastHit hitinfo = new RaycastHit();
            if(Physics.Raycast(transform.position, -Vector3.up, out hitinfo, 1f, (int)God.Me.groundMask))
            {
                FXManager.Me.PlayerFootstep(hitinfo.point, hitinfo.normal, transform.rotation, footID);
            }
        }
    }

    public Vector3 GetIdealPosition(Vector3 currentPosition)
    {
        Vector3 idealPosition = currentPosition;

        RaycastHit hitinfo = new RaycastHit();
        if (Physics.Raycast(transform.position, -Vector3.up, out hitinfo, 1f, (int)God.Me.groundMask))
        {
            idealPosition = hitinfo.point;
        }

        return idealPosition;
    }
}

/*
 * Each frame, places the flare flareDistance from the player along the line toward the star, so it
 * sits in the star's direction however far away the star is, and draws that ray in the Scene view.
 */
using UnityEngine;

public class StarFlare : MonoBehaviour
{
    public Vector3 direction;
    public float flareDistance;
    public Transform star;

    public void Update()
    {
        if (Player.Transform == null)
        {
            return;
        }

        direction = (star.position - Player.Transform.position).normalized;
        transform.position = Player.Transform.position + (direction * flareDistance);

        Debug.DrawRay(Player.Transform.position, direction * flareDistance, Color.green);
    }
}

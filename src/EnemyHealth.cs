/*
 * Follows a target at an offset, faces the main camera and scales with camera distance, destroying
 * itself once the target is gone.
 */
using UnityEngine;

public class EnemyHealth : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;

    public void Update()
    {
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }

        //face
        transform.LookAt(Camera.main.transform.position);

        //follow
        var worldPosition = target.position + offset;
        gameObject.transform.position = worldPosition;

        //distance scale
        var distance = Vector3.Distance(Camera.main.transform.position, worldPosition) / 50.0f;
        // t is distance/50, clamped by Lerp: 25 units gives scale 0.6, 50 or more gives 1.0.
        var scale = Mathf.Lerp(0.2f, 1.0f, distance);
        gameObject.transform.localScale = new Vector3(scale, scale, scale);
    }
}

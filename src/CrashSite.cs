/*
 * Scatters wreckage and loose resource items on the ground around a crash point.
 */
using UnityEngine;
using System;


public class CrashSite : MonoBehaviour
{
    public static CrashSite Me;

    public float crashSiteRadius = 30f;
    public Transform[] podDebris;
    public ItemPair[] itemResources;
    public LayerMask GroundMask;


    void Awake()
    {
        Me = this;
    }

    /// <summary>
    /// Each debris prefab is placed once, and each resource pair spawns amount single items. All
    /// land at random horizontal points within crashSiteRadius of the position.
    /// </summary>
    public void SpawnCrashObjects(Vector3 position)
    {
        //spawn debris
        for (int i = 0; i < podDebris.Length; i ++)
        {
            var rnd = UnityEngine.Random.insideUnitCircle * crashSiteRadius;
            var sourcePoint = position + new Vector3(rnd.x, 0f, rnd.y);
            // The ray starts 100 units up and goes straight down onto GroundMask; a point with no
            // ground below spawns nothing, so fewer objects may appear.
            sourcePoint.y += 100f;
            RaycastHit hit = new RaycastHit();

            if (Physics.Raycast(sourcePoint, -Vector3.up, out hit, Mathf.Infinity, GroundMask))
            {

                Instantiate(podDebris[i], hit.point, Quaternion.identity);


            }
        }

        //spawn resources
        for (int i = 0; i < itemResources.Length; i++)
        {
            
            for (int j = 0; j < itemResources[i].amount; j++)
            {

                var rnd = UnityEngine.Random.insideUnitCircle * crashSiteRadius;
                var sourcePoint = position + new Vector3(rnd.x, 0f, rnd.y);
                sourcePoint.y += 100f;
                RaycastHit hit = new RaycastHit();

                if (Physics.Raycast(sourcePoint, -Vector3.up, out hit, Mathf.Infinity, GroundMask))
                {


                    // Items appear 4 to 10 units above the hit point with a random rotation, one
                    // per loop pass.
                    God.Me.SpawnNewItem(itemResources[i].type, hit.point + Vector3.up * UnityEngine.Random.Range(4f, 10f), UnityEngine.Random.rotation, 1);

                }

            }

        }
    }
}

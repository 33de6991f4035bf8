/*
 * Waits between 1.5 and 3 times Life seconds (Life 4 gives 6 to 12), then turns off collision and
 * gravity, lets the object sink at 0.5 units per second, and destroys it Life + 5 seconds later.
 */
using System;
using System.Collections;
using UnityEngine;

public class DestroyGore : MonoBehaviour
{
    public int Life;

    public IEnumerator Start()
    {
        yield return new WaitForSeconds((float)Life + UnityEngine.Random.Range((float)Life * 0.5f, Life * 2));
        GetComponent<Collider>().enabled = false;
        GetComponent<Rigidbody>().useGravity = false;
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        Vector3 velocity = GetComponent<Rigidbody>().velocity;
        velocity.y = -0.5f;
        GetComponent<Rigidbody>().velocity = velocity;
        UnityEngine.Object.Destroy(base.gameObject, Life + 5);
    }
}

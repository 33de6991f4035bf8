/*
 * On OnCollision, spawns impactExplosion at the meteor's position with no rotation and constructs
 * a MessageCameraBombShake from that position and impactIntensity without keeping it.
 */
using System;
using UnityEngine;

public class Meteor : MonoBehaviour
{
    public Transform impactExplosion;

    public float impactIntensity = 100f;

    public void OnCollision()
    {
        UnityEngine.Object.Instantiate(impactExplosion, base.transform.position, Quaternion.identity);
        new MessageCameraBombShake(base.transform.position, impactIntensity);
    }
}

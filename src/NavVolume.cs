/*
 * Hides the Renderer on Awake, so the volume is not drawn in play.
 */
using UnityEngine;

public class NavVolume : MonoBehaviour {

    public void Awake()
    {
        this.GetComponent<Renderer>().enabled = false;
    }
}

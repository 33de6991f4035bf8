/*
 * Deactivates its GameObject delay seconds after every time it is enabled.
 */
using UnityEngine;

public class TurnOffSelf : MonoBehaviour
{
    public float delay = 0.5f;

    //deactivate game object
	void TurnOff()
	{
		gameObject.SetActive(false);
	}

    void OnEnable()
    {
        Invoke("TurnOff", delay);
    }
}

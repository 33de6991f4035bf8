/*
 * Sets this object's Text to a fixed version, formatted to three decimals.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayVersionNumber : MonoBehaviour
{
	// Use this for initialization
	private void Start ()
    {
        GetComponent<Text>().text = "Version " + 0.976f.ToString("F3");
	}
}

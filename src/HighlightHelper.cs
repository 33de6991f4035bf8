/*
 * Toggles a constant highlight on this object's Highlighter with the H key, starting with it on,
 * and calls the Highlighter's see-through and occluder switches on U and I.
 */
using UnityEngine;
using HighlightingSystem;

public class HighlightHelper : MonoBehaviour {

	private Highlighter highlighter;

	public bool isOn;

	public Color color = Color.green;
	public float fadeTime = 0.25f;

	// Use this for initialization
	void Awake () {
		// Awake runs before Start, so this Highlighter is already found when Start turns the
		// highlight on.
		highlighter = gameObject.GetComponent<Highlighter>();
	}

	void Start() {
		highlighter.ConstantOn(color,0.25f);

		isOn = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown("h")) {
			if(isOn) {
				highlighter.ConstantOff(fadeTime);
				isOn = false;
			} else {
				highlighter.ConstantOn(color,fadeTime);
				isOn = true;
			}
		}

		if(Input.GetKeyDown("u")) {
			highlighter.SeeThroughSwitch();
		}

		if(Input.GetKeyDown("i")) {
			highlighter.OccluderSwitch();
		}
	}
}

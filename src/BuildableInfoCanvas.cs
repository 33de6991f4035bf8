/*
 * Fills two text fields with the display name and description of the first BuildableObject found
 * on this object or above it, once at start, leaving them as they are if none is found.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildableInfoCanvas : MonoBehaviour
{
    public Text buildableName;
    public Text buildableDescription;

	// Use this for initialization
	void Start ()
    {
        BuildableObject buildObject = GetComponentInParent<BuildableObject>();
        if(buildObject != null)
        {
            buildableName.text = buildObject.displayName;
            buildableDescription.text = buildObject.description;
        }
	}
}

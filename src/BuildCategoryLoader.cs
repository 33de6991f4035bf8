/*
 * Fills its own transform with UI build buttons for one category of BuildableObject assets. Start
 * loads the assets from the Resources folder named by path, keeps those marked buildable and
 * orders them by priority. It then instantiates one prefab copy for each, passing the asset and
 * its type through the setter that matches buildType. OrganizeViaPriority and
 * OrganizeViaAlphabetical reorder the existing child buttons by detaching them all and reattaching
 * them in the new order.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildCategoryLoader : MonoBehaviour
{
    public BuildType buildType;
    public UIBuildHint buildButtonPrefab;

    /// <summary>
    /// Maps the category to a Resources subfolder name; any other value gives an empty string.
    /// </summary>
    public string path
    {
        get
        {
            switch (buildType)
            {
                case BuildType.Structure:
                    return "Structures";

                case BuildType.Utility:
                    return "Utilities";
                
                case BuildType.Furniture:
                    return "Furniture";
            }

            return string.Empty;
        }
    }

    void Start()
    {
        BuildableObject[] buildables = Resources.LoadAll<BuildableObject>(path);

        // insert buildable options to list by priority
        List<BuildableObject> sortedByPriority = new List<BuildableObject>();
        foreach (BuildableObject buildableObject in buildables)
        {
            // add buildable only if enabled
            if (buildableObject.isBuildable)
            {
                // Priority zero or less means no priority: such entries go to the end in load
                // order. A positive one is inserted before the first unprioritized entry or the
                // first with a larger value, so equal priorities keep load order. Example:
                // priorities 2, 0, 1, 2 build up as [2], [2,0], [1,2,0], [1,2,2,0].
                if (buildableObject.buildPriority <= 0)
                {
                    sortedByPriority.Add(buildableObject);
                }
                else 
                {
                    bool added = false;
                    for (int i = 0; i < sortedByPriority.Count; i++)
                    {
                        if (sortedByPriority[i].buildPriority <= 0 ||
                            buildableObject.buildPriority < sortedByPriority[i].buildPriority)
                        {
                            sortedByPriority.Insert(i, buildableObject);
                            added = true;
                            break;
                        }
                    }

                    // Reached when every entry so far has a positive priority smaller than or
                    // equal to this one.
                    if (!added)
                    {
                        sortedByPriority.Add(buildableObject);
                    }
                }
            }
        }

        // instantiate buildable options in order of priority
        foreach (BuildableObject buildableObject in sortedByPriority)
        {
            // SetParent with worldPositionStays false keeps the prefab's local layout under the
            // new parent instead of its world placement at the origin.
            UIBuildHint newBuildButton = Object.Instantiate(buildButtonPrefab, Vector3.zero, Quaternion.identity) as UIBuildHint;
            newBuildButton.transform.SetParent(transform, false);
            newBuildButton.SetDetails(buildableObject);
            switch (buildType)
            {
                case BuildType.Structure:
                    newBuildButton.SetStructure(buildableObject.type);
                    break;

                case BuildType.Utility:
                    newBuildButton.SetUtility(buildableObject.type);
                    break;

                case BuildType.Furniture:
                    newBuildButton.SetFurniture(buildableObject.type);
                    break;
            }
        }
    }

    // organizes all child buttons of the transform based on priority
    public void OrganizeViaPriority()
    {
        // GetComponentsInChildren skips inactive objects by default, so inactive buttons are not
        // collected and keep their place.
        UIBuildHint[] buildButtons = GetComponentsInChildren<UIBuildHint>();

        // remove all the buttons
        foreach (UIBuildHint buildButton in buildButtons)
        {
            // Detaching every button first lets the loop below rebuild sibling order from scratch,
            // because each SetParent puts the child last among its siblings.
            buildButton.transform.SetParent(null, false);
        }

        List<UIBuildHint> sortedByPriority = SortViaPriority(buildButtons);

        // add all the buttons in order of priority
        foreach (UIBuildHint buildButton in sortedByPriority)
        {
            buildButton.transform.SetParent(transform, false);
        }
    }

    public void OrganizeViaAlphabetical()
    {
        UIBuildHint[] buildButtons = GetComponentsInChildren<UIBuildHint>();

        // remove all the buttons
        foreach(UIBuildHint buildButton in buildButtons)
        {
            buildButton.transform.SetParent(null, false);
        }

        // Order comes from UIBuildHint's own IComparable comparison.
        System.Array.Sort(buildButtons);

        // add all the buttons in order of sorted array
        foreach (UIBuildHint buildButton in buildButtons)
        {
            buildButton.transform.SetParent(transform, false);
        }
    }

    /// <summary>
    /// Same insertion rule as in Start, applied to button priority: positive priorities ascend with
    /// ties in input order, and the rest follow in input order.
    /// </summary>
    private List<UIBuildHint> SortViaPriority(UIBuildHint[] options)
    {
        // insert buildable options to list by priority
        List<UIBuildHint> sortedByPriority = new List<UIBuildHint>();
        foreach (UIBuildHint buildableObject in options)
        {
            if (buildableObject.priority <= 0)
            {
                sortedByPriority.Add(buildableObject);
            }
            else
            {
                bool added = false;
                for (int i = 0; i < sortedByPriority.Count; i++)
                {
                    if (sortedByPriority[i].priority <= 0 || 
                        buildableObject.priority < sortedByPriority[i].priority)
                    {
                        sortedByPriority.Insert(i, buildableObject);
                        added = true;
                        break;
                    }
                }

                if (!added)
                {
                    sortedByPriority.Add(buildableObject);
                }
            }
        }

        return sortedByPriority;
    }
}

/*
 * Feeds one build's item cost to a BuildTreeManager. Start resolves the cost once from whichever
 * of structure, utility or furniture is set first, checked in that order. OnHover then passes it
 * on as a BuildOption with id 0, or empties the panel when no cost was resolved, and OnLeave
 * always empties it.
 */
using UnityEngine;

public class BuildButtonHelper : MonoBehaviour 
{
	public BuildTreeManager buildTreeManager;
	public string structure;
	public string utility;
	public string furniture;

	private ItemPair[] m_mineralBuildCost;

	/// <summary>
	/// Checks the fields in the same order as Start, so the shown name matches the cost that was
	/// looked up; with none set it yields an empty string.
	/// </summary>
	string buildName
	{
		get
		{
			if(!string.IsNullOrEmpty(structure))
			{
				return structure;
			}
			else if(!string.IsNullOrEmpty(utility))
			{
				return utility;
			}
			else if(!string.IsNullOrEmpty(furniture))
			{
				return furniture;
			}

			return string.Empty;
		}
	}
	
    public void Start()
    {
        if(!string.IsNullOrEmpty(structure))
        {
            m_mineralBuildCost = BuildRequirement.GetStructureBuild(structure);
        }
        else if(!string.IsNullOrEmpty(utility))
        {
            m_mineralBuildCost = BuildRequirement.GetUtilityBuild(utility);
        }
        else if(!string.IsNullOrEmpty(furniture))
        {
            m_mineralBuildCost = BuildRequirement.GetFurnitureBuild(furniture);
        }
        else
        {
            Debug.LogError("Build Object has not been specified.");
        }
    }

    public void OnHover()
	{        
		if(m_mineralBuildCost != null)
		{
			buildTreeManager.ShowBuild(new BuildOption(0, buildName, m_mineralBuildCost));
		}
        else
        {
		    buildTreeManager.EmptyBuild ();
        }
	}

	public void OnLeave()
	{
		buildTreeManager.EmptyBuild ();
    }
}

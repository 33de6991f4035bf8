/*
 * Looks up build requirements from prefabs under Resources. Each method loads a prefab by name
 * from Structures, Utilities or Furniture and returns the build array of its StructureObject or
 * Furniture component. A missing prefab or component yields null, so callers must handle null.
 */
using UnityEngine;

/// <summary>
/// Read Structure and Furniture object info for Build Requirement script
/// </summary>

public static class BuildRequirement
{
	public static ItemPair[] GetStructureBuild(string structure)
	{
		GameObject obj = Resources.Load("Structures/" + structure) as GameObject;
		if(obj == null) return null;

		StructureObject so = obj.GetComponent<StructureObject>();
		if(so == null) return null;
		
		return so.build;
	}

	public static ItemPair[] GetUtilityBuild(string utility)
	{
		// Utilities are read through StructureObject, the same as structures.
		GameObject obj = Resources.Load("Utilities/" + utility) as GameObject;
		if(obj == null) return null;
		
		StructureObject so = obj.GetComponent<StructureObject>();
		if(so == null) return null;
		
		return so.build;
	}
	
	public static ItemPair[] GetFurnitureBuild(string furniture)
	{
		GameObject obj = Resources.Load("Furniture/" + furniture) as GameObject;
		if(obj == null) return null;
		
		Furniture furn = obj.GetComponent<Furniture>();
		if(furn == null) return null;
		
		return furn.build;
	}
}

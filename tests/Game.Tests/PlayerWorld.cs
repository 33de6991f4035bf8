using System;
using UnityEngine;

// Helpers for the jobs of the spawned player: a local game launched from the menu's hand-over and
// run until the player stands in the level, and a pressurised dome to stand in.
public static class PlayerWorld
{
	public static readonly Vector3 StandingPoint = new Vector3(-1590f, 0f, 2910f);

	// A returning avatar (its first play is over: no crash-site opening, its chosen view applies)
	// spawned in the level and left to settle on the ground.
	public static void Spawn(AvatarSettings avatar = null)
	{
		avatar = avatar ?? new AvatarSettings(0, "Rook");
		avatar.SetLastPlayedLocation(LevelWorld.Universe + "_Debug_PlanetSurface", StandingPoint, Quaternion.identity, true);
		LevelWorld.LaunchLocal(avatar);
		if (!LevelWorld.RunUntil(() => Player.Transform != null, 30f))
			throw new InvalidOperationException("the player did not spawn");
		StandIn.Run(3f);
	}

	// The distance walked over the ground.
	public static float Flat(Vector3 a, Vector3 b)
	{
		return Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z));
	}

	// A pressurised inflatable dome whose floor (on the structures' layer, 5 cm above the ground)
	// is centred at the point.
	public static StructureObject Dome(Vector3 at)
	{
		var go = new GameObject("InflatableDome");
		go.layer = LayerMask.NameToLayer("Structure");
		go.transform.position = at;
		var floor = go.AddComponent<BoxCollider>();
		floor.size = new Vector3(10f, 0.1f, 10f);
		var dome = go.AddComponent<StructureObject>();
		dome.type = "InflatableDome";
		dome.pressurized = true;
		dome.structureFragment = new StructureFragment[0];
		dome.structureDoor = new StructureDoor[0];
		dome.pressurizedSegment = new StructureObject.PressurizedSegment
		{
			flashRenderers = new FlashRenderer[0],
			pressurizedFragments = new StructureFragment[0],
			pressureRelatedGameObjects = new StructureObject.PressurizedSegment.StructureMessager[0],
			pressureRelatedTriggers = new Collider[0],
		};
		return dome;
	}
}

// What the level holds for building beside what the other builders make: the UI event system,
// whose selection the build menu clears when it hands over to placement.
using UnityEngine;
using UnityEngine.EventSystems;

public static class BuildingScenery
{
	public static void Build()
	{
		if (EventSystem.current == null) new GameObject("EventSystem").AddComponent<EventSystem>();
	}
}

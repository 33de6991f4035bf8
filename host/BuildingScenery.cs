// What the level holds for building: the UI event system, whose selection the build menu clears
// when it hands over to placement, and the effects manager (FXManager), whose valid and invalid
// colours the build menu, the placement checks, the popups and the highlights read, with the
// dust and pebble particles it tints on waking.
using UnityEngine;
using UnityEngine.EventSystems;

public static class BuildingScenery
{
	public static void Build()
	{
		if (EventSystem.current == null) new GameObject("EventSystem").AddComponent<EventSystem>();
		if (Object.FindObjectOfType<FXManager>() != null) return;
		var root = new GameObject("FXManager");
		root.SetActive(false);
		var dirt = Particles("Dirt", root);
		dirt.gameObject.AddComponent<ParticleLighting>();
		var fx = root.AddComponent<FXManager>();
		fx.dirt = dirt;
		fx.pebbles = Particles("Pebbles", root);
		fx.CreatureBloodPrefab = new Transform[0];
		fx.PockMark = new Transform[0];
		fx.Footstep = new Transform[0];
		fx.AudioClip_CrabWalk = new AudioClip[0];
		root.SetActive(true);
	}

	static ParticleSystem Particles(string name, GameObject parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<ParticleSystem>();
	}
}

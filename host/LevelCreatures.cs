// The creatures of a planet level: the spawner that sends night hunters and spawns for zones and
// traps (its prefabs from src/Resources/Creatures), the obstacle-avoidance graph with one
// obstacle cluster, and east of the spawn points a creature zone, a trap, a taming cage, a hiding
// spot, a flying creature and a hive (a cave under a hole in the ground, with its entrance, nest,
// exit and floor, and a rim at the hole).
using UnityEngine;
using UnityEngine.UI;

public static class LevelCreatures
{
	public static readonly Vector3 ZoneCentre = new Vector3(-1100f, 0f, 2900f);
	public static readonly Vector3 TrapCentre = new Vector3(-1100f, 0f, 3300f);
	public static readonly Vector3 CageCentre = new Vector3(-1300f, 0f, 2500f);
	public static readonly Vector3 HidingSpotCentre = new Vector3(-1300f, 0f, 3100f);
	public static readonly Vector3 ObstacleCentre = new Vector3(-1300f, 0f, 3700f);
	public static readonly Vector3 HiveCentre = new Vector3(-800f, 0f, 2300f);
	public const float HiveFloor = -20f;

	static int Ground { get { return 1 << LevelScenes.GroundLayer; } }

	public static void Build(GameObject levelDesign, TerrainCollider terrain)
	{
		Transform crab = Resources.Load<Transform>("Creatures/Crab");
		var spawner = new GameObject("SpawnEvent").AddComponent<SpawnEvent>();
		// By EnemyType; the crab is the one land creature made.
		spawner.enemyPrefab = new Transform[] { null, crab };
		spawner.groundMask = Ground;
		spawner.nightCreatures = new[] { new CreatureDesign { type = EnemyType.CRAB, level = 1 } };

		var nodes = new GameObject("AINodeControl").AddComponent<AINodeControl>();
		nodes.AICollisionMask = 1 << LayerMask.NameToLayer("AIWall");

		GameObject area = Node("Creatures", levelDesign);
		BuildObstacle(area, ObstacleCentre, 8, 20f);
		BuildZone(area);
		BuildTrap(area, "Trap", TrapCentre, 10f, 25f);
		BuildCage(area);

		GameObject spot = Node("HidingSpot", area);
		spot.transform.position = HidingSpotCentre;
		spot.AddComponent<SphereCollider>().isTrigger = true;
		spot.AddComponent<HidingSpot>();

		Object.Instantiate(Resources.Load<GameObject>("Creatures/FlyingCreature"), ZoneCentre + new Vector3(0f, 40f, -300f), Quaternion.identity).transform.SetParent(area.transform, true);

		BuildHive(area, levelDesign.transform.Find("NatureGroups").gameObject, terrain);
	}

	// A ring of nodes around the obstacle, with a wall on the AIWall layer between each pair.
	static void BuildObstacle(GameObject parent, Vector3 centre, int count, float radius)
	{
		GameObject root = Node("Obstacle", parent);
		root.transform.position = centre;
		GameObject nodes = Node("Nodes", root);
		GameObject walls = Node("Colliders", root);
		var points = new Vector3[count];
		for (int i = 0; i < count; i++)
		{
			float angle = i * 2f * Mathf.PI / count;
			points[i] = centre + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * radius;
			Transform node = Node("PathNode", nodes).transform;
			node.position = points[i] + Vector3.up * 2f;
			node.forward = points[i] - centre;
			node.gameObject.AddComponent<IOASNode>();
		}
		for (int i = 0; i < count; i++)
		{
			Vector3 a = points[i], b = points[(i + 1) % count];
			GameObject wall = Node("Collider", walls);
			wall.layer = LayerMask.NameToLayer("AIWall");
			wall.transform.position = Vector3.Lerp(centre, (a + b) / 2f, 0.9f);
			wall.transform.forward = Vector3.Cross(Vector3.up, b - a);
			var box = wall.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(Vector3.Distance(a, b) * 0.9f, 40f, 4f);
			wall.AddComponent<IOASCollider>();
		}
		var cluster = root.AddComponent<IOASCluster>();
		cluster.NumNodes = count;
		cluster.Radius = radius;
		cluster.GroundMask = Ground;
	}

	// A crab lives in the zone while a player is near.
	static void BuildZone(GameObject parent)
	{
		GameObject root = Node("CreatureZone", parent);
		root.transform.position = ZoneCentre;
		root.AddComponent<CreatureZoneContainer>();
		var trigger = root.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = 60f;
		var zone = root.AddComponent<CreatureZone>();
		zone.zoneId = 1;
		zone.creature = new CreatureDesign { type = EnemyType.CRAB, level = 1 };
		zone.zoneRadius = 40f;
		zone.playerLayerMask = LayerMask.GetMask("LocalPlayer", "RemotePlayer");
		zone.groundMask = Ground;
		zone.trapSpawnChances = new CreatureTrap.TrapSpawnChance[0];
	}

	// Two crabs rise from the ground beside the trap when a player steps into it.
	static CreatureTrap BuildTrap(GameObject parent, string name, Vector3 centre, float radius, float spread)
	{
		GameObject root = Node(name, parent);
		root.transform.position = centre;
		var trigger = root.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = radius;
		var trap = root.AddComponent<CreatureTrap>();
		trap.groundMask = Ground;
		trap.spawnPoints = 2;
		trap.trapSpawnChances = new[] { new CreatureTrap.TrapSpawnChance { enemiesToSpawn = new[] { EnemyType.CRAB, EnemyType.CRAB }, chance = 1f } };
		foreach (float side in new[] { -1f, 1f })
		{
			GameObject point = Node("SpawnPoint", root);
			point.transform.position = centre + new Vector3(side * spread, 0f, 0f);
			point.AddComponent<HelperSphere>();
		}
		return trap;
	}

	static void BuildCage(GameObject parent)
	{
		GameObject root = Node("CreatureCage", parent);
		root.transform.position = CageCentre;
		var box = root.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0f, 2f, 0f);
		box.size = new Vector3(3f, 4f, 3f);
		var cage = root.AddComponent<CreatureCage>();
		cage.animator = root.AddComponent<Animator>();
		cage.highlighters = new HighlightingSystem.Highlighter[0];
		var hud = root.AddComponent<IHudableObject>();
		hud.displayName = "Creature Cage";
		hud.interactGameObject = root;
	}

	// The hive: falling through the hole in the ground passes the entrance into the cave, where
	// the nest's crabs rise; the exit's HUD tells whether the hive is still infested, and walking
	// into the exit brings the player back up to the rim of the hole.
	static void BuildHive(GameObject parent, GameObject natureGroups, TerrainCollider terrain)
	{
		GameObject root = Node("Hive", parent);
		root.transform.position = HiveCentre;

		GameObject hole = Node("Hole", root);
		var sphere = hole.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = 6f;
		hole.AddComponent<CaveTrigger>().terrain = terrain;

		GameObject chamber = Node("Chamber", root);
		chamber.transform.localPosition = new Vector3(0f, HiveFloor, 0f);
		Node("Light", chamber).AddComponent<Light>();

		GameObject entrance = Node("Entrance", root);
		entrance.transform.localPosition = new Vector3(0f, -4f, 0f);
		entrance.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
		var entranceBox = entrance.AddComponent<BoxCollider>();
		entranceBox.isTrigger = true;
		entranceBox.size = new Vector3(14f, 14f, 2f);
		entrance.AddComponent<HiveEntranceTrigger>().caveObjects = chamber;

		root.AddComponent<CaveEvent>().objectsToTurnOffInCave = new[] { natureGroups };

		GameObject floor = Node("Floor", root);
		floor.layer = LevelScenes.GroundLayer;
		floor.transform.localPosition = new Vector3(0f, HiveFloor - 5f, 0f);
		floor.AddComponent<BoxCollider>().size = new Vector3(80f, 10f, 80f);

		BuildTrap(root, "Nest", HiveCentre + new Vector3(0f, HiveFloor + 1f, 0f), 8f, 20f);

		// The rim of the hole on the exit's side, where the exit brings the player up, facing
		// away from the hole.
		GameObject rim = Node("Rim", root);
		rim.layer = LevelScenes.GroundLayer;
		rim.transform.localPosition = new Vector3(0f, 0f, 5f);
		var rimBox = rim.AddComponent<BoxCollider>();
		rimBox.center = new Vector3(0f, -0.5f, 0f);
		rimBox.size = new Vector3(4f, 1f, 6f);

		GameObject exit = Node("Exit", root);
		exit.transform.localPosition = new Vector3(0f, HiveFloor + 2f, 30f);
		var exitBox = exit.AddComponent<BoxCollider>();
		exitBox.isTrigger = true;
		exitBox.size = new Vector3(6f, 4f, 2f);
		GameObject hud = Node("HUD", exit);
		hud.AddComponent<Canvas>();
		var readout = hud.AddComponent<WorldObjectHUD>();
		readout.text = Node("Text", hud).AddComponent<Text>();
		readout.minimap = Node("Minimap", hud);
		var hiveTrigger = exit.AddComponent<HiveTrigger>();
		hiveTrigger.HUD = hud;
		hiveTrigger.TeleportPoint = rim.transform;
		hiveTrigger.TeleportLocation = LocationType.Planet;
		root.AddComponent<HiveManager>().hiveTrigger = hiveTrigger;
	}

	static GameObject Node(string name, GameObject parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}
}

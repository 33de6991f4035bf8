// The loading screen and the level scenes. Every level is built by one builder from its settings
// (where it lies, what it is called, what the player stands on): the World with its spawn points
// and the named parents that the game puts structures, utilities, furniture, vehicles, items,
// droids, players and creatures under; God with the loading progress, the narrator, the
// cinematic camera and the messenger; the sky and its sun. The player, with its HUD, comes from
// the "Player" prefab in src/Resources when God spawns it.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class LevelScenes
{
	public const string LoadingScreen = "LoadingScreen_Game";

	// The level that the loading screen loads unless told otherwise (MainMenu.GoToLevel names it):
	// the player arrives in the escape pod.
	public const string PodLevel = "Game";

	// What sets one level apart from another, as the level's World holds it.
	sealed class Level
	{
		public string scene;
		public LocationType locationType;
		public string zone;
		public string body;
		public string orbit;
	}

	static readonly Level[] Levels =
	{
		Surface("Debug_PlanetSurface", "Obdenia", "Outer Rim"),
		Surface("Proteus2", "Proteus 2", "Proteus System"),
		Surface("WastelandTerrain", "Wasteland", "Outer Rim"),
		Surface("Game", "Obdenia", "Outer Rim"),
		new Level { scene = "Debug_LowOrbit_Obdenia", locationType = LocationType.LowOrbit, zone = "Low Orbit", body = "Obdenia", orbit = "Low Orbit" },
		new Level { scene = "Debug_Space", locationType = LocationType.Space, zone = "Deep Space", body = "Deep Space", orbit = "Outer Rim" },
	};

	static Level Surface(string scene, string body, string orbit)
	{
		return new Level { scene = scene, locationType = LocationType.Planet, zone = "Crash Site", body = body, orbit = orbit };
	}

	// The ground: a flat terrain (or, off the planet, a deck) under the region grid of World
	// (10 x 10 cells of 200 m from (-2500, 0, 2000)), with the spawn points in its middle.
	static readonly Vector3 GroundCorner = new Vector3(-2700f, 0f, 1800f);
	static readonly Vector3 GroundSize = new Vector3(2400f, 600f, 2400f);
	static readonly Vector3 SpawnCentre = new Vector3(-1600f, 0f, 2900f);

	// The planet seen from deep space lies ahead of the deck.
	public static readonly Vector3 PlanetOffset = new Vector3(0f, 0f, 20000f);
	const float PlanetDiameter = 4000f;

	public static int GroundLayer { get { return LayerMask.NameToLayer("Ground"); } }

	public static void Register(Action<string, Action> add)
	{
		add(LoadingScreen, BuildLoadingScreen);
		foreach (Level level in Levels)
		{
			Level settings = level;
			add(level.scene, () => BuildLevel(settings));
		}
		add("ColonyDefense", BuildColonyDefense);
	}

	// The loading screen: LoadLevel loads the level that LoadLevel.LevelToLoad names and moves the
	// slider as the load advances.
	static void BuildLoadingScreen()
	{
		GameObject root = Canvas("LoadingScreen");
		var loader = root.AddComponent<LoadLevel>();
		loader.LevelDestination = string.Empty;
		loader.Slider_Loading = Child<Slider>(root, "Slider_Loading");
		loader.Text_Debug = Child<Text>(root, "Text_Debug");
		loader.FadeObj = Child<Image>(root, "Fade").gameObject;
	}

	static void BuildLevel(Level level)
	{
		// A level loaded on top of a running one (a scene transition) adds its World (and deep
		// space its station) only: God, the narrator and the sky are the running game's.
		if (World.CurrentWorld != null)
		{
			BuildWorld(level, God.Me);
			if (level.locationType == LocationType.Space) BuildSpaceStation();
			return;
		}
		BuildSky();
		God god = BuildGod();
		god.enterInPod = level.scene == PodLevel;
		BuildWorld(level, god);
		BuildSupplies(god);
		BuildChat(god.gameObject);
		BuildArmory(god);
		BuildContainerNames();
		BuildWorldAround(level);
	}

	// ---- colony defense ----

	// The colony defense arena: a planet level whose spawn points are the six players' places
	// (three a side), with a base beside each; the referee that runs the match (its view is the
	// scene's, so the master client owns it); and the spectator camera on the cinematic rig that
	// follows a dead player.
	static void BuildColonyDefense()
	{
		BuildLevel(Surface("ColonyDefense", "Obdenia", "Outer Rim"));
		var referee = new GameObject("ColonyDefenseReferee").AddComponent<ColonyDefenseReferee>();
		referee.gameObject.AddComponent<PhotonView>();
		referee.countDownSound = Resources.Load<AudioClip>("Audio/Blank");
		referee.startSound = referee.countDownSound;
		referee.timeOut = 30f;
		World world = UnityEngine.Object.FindObjectOfType<World>();
		GameObject bases = Node("Bases", null);
		referee.uneStructures = Array.ConvertAll(world.playerUNESpawnPoint, p => Base("UNE_Base", bases, p.position));
		referee.outlanderStructures = Array.ConvertAll(world.playerOutlanderSpawnPoint, p => Base("Outlander_Base", bases, p.position));

		var spectator = UnityEngine.Object.FindObjectOfType<CinemaController>().gameObject.AddComponent<SpectatorCameraController>();
		spectator.enabled = false;
	}

	// A base: a structure of frame only (what weapons hit), 10 m behind its spawn point.
	static StructureObject Base(string name, GameObject parent, Vector3 spawn)
	{
		GameObject go = Node(name, parent);
		go.transform.position = spawn + new Vector3(spawn.x < SpawnCentre.x ? -10f : 10f, 0f, 0f);
		go.AddComponent<PhotonView>();
		GameObject frame = Node("Frame", go);
		frame.AddComponent<BoxCollider>().size = new Vector3(8f, 4f, 8f);
		frame.AddComponent<StructureFrame>();
		var structure = go.AddComponent<StructureObject>();
		structure.type = "ColonyBase";
		structure.faction = name.StartsWith("UNE") ? AvatarFaction.UNE : AvatarFaction.OUTLANDER;
		structure.maxFrameHealth = structure.frameHealth = 1000;
		structure.structureFragment = new StructureFragment[0];
		structure.newStructureState = new StructureObject.FragmentState[0];
		structure.structureDoor = new StructureDoor[0];
		return structure;
	}

	// ---- the world ----

	static void BuildWorld(Level level, God god)
	{
		var root = new GameObject("World");
		var world = root.AddComponent<World>();
		world.locationType = level.locationType;
		world.locationName = level.scene;
		world.celestialBodyName = level.body;
		world.celestialBodyOrbit = level.orbit;
		world.loadLevelManager = god.loadLevelManager;
		world.worldArtObjects = new GameObject[0];
		world.lowOrbitArtObjects = new GameObject[0];
		world.entranceTriggers = new Collider[0];
		world.fadeObjects = new World.FadeObject[0];
		world.ClearRegionObjects();

		foreach (string parent in new[] { "Structures", "Utilities", "Furniture", "Pickups", "Vehicles", "Droids", "Players", "Creatures" })
			Node(parent, root);
		world.localSpaceSystem = Node("LocalSpaceSystem", root).transform;

		GameObject design = Node("LevelDesign", root);
		Node("NatureGroups", design);
		BuildGround(level, world, design);
		BuildZone(level, design);
		BuildScenery(world, design);
		BuildTransitions(level, world, design);
		if (level.locationType == LocationType.Planet) LevelCreatures.Build(design, world.terrainColliders[0]);

		GameObject spawns = Node("SpawnPoints", root);
		world.quickPlayerSpawnPoint = Point("QuickSpawnPoint", spawns, SpawnCentre);
		world.playerUNESpawnPoint = new[]
		{
			Point("UNE_1", spawns, SpawnCentre + new Vector3(40f, 0f, 0f)),
			Point("UNE_2", spawns, SpawnCentre + new Vector3(40f, 0f, 20f)),
			Point("UNE_3", spawns, SpawnCentre + new Vector3(40f, 0f, -20f)),
		};
		world.playerOutlanderSpawnPoint = new[]
		{
			Point("Outlander_1", spawns, SpawnCentre + new Vector3(-40f, 0f, 0f)),
			Point("Outlander_2", spawns, SpawnCentre + new Vector3(-40f, 0f, 20f)),
			Point("Outlander_3", spawns, SpawnCentre + new Vector3(-40f, 0f, -20f)),
		};
		// Where a level that starts in the escape pod puts the player and the pod: above the
		// atmosphere over a point 40 m north of the spawn points, its nose (the up axis) down.
		world.spaceStationPlayerSpawnPoint = Point("SpaceStationPlayer", spawns, SpawnCentre + new Vector3(0f, 1200f, 40f));
		world.spaceStationVehicleSawnPoint = Point("SpaceStationVehicle", spawns, SpawnCentre + new Vector3(0f, 1200f, 40f));
		world.spaceStationPlayerSpawnPoint.rotation = world.spaceStationVehicleSawnPoint.rotation = Quaternion.Euler(180f, 0f, 0f);
	}

	static void BuildGround(Level level, World world, GameObject parent)
	{
		GameObject ground;
		if (level.locationType == LocationType.Planet)
		{
			ground = Node("Terrain", parent);
			ground.tag = "Terrain";
			var data = new TerrainData { heightmapResolution = 33, size = GroundSize };
			ground.AddComponent<Terrain>().terrainData = data;
			ground.AddComponent<TerrainDetail>();
			var collider = ground.AddComponent<TerrainCollider>();
			collider.terrainData = data;
			world.terrainColliders = new[] { collider };
			ground.transform.position = GroundCorner;
		}
		else
		{
			ground = Node("Deck", parent);
			var box = ground.AddComponent<BoxCollider>();
			box.size = new Vector3(GroundSize.x, 1f, GroundSize.z);
			ground.transform.position = GroundCorner + new Vector3(GroundSize.x / 2f, -0.5f, GroundSize.z / 2f);
			world.terrainColliders = new TerrainCollider[0];
		}
		ground.layer = GroundLayer;
	}

	// The zone around the spawn points: entering it shows its name.
	static void BuildZone(Level level, GameObject parent)
	{
		GameObject zone = Node("Zone_" + level.zone, parent);
		zone.transform.position = SpawnCentre;
		var box = zone.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(300f, 100f, 300f);
		zone.AddComponent<DisplayZoneName>().name = level.zone;
	}

	// One outcrop at each point of the region grid; the World shows only those around the player.
	static void BuildScenery(World world, GameObject parent)
	{
		GameObject scenery = Node("Scenery", parent);
		for (int x = 0; x < world.gridNum; x++)
		{
			for (int z = 0; z < world.gridNum; z++)
			{
				Transform outcrop = Point("Outcrop_" + x + "_" + z, scenery, world.start + new Vector3(x * world.size, 0f, z * world.size));
				outcrop.gameObject.AddComponent<RegionObject>().addDynamically = true;
			}
		}
	}

	// The ways out of a level. On a planet, the sky above the ground up to the atmosphere's
	// height: leaving it through the top takes the player to low orbit. In low orbit, the same up
	// to the top of the orbit's band (100 m above its altitude): leaving it upwards goes on to
	// deep space. In deep space, the planet (scaled by the player's distance) with its
	// atmosphere: entering it loads low orbit.
	static void BuildTransitions(Level level, World world, GameObject parent)
	{
		Vector3 centre = GroundCorner + new Vector3(GroundSize.x / 2f, 0f, GroundSize.z / 2f);
		bool surface = level.locationType == LocationType.Planet;
		if (surface || level.locationType == LocationType.LowOrbit)
		{
			GameObject sky = Node(surface ? "ToLowOrbit" : "ToSpace", parent);
			// The trigger's point, which "upwards" is taken from, is near the top: leaving by the
			// sides below it leads nowhere.
			float height = surface ? world.atmosphereHeight : world.lowOrbitAltitude + 100f;
			sky.transform.position = centre + Vector3.up * (height - 100f);
			var box = sky.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.center = new Vector3(0f, (100f - height) / 2f, 0f);
			box.size = new Vector3(GroundSize.x, height + 100f, GroundSize.z);
			sky.AddComponent<LevelManagerTrigger>().eTriggerType = surface ? LevelManagerTrigger.ETriggerType.TOLOWORBIT : LevelManagerTrigger.ETriggerType.TOSPACE;
		}
		else if (level.locationType == LocationType.Space)
		{
			GameObject planet = Node("Obdenia", parent);
			planet.transform.position = centre + PlanetOffset;
			planet.transform.localScale = Vector3.one * PlanetDiameter;
			var size = planet.AddComponent<PlanetSize>();
			size.SizeNear = 1f;
			size.SizeFar = 0.25f;

			GameObject atmosphere = Node("Atmosphere", planet);
			var sphere = atmosphere.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			sphere.radius = 0.6f;
			var trigger = atmosphere.AddComponent<PlanetTrigger>();
			trigger.levelToDynamicallyLoad = "Debug_LowOrbit_Obdenia";
			trigger.trigger = sphere;
		}
	}

	// ---- God and what it drives ----

	static God BuildGod()
	{
		var root = new GameObject("God");
		var god = root.AddComponent<God>();
		god.groundMask = 1 << GroundLayer;
		god.loadLevelManager = BuildLoadLevelManager(root);
		BuildNarator(root);
		BuildCinemaController(root);
		Node("Messenger", root).AddComponent<Messenger>();

		var crashSite = Node("CrashSite", root).AddComponent<CrashSite>();
		crashSite.GroundMask = 1 << GroundLayer;
		crashSite.podDebris = new Transform[0];
		crashSite.itemResources = new ItemPair[0];
		return god;
	}

	static LoadLevelManager BuildLoadLevelManager(GameObject parent)
	{
		GameObject root = Canvas("LoadLevelManager", parent);
		var manager = root.AddComponent<LoadLevelManager>();
		manager.percentageOverall = Child<Text>(root, "PercentageOverall");
		manager.percentageUniverse = Child<Text>(root, "PercentageUniverse");
		manager.percentageMultiplayer = Child<Text>(root, "PercentageMultiplayer");
		manager.percentagePlanet = Child<Text>(root, "PercentagePlanet");
		manager.percentageStructures = Child<Text>(root, "PercentageStructures");
		manager.percentageMachines = Child<Text>(root, "PercentageMachines");
		manager.slider1 = Child<Image>(root, "Slider1");
		manager.slider2 = Child<Image>(root, "Slider2");
		manager.slider3 = Child<Image>(root, "Slider3");
		manager.slider4 = Child<Image>(root, "Slider4");
		manager.statusLarge = Child<Text>(root, "StatusLarge");
		manager.statusSmall = Child<Text>(root, "StatusSmall");
		root.SetActive(false);
		return manager;
	}

	static void BuildNarator(GameObject parent)
	{
		GameObject root = Canvas("Narator", parent);
		var narator = root.AddComponent<Narator>();
		narator.guiCamera = Child<Camera>(root, "GUICamera");
		narator.textAnnouncement = Child<Text>(root, "TextAnnouncement");
		narator.image_BG = Child<Image>(root, "BG");
		narator.RetryPanel = Node("RetryPanel", root);
		Button respawn = Child<Button>(narator.RetryPanel, "Respawn");
		respawn.onClick.AddListener(narator.RespawnPlayer);
		Child<Text>(respawn.gameObject, "Text").text = "Respawn";
		Button quit = Child<Button>(narator.RetryPanel, "QuitToMain");
		quit.onClick.AddListener(narator.QuitToMain);
		Child<Text>(quit.gameObject, "Text").text = "Quit to Main Menu";
		GameObject info = Node("LocationInfoPanel", root);
		narator.LocationInfoPanel = info;
		narator.textZone = Child<Text>(info, "TextZone");
		narator.textPlanet = Child<Text>(info, "TextPlanet");
		narator.textDetail = Child<Text>(info, "TextDetail");
		narator.textPlayerDay = Child<Text>(info, "TextPlayerDay");
	}

	static void BuildCinemaController(GameObject parent)
	{
		GameObject root = Node("CinemaController", parent);
		var cinema = root.AddComponent<CinemaController>();
		cinema.masterMixer = Resources.Load<AudioMixer>("Audio/Master");
		cinema.mixerSnapShotCinematic = Resources.Load<AudioMixerSnapshot>("Audio/SnapshotCinematic");
		cinema.mixerSnapShotDefault = Resources.Load<AudioMixerSnapshot>("Audio/SnapshotDefault");

		GameObject rig = Node("CameraRig", root);
		rig.tag = "MainCamera";
		rig.AddComponent<Camera>();
		cinema.cameraRig = rig;
		cinema.listener = rig.AddComponent<AudioListener>();
		cinema.WideScreen = rig.AddComponent<CameraFilterPack_TV_WideScreenHorizontal>();
		cinema.spaceCamera = Child<Camera>(root, "SpaceCamera").gameObject;
		cinema.spaceCamera.SetActive(false);

		GameObject music = Node("Soundtracks", root);
		cinema.soundtrackPlanet = new[] { Child<AudioSource>(music, "Planet") };
		cinema.soundtrackSurface = new[] { Soundtrack(music, "Surface") };
		cinema.soundtrackCave = Soundtrack(music, "Cave");
		cinema.soundtrackCombat = Soundtrack(music, "Combat");
		cinema.soundtrackSuspense = Soundtrack(music, "Suspense");
		cinema.soundtrackSpace = Soundtrack(music, "Space");
		cinema.soundtrackSuffering = Soundtrack(music, "Suffering");
		cinema.soundtrackDeath = Soundtrack(music, "Death");
		cinema.sunrise = Child<AudioSource>(music, "Sunrise");
		cinema.sunset = Child<AudioSource>(music, "Sunset");
		cinema.newDay = Child<AudioSource>(music, "NewDay");
		cinema.death = Child<AudioSource>(music, "DeathSting");
	}

	static SoundtrackHelper Soundtrack(GameObject parent, string name)
	{
		GameObject go = Node(name, parent);
		go.AddComponent<AudioSource>();
		var helper = go.AddComponent<SoundtrackHelper>();
		helper.soundtrack = new[] { Resources.Load<AudioClip>("Audio/Blank") };
		return helper;
	}

	// The room's chat, which every player's chat panel sends through, and the event system that
	// holds the UI selection (the chat field while typing).
	static void BuildChat(GameObject parent)
	{
		GameObject chat = Node("ChatManager", parent);
		chat.AddComponent<PhotonView>();
		chat.AddComponent<ChatManager>();
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
	}

	// The day cycle, the weather and the sun that the opening shot looks at.
	static void BuildSky()
	{
		var sky = new GameObject("Sky");
		sky.AddComponent<TOD_Sky>();
		sky.AddComponent<TOD_Time>();
		sky.AddComponent<TOD_WeatherManager>();
		var sun = new GameObject("Sun");
		sun.AddComponent<Light>();
		sun.transform.position = new Vector3(0f, 5000f, 20000f);
	}

	// ---- the world around: terrain, hazards, station, sky effects, debug tools ----

	// What lies around the player beyond the ground and the spawn points: on a planet, a terrain
	// that craters, the hazard manager with its meteors and a worm's ground; in space, the station
	// with its hazards; everywhere, the sky's reflection blend and the debug overlay and keys.
	static void BuildWorldAround(Level level)
	{
		if (level.locationType == LocationType.Planet)
		{
			BuildDeformableTerrain();
			BuildPlanetHazards();
			BuildRocket();
			BuildSharpRocks();
		}
		else if (level.locationType == LocationType.Space)
		{
			BuildSpaceStation();
		}
		BuildSkyReflection();
		BuildMusic();
		BuildDebugTools();
		BuildSkyFlareAndBackdrop();
	}

	// The sun's flare, kept 1 km from the player on the line to the sun; the ambient sound that
	// fades in two seconds after the level starts; and the quad before the cinematic camera's far
	// plane that shows what the cinematic space camera renders.
	static void BuildSkyFlareAndBackdrop()
	{
		GameObject sky = GameObject.Find("Sky");
		var flare = Node("SunFlare", sky).AddComponent<StarFlare>();
		flare.star = GameObject.Find("Sun").transform;
		flare.flareDistance = 1000f;

		var ambience = Child<AudioSource>(sky, "Ambience");
		ambience.clip = Resources.Load<AudioClip>("Audio/Blank");
		ambience.loop = true;
		ambience.gameObject.AddComponent<Audio_FadeIn>();

		CinemaController cinema = UnityEngine.Object.FindObjectOfType<CinemaController>();
		GameObject backdrop = Node("SpaceBackdrop", cinema.gameObject);
		backdrop.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
		var copy = backdrop.AddComponent<CopyToScreenRT>();
		copy.mainCam = cinema.cameraRig.GetComponent<Camera>();
		copy.sourceCamera = cinema.spaceCamera.GetComponent<Camera>();
	}

	// A rocket standing on its pad 150 m east of the spawn points, nose up: the L key lights its
	// exhaust and lamp and it lifts off.
	static void BuildRocket()
	{
		GameObject rocket = Node("Rocket", GameObject.Find("World"));
		rocket.transform.position = SpawnCentre + new Vector3(150f, 0f, 0f);
		rocket.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
		rocket.AddComponent<Rigidbody>().mass = 20f;
		var controller = rocket.AddComponent<RocketController>();
		controller.exhaustParticle = new[] { Child<ParticleSystem>(rocket, "Exhaust") };
		controller.light = new[] { Child<Light>(rocket, "Lamp") };
	}

	// Sharp rocks 50 m west and 50 m north of the spawn points: walking into them tears the suit.
	static void BuildSharpRocks()
	{
		GameObject rocks = Solid("SharpRocks", GameObject.Find("World"), SpawnCentre + new Vector3(-50f, 1f, 50f), new Vector3(4f, 2f, 4f));
		rocks.tag = "Stone";
		rocks.AddComponent<SharpObject>();
	}

	// The ground craters where it is hit: a finer height map (about 0.2 samples a metre) whose
	// surface lies halfway up the terrain's height, so that it can be lowered, and a damage texture
	// (layer 1 of 2) to paint.
	static void BuildDeformableTerrain()
	{
		Terrain terrain = UnityEngine.Object.FindObjectOfType<World>().transform.Find("LevelDesign/Terrain").GetComponent<Terrain>();
		TerrainData data = terrain.terrainData;
		data.heightmapResolution = 513;
		var heights = new float[513, 513];
		for (int y = 0; y < 513; y++)
			for (int x = 0; x < 513; x++)
				heights[y, x] = 0.5f;
		data.SetHeights(0, 0, heights);
		terrain.transform.position -= Vector3.up * data.size.y * 0.5f;
		data.alphamapResolution = 256;
		var ground = new float[256, 256, 2];
		for (int y = 0; y < 256; y++)
			for (int x = 0; x < 256; x++)
				ground[y, x, 0] = 1f;
		data.SetAlphamaps(0, 0, ground);
		terrain.gameObject.AddComponent<TerrainDeformer>();
	}

	// Meteor showers aimed near a player now and then, the worm that the hazard manager's own
	// event raises, and a stretch of ground 300 m west of the spawn points where a worm breaks
	// out under whoever walks onto it.
	static void BuildPlanetHazards()
	{
		var root = new GameObject("PlanetHazards");
		var hazards = root.AddComponent<PlanetHazardManager>();
		hazards.Meteor = Resources.Load<Transform>("Hazards/Meteor");
		hazards.burstExplosion = Resources.Load<Transform>("Hazards/WormBurst");
		hazards.earthquakeMagnitude = new Vector2(0.5f, 1f);
		hazards.earthquakeDuration = 6f;
		GameObject worm = Node("GiantWorm", root);
		worm.AddComponent<Animation>();
		worm.SetActive(false);
		hazards.GiantWorm = worm;

		GameObject ground = Node("WormGround", root);
		ground.transform.position = SpawnCentre + new Vector3(-300f, 0f, 0f);
		var area = ground.AddComponent<BoxCollider>();
		area.isTrigger = true;
		area.size = new Vector3(100f, 40f, 100f);
		ground.AddComponent<PhotonView>();
		var summon = ground.AddComponent<SummonWorm>();
		summon.audioSource = ground.AddComponent<AudioSource>();
		summon.audioSource.clip = Resources.Load<AudioClip>("Audio/Blank");
		summon.giantWormPrefab = Resources.Load<GiantWorm>("Hazards/GiantWorm");
		summon.burstExplosion = hazards.burstExplosion;
		summon.earthquakeMagnitude = hazards.earthquakeMagnitude;
		summon.earthquakeDuration = hazards.earthquakeDuration;
	}

	// The station 250 m above and 200 m ahead of the spawn points (clear of the deck whichever way
	// meteors come from), built from the module prefabs at the start, and the hazard (system
	// failures or a meteor shower) that strikes it after a while.
	static void BuildSpaceStation()
	{
		var root = new GameObject("SpaceStation");
		var station = root.AddComponent<ConstructSpaceStation>();
		station.parentContainer = Node("Modules", root).transform;
		station.startPosition = SpawnCentre + new Vector3(0f, 250f, 200f);
		station.cockpitModule = Module("Cockpit");
		station.engineModule = Module("Engine");
		station.branchEndModules = new[] { Module("DockingPort"), Module("SolarArray") };
		station.centrifugePipelineModules = new[] { Module("Centrifuge") };
		station.pipelineModules = new[]
		{
			new ConstructSpaceStation.DynamicModule { prefab = Module("Corridor"), maxOccurance = 40 },
			new ConstructSpaceStation.DynamicModule { prefab = Module("Laboratory"), maxOccurance = 4 },
			new ConstructSpaceStation.DynamicModule { prefab = Module("Storage"), maxOccurance = 4 },
		};
		station.pivotModules = new[]
		{
			new ConstructSpaceStation.DynamicModule { prefab = Module("Junction2"), maxOccurance = 2 },
			new ConstructSpaceStation.DynamicModule { prefab = Module("Junction3"), maxOccurance = 1 },
			new ConstructSpaceStation.DynamicModule { prefab = Module("Junction4"), maxOccurance = 1 },
		};

		var hazards = root.AddComponent<SpaceStationHazards>();
		hazards.hazardOptions = new[]
		{
			new SpaceStationHazards.HazardOption { chance = 0.5f, HazardSystemPrefab = Resources.Load<GameObject>("SpaceStation/SystemFailures") },
			new SpaceStationHazards.HazardOption { chance = 0.5f, HazardSystemPrefab = Resources.Load<GameObject>("SpaceStation/MeteorShower") },
		};
	}

	static SpaceStationModule Module(string name)
	{
		return Resources.Load<SpaceStationModule>("SpaceStation/" + name);
	}

	// The reflection probe whose cubemap blends day into night with the hour.
	static void BuildSkyReflection()
	{
		UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Sky/ReflectionProbe")).name = "ReflectionProbe";
	}

	// The music the cinema controller plays: a surface track for each kind of weather (the
	// weather's index picks it), the other tracks, and the stings of sunrise, sunset, a new day
	// and death.
	static void BuildMusic()
	{
		CinemaController cinema = UnityEngine.Object.FindObjectOfType<CinemaController>();
		var music = new[] { Resources.Load<AudioClip>("Audio/Music") };
		GameObject tracks = cinema.soundtrackSurface[0].transform.parent.gameObject;
		var surface = new SoundtrackHelper[UnityEngine.Object.FindObjectOfType<TOD_WeatherManager>().weathers.Length];
		surface[0] = cinema.soundtrackSurface[0];
		for (int i = 1; i < surface.Length; i++) surface[i] = Soundtrack(tracks, "Surface" + i);
		cinema.soundtrackSurface = surface;
		foreach (SoundtrackHelper track in tracks.GetComponentsInChildren<SoundtrackHelper>()) track.soundtrack = music;
		AudioClip sting = Resources.Load<AudioClip>("Audio/Sting");
		foreach (AudioSource source in new[] { cinema.sunrise, cinema.sunset, cinema.newDay, cinema.death, cinema.soundtrackPlanet[0] })
			source.clip = sting;
	}

	// The debug overlay (hidden until F12: a canvas with its own camera and the frame rate) and
	// the screenshot key.
	static void BuildDebugTools()
	{
		GameObject root = Canvas("DebugUI");
		var debug = root.AddComponent<DebugUIManager>();
		debug.m_debugCamera = Child<Camera>(root, "DebugCamera");
		root.AddComponent<FrameRate>().Display = Child<Text>(root, "FrameRate");
		root.AddComponent<CaptureScreenShot>();
	}

	// ---- items and resources ----

	// Beside the crash site (80 m south of the spawn points): the effects manager (its colours
	// mark the popups), the items the crash site scatters, a crafting table, a supply crate
	// (an ObjectInventory), a water puddle and an oxygen geyser for the container tools, a gem and
	// the mineral deposits of the nature group.
	static readonly Vector3 SupplyCentre = SpawnCentre + new Vector3(0f, 0f, -80f);

	static void BuildSupplies(God god)
	{
		BuildFXManager(god.gameObject);
		god.GetComponentInChildren<CrashSite>().itemResources = new[] { new ItemPair("InflatableDomeKit", 1), new ItemPair("Apple", 2) };

		GameObject world = GameObject.Find("World");
		GameObject table = Solid("CraftingTable", world, SupplyCentre + new Vector3(10f, 0.5f, 0f), new Vector3(2f, 1f, 1f));
		table.AddComponent<PhotonView>();
		var crafting = table.AddComponent<CraftingTable>();
		crafting.objectName = "Crafting Table";
		crafting.capacity = 8;
		crafting.craftOptions = new[]
		{
			Recipe("Shovel", 1, new PlayerCraft.CraftRecipe("Iron", 4, false)),
			Recipe("GlassContainer", 1, new PlayerCraft.CraftRecipe("Sand", 5, false)),
			Recipe("Apple", 2, new PlayerCraft.CraftRecipe("Water", 10, true)),
		};

		GameObject crate = Solid("SupplyCrate", world, SupplyCentre + new Vector3(-10f, 0.5f, 0f), Vector3.one);
		crate.AddComponent<PhotonView>();
		var inventory = crate.AddComponent<ObjectInventory>();
		inventory.objectName = "Supply Crate";
		inventory.capacity = 6;
		inventory.SetInventory("0|Barrel|0|1|;1|AssaultRifle|0|1|;2|RifleMagazine|3|1|;");

		Trigger("Puddle", world, SupplyCentre + new Vector3(20f, 0f, -10f), new Vector3(4f, 4f, 4f)).AddComponent<Puddle>().liquidType = "Water";
		Trigger("Geyser", world, SupplyCentre + new Vector3(30f, 0f, -10f), new Vector3(4f, 6f, 4f)).AddComponent<Geyser>().gasType = "Oxygen";

		GameObject gem = Node("Gem", world);
		gem.transform.position = SupplyCentre + new Vector3(0f, 0.5f, -20f);
		gem.AddComponent<SphereCollider>().isTrigger = true;
		gem.AddComponent<GemPickUp>().SoundOnPickup = Resources.Load<AudioClip>("Audio/Blank");

		GameObject group = Node("Minerals", world.transform.Find("LevelDesign/NatureGroups").gameObject);
		group.AddComponent<PhotonView>();
		group.AddComponent<NatureGroupManager>().type = "Minerals";
		Deposit("IronDeposit", group, "Iron", SupplyCentre + new Vector3(-20f, 0f, -10f), 3);
		Deposit("CopperDeposit", group, "Copper", SupplyCentre + new Vector3(-30f, 0f, -10f), 1);
	}

	static void BuildFXManager(GameObject parent)
	{
		GameObject root = Node("FXManager", parent);
		root.AddComponent<PhotonView>();
		var fx = root.AddComponent<FXManager>();
		fx.pebbles = Child<ParticleSystem>(root, "Pebbles");
		// The dirt takes its colour from the sky and the view of the main camera.
		fx.dirt = Child<ParticleLighting>(root, "Dirt").GetComponent<ParticleSystem>();
		Node("Sounds", root);
		GameObject rockDestroy = Node("RockDestroy", root);
		rockDestroy.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("Audio/Blank");
		rockDestroy.SetActive(false);
		fx.Sound_RockDestroy = rockDestroy.transform;
		BuildHitEffects(fx);
	}

	// What hits show by the surface they strike: sparks, blood, spit and dirt thrown by crabs, the
	// hit sounds, bullet marks and the footprints left on the terrain.
	static void BuildHitEffects(FXManager fx)
	{
		GameObject root = fx.gameObject;
		Node("PockMarks", root);
		Node("FootSteps", root);
		fx.spark = Child<ParticleSystem>(root, "Spark");
		fx.bloodCreature = Child<ParticleSystem>(root, "BloodCreature");
		fx.bloodHuman = Child<ParticleSystem>(root, "BloodHuman");
		fx.bloodBig = Child<ParticleSystem>(root, "BloodBig");
		fx.spit = Child<ParticleSystem>(root, "Spit");
		fx.dirtCrab = Child<ParticleSystem>(root, "DirtCrab");
		fx.CreatureBloodPrefab = new[] { Resources.Load<Transform>("FX/CreatureBlood") };
		fx.PockMark = new[] { Resources.Load<Transform>("FX/PockMark") };
		fx.Footstep = new[] { Resources.Load<Transform>("FX/Footprint") };
		fx.Sound_DirtHit = Resources.Load<Transform>("FX/Sounds/DirtHit");
		fx.Sound_RockHit = Resources.Load<Transform>("FX/Sounds/RockHit");
		fx.Sound_BloodHit = Resources.Load<Transform>("FX/Sounds/BloodHit");
		fx.Sound_BloodHitBig = fx.Sound_BloodHit;
		fx.Sound_Spit = fx.Sound_BloodHit;
		fx.Sound_MetalHitMelee = Resources.Load<Transform>("FX/Sounds/MetalHit");
		fx.Sound_StoneHitMelee = Resources.Load<Transform>("FX/Sounds/StoneHit");
	}

	// Among what the crash site scatters on first play: a chisel and a charge pistol, weapons that
	// need no ammunition.
	static void BuildArmory(God god)
	{
		CrashSite crashSite = god.GetComponentInChildren<CrashSite>();
		crashSite.itemResources = crashSite.itemResources.Concat(new[] { new ItemPair("Chisel", 1), new ItemPair("Pistol", 1) }).ToArray();
	}

	// The supply crate and the crafting table name themselves in the target display when looked
	// at, and offer to open them from there.
	static void BuildContainerNames()
	{
		Transform world = GameObject.Find("World").transform;
		foreach (string name in new[] { "SupplyCrate", "CraftingTable" })
		{
			GameObject container = world.Find(name).gameObject;
			var hud = container.AddComponent<IHudableObject>();
			hud.displayName = container.GetComponent<InventoryNetworkManager>().objectName;
			hud.interactGameObject = container;
		}
	}

	static PlayerCraft.CraftOption Recipe(string result, int amount, params PlayerCraft.CraftRecipe[] cost)
	{
		return new PlayerCraft.CraftOption { resultPacket = new ItemPacket(result, amount, 1f, string.Empty), craftRecipe = cost };
	}

	// A deposit of fragments stacked one on another, each a metre-high block.
	static void Deposit(string name, GameObject group, string type, Vector3 position, int height)
	{
		GameObject root = Node(name, group);
		root.transform.position = position;
		var deposit = root.AddComponent<NatureObject>();
		deposit.type = type;
		deposit.displayNamePostfix = "Deposit";
		deposit.natureFragment = new NatureFragment[height];
		for (int i = 0; i < height; i++)
		{
			GameObject fragment = Solid("Fragment" + (i + 1), root, position + new Vector3(0f, 0.5f + i, 0f), Vector3.one);
			fragment.tag = "Stone";
			deposit.natureFragment[i] = fragment.AddComponent<NatureFragment>();
			deposit.natureFragment[i].type = type;
		}
	}

	static GameObject Solid(string name, GameObject parent, Vector3 position, Vector3 size)
	{
		GameObject go = Node(name, parent);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	static GameObject Trigger(string name, GameObject parent, Vector3 position, Vector3 size)
	{
		GameObject go = Node(name, parent);
		go.transform.position = position;
		var box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = size;
		return go;
	}

	// ---- small helpers ----

	static GameObject Node(string name, GameObject parent)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Node(name, parent).AddComponent<T>();
	}

	static Transform Point(string name, GameObject parent, Vector3 position)
	{
		Transform point = Node(name, parent).transform;
		point.position = position;
		return point;
	}

	static GameObject Canvas(string name, GameObject parent = null)
	{
		GameObject go = Node(name, parent);
		go.AddComponent<Canvas>();
		return go;
	}
}

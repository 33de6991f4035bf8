/*
 * Keeps the scene-level state for one loaded location and exposes the current one through static
 * accessors. Awake records which World is current; a second World moves the older one into
 * PreviousWorld so UnloadPreviousLevel can destroy it or fade it out later. Start applies gravity,
 * weather values and art for the location type. Update turns a square grid of RegionObjectsList
 * cells on and off around the player, polls a server for the newest build number, and handles
 * cheat keys. Static properties find named child containers, falling back to the world root, and
 * count or filter what they hold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class World : MonoBehaviour
{
	/// <summary>
	/// Holds the objects of one grid cell together with the cell's on/off state, so objects added
	/// later follow that state.
	/// </summary>
	[System.Serializable]
	public class RegionObjectsList
	{
		public List<RegionObject> objects;
		public bool isActive = true;
		
		public RegionObjectsList()
		{
			objects = new List<RegionObject>();
		}

		/// <summary>
		/// New entries take the list's current state right away, but only in play mode, so objects
		/// registered in the editor are not toggled.
		/// </summary>
		public void Add(RegionObject newObject)
		{
			if(objects == null)
				objects = new List<RegionObject>();

			objects.Add(newObject);

			if(Application.isPlaying)
			{
				if(isActive)
					newObject.Activate();
				else
					newObject.Deactivate();
			}
		}

		public void Remove(RegionObject deadObject)
		{
			if(objects == null)
				return;

			objects.Remove(deadObject);
		}

		public void Clear()
		{
			if(objects == null)
				objects = new List<RegionObject>();
			else
				objects.Clear();
		}

		/// <summary>
		/// Null entries are removed in place; stepping i back by one revisits the slot the next
		/// element shifted into, so none is skipped.
		/// </summary>
		public void Activate()
		{
			isActive = true;

			if(objects == null)
			{
				objects = new List<RegionObject>();
			}
			else
			{
				for(int i = 0;i < objects.Count;i++)
				{
					if(objects[i] == null)
					{
						objects.RemoveAt(i);
						i-=1;
					}
					else
					{
						objects[i].Activate();
					}
				}
			}
		}

		/// <summary>
		/// Same pass as Activate but switches each live object off; a list that was never filled
		/// gets an empty one.
		/// </summary>
		public void Deactivate()
		{
			isActive = false;

			if(objects == null)
			{
				objects = new List<RegionObject>();
			}
			else
			{
				for(int i = 0;i < objects.Count;i++)
				{
					if(objects[i] == null)
					{
						objects.RemoveAt(i);
						i-=1;
					}
					else
					{
						objects[i].Deactivate();
					}
				}
			}
		}
	}

	[System.Serializable]
	public class FadeObject
	{
		public GameObject obj;
		public bool useRendererAlbedoAlpha;
	}

	public enum UnloadSetting
	{
		DESTROY_IMMEDIATE,
		FADE_THEN_DESTROY
	}

	/// <summary>
	/// CurrentWorld is the most recently woken World; PreviousWorld stays set only until
	/// UnloadPreviousLevel runs.
	/// </summary>
	public static World CurrentWorld;
	public static World PreviousWorld;

	/// <summary>
	/// Once set by CheckBuildVersion, nothing in this class clears it, so the version poll in
	/// Update stops for the rest of the session.
	/// </summary>
	public static bool IsPlayingOldBuild;
	public static float LatestVersionNumber;

	public LocationType locationType = LocationType.Planet;

    [Header("World Settings")]
	public string locationName;
	public string celestialBodyName;
	public string celestialBodyOrbit;
	public LoadLevelManager loadLevelManager;
	public Transform localSpaceSystem;
	public GameObject[] worldArtObjects;
	public GameObject[] lowOrbitArtObjects;
	public int playerUtilityMaxCount;
	public int playerFurnitureMaxCount;

	public float lowOrbitAltitude = 2500;
	public float entryAltitude = 2000;
	public float maxFlightAltitude = 200;
	public float atmosphereHeight = 1000;
	public Vector3 defaultGravity = new Vector3(0, -30, 0);
	public Color snowColor = Color.white;
	public float maxSnowAmount = 10.0f;

	[Header("Terrain")]
	public Collider[] entranceTriggers;
	public TerrainCollider[] terrainColliders;

	[Header("Spawn Points")]
	public Transform quickPlayerSpawnPoint;
	public Transform[] playerUNESpawnPoint;
	public Transform[] playerOutlanderSpawnPoint;
	public Transform spaceStationPlayerSpawnPoint;
	public Transform spaceStationVehicleSawnPoint;

	[Header("Build Version Check")]
	public float buildVersionCheckRate = 5.0f;
	private float nextBuildVersionCheck { get; set; }

	[Header("Unload Settings")]
	public UnloadSetting unloadSetting;
	public FadeObject[] fadeObjects;

	[Header("Build Limits")]
	public int structureMaxCount = 40;
	public int utilityMaxCount = 50;
	public int furnitureMaxCount = 60;
	public int playerStructureMaxCount = 10;

	public float fadeTime = 3.0f;

	private bool kickOffCreation { get; set; }

	public bool drawGizmosWhenNotSelected;
	public bool drawGizmosDuringPlay;
	public Transform debugTarget;

	[Header("Region Optimizer")]
	public float size = 200;
	public Vector3 start = new Vector3(-2500, 0, 2000);
	public int gridNum = 10;
	/// <summary>
	/// -1 means no cell has been chosen yet, so the first UpdateRegion call always runs an
	/// activation pass.
	/// </summary>
	public int currentActiveRegion = -1;
	public float regionTestRate = 1.0f;
	private float nextRegionTestTime { get; set; }
	/// <summary>
	/// Indexed as x * gridNum + y; ClearRegionObjects sizes it to gridNum * gridNum when it is
	/// empty.
	/// </summary>
	public RegionObjectsList[] region;
	
	void Awake()
	{
		// A World already exists, so this one is taking over; settings and room joining stay as
		// they were.
		if(CurrentWorld != null)
		{
			PreviousWorld = CurrentWorld;
			CurrentWorld = this;
		}
		else
		{
			// The first World of a session also applies saved graphics settings and starts joining
			// a room.
			CurrentWorld = this;

			kickOffCreation = true;

			// Saved values are offset: with no stored value the quality level is 2 + 2 = 4, shadow
			// distance is 1 * 50 = 50, and the texture limit is |2 - 2| = 0; a stored 0 gives a
			// limit of 2.
			QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("GraphicsQuality", 2) + 2, true);
			QualitySettings.shadowDistance = PlayerPrefs.GetInt("ShadowDistance", 1) * 50;
			QualitySettings.masterTextureLimit = Mathf.Abs(PlayerPrefs.GetInt("MasterTextureLimit", 2) - 2);
		}
	}

	void Start()
	{
		if(kickOffCreation)
		{
			KickOffCreation();
		}

		AdjustLocationSettings();

		// A World that replaced an older one tells God the scene transition is complete.
		if(PreviousWorld != null)
		{
			God.Me.FinishSceneTransition();
		}
	}

	void KickOffCreation()
	{
		// In the campaign, single-player and private-universe modes, a first visit to the room
		// without a pod entry starts at the crash site; colony defense never does. Other modes
		// leave the flag unchanged.
		switch(MainMenu.CurrentGameMode)
		{
			case GameMode.ONLINE_CAMPAIGN:
			{
				if(!God.Me.enterInPod && UserStats.PlayerAvatar != null && UserStats.PlayerAvatar.IsFirstPlay(MultiplayerController.Me.roomToJoin))
				{
					God.Me.enterAtCrashSite = true;
				}
				break;
			}
			case GameMode.ONLINE_COLONYDEFENSE:
			{
				God.Me.enterAtCrashSite = false;
				break;
			}
			case GameMode.LOCAL_SINGLEPLAYER:
			{
				if(!God.Me.enterInPod && UserStats.PlayerAvatar != null && UserStats.PlayerAvatar.IsFirstPlay(MultiplayerController.Me.roomToJoin))
				{
					God.Me.enterAtCrashSite = true;
				}
				break;
			}
			case GameMode.ONLINE_PRIVATEUNIVERSE:
			{
				if(!God.Me.enterInPod && UserStats.PlayerAvatar != null && UserStats.PlayerAvatar.IsFirstPlay(MultiplayerController.Me.roomToJoin))
				{
					God.Me.enterAtCrashSite = true;
				}
				break;
			}
		}
		
		// Shows the loading screen at the multiplayer stage with its target set to 75% before the
		// room join starts.
		loadLevelManager.gameObject.SetActive(true);
		loadLevelManager.Initialize();
		loadLevelManager.SetState(ProgressState.MULTIPLAYER);
		loadLevelManager.SetDesiredProgress(0.75f);
		loadLevelManager.SetStatusSmall("Joining Room");
		
		MultiplayerController.InitializeFirstRoom();
	}

	void AdjustLocationSettings()
	{
		// Gravity is set for every location type; only Planet and LowOrbit pass atmosphere and
		// entry altitude to the weather manager.
		Physics.gravity = defaultGravity;

		switch(locationType)
		{
			case LocationType.Planet:
			{
				TOD_WeatherManager.Me.locationType = locationType;
				TOD_WeatherManager.Me.atmosphereHeight = atmosphereHeight;
				TOD_WeatherManager.Me.entryAltitude = entryAltitude;

				EnterPlanet();
				break;
			}
			case LocationType.LowOrbit:
			{
				TOD_WeatherManager.Me.locationType = locationType;
				TOD_WeatherManager.Me.atmosphereHeight = atmosphereHeight;
				TOD_WeatherManager.Me.entryAltitude = entryAltitude;

				EnterLowOrbit();
				break;
			}
			case LocationType.Space:
			{
				TOD_WeatherManager.Me.locationType = locationType;
				// In space no art is switched; the player is given this world's local space system
				// instead.
				Player.SpaceSystem = localSpaceSystem;
				break;
			}
		}
	}

	public void SetVehicleState()
	{
		// Terrain casts shadows only while the vehicle state is GAV_HIGH_ALTITUDE.
		if(Player.VehicleState == VehicleState.GAV_HIGH_ALTITUDE)
		{
			foreach(Terrain currentTerrain in Terrain.activeTerrains)
			{
				currentTerrain.castShadows = true;
			}
		}
		else
		{
			foreach(Terrain currentTerrain in Terrain.activeTerrains)
			{
				currentTerrain.castShadows = false;
			}
		}
	}

	/// <summary>
	/// After this the grid is gone; ClearRegionObjects must run again before registering objects or
	/// before Update tests regions.
	/// </summary>
	public void RemoveRegionObjects()
	{
		region = null;
	}

	public void ClearRegionObjects()
	{
		// A non-empty array keeps its length, so changing gridNum afterwards does not resize it;
		// every slot gets a new, active list.
		if(region == null || region.Length <= 0)
			region = new RegionObjectsList[gridNum * gridNum];
		
		for(int i = 0;i < region.Length;i++)
		{
			region[i] = new RegionObjectsList();
		}
	}

	/// <summary>
	/// Files the object under the cell closest to its position and returns that index, which the
	/// caller can keep for later removal.
	/// </summary>
	public int RegisterRegionObject(RegionObject regionObject)
	{
		int newRegion = FindNearestRegion(regionObject.transform.position);
		region[newRegion].Add(regionObject);

		return newRegion;
	}

	public void RegisterRegionObject(RegionObject regionObject, int regionIdx)
	{
		region[regionIdx].Add(regionObject);
	}

	/// <summary>
	/// Uses the index stored on the object, so it must match the cell it was registered in.
	/// </summary>
	public void RemoveRegionObject(RegionObject regionObject)
	{
		region[regionObject.region].Remove(regionObject);
	}

	void Update()
	{
		// Region tests run at most once per regionTestRate seconds and only when a player exists.
		if(Time.time > nextRegionTestTime && Player.Transform != null)
		{
			UpdateRegion();
		}

		// The version poll runs only in persistent online play, not in quick level tests, and not
		// once the build is already flagged old.
		if(!God.Me.quickLevelTest && MainMenu.IsPlayingPersistentOnlineMode && !IsPlayingOldBuild && Time.time > nextBuildVersionCheck)
		{
			CheckBuildVersionOnline();
		}
		
		if(God.Cheat)
		{
			DebugInput();
		}
	}

	void CheckBuildVersionOnline()
	{
		// The next time is set before the coroutine starts, so Update will not start a second
		// request on the next frame; with the default 5 the gap is 300 seconds.
		nextBuildVersionCheck = Time.time + buildVersionCheckRate * 60;
	
		StartCoroutine("CheckBuildVersion");
	}

	IEnumerator CheckBuildVersion()
    {
		string info = null;
		WWW info_get = null;
		string url = Config.PHP.GetLatestBuildVersion;

		info_get = new WWW(url);
            
    	// Waits for the request to finish before reading error or text.
    	yield return info_get;
		
        if (!string.IsNullOrEmpty(info_get.error))
        {
            print ("There was an error: " + info_get.error);
        }
        else
        {
            print ("Returned " + info_get.text);
			info = info_get.text;
			
			info = info.Trim();
			
			// Invariant culture makes "0.98" parse the same on every locale; if parsing fails,
			// TryParse leaves LatestVersionNumber at 0.
			if(float.TryParse(info, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out LatestVersionNumber))
			{
				// The running build counts as old when the server reports any number above 0.976.
				if(0.976f < LatestVersionNumber)
				{
					IsPlayingOldBuild = true;
				}
			}
			else
			{	
				print ("Could not parse return string to version number");
			}
 		}
	}

	/// <summary>
	/// Only a change of cell triggers work: the new cell and its up to eight neighbours are
	/// switched on, and every other cell is switched off.
	/// </summary>
	void UpdateRegion()
	{
		nextRegionTestTime = Time.time + regionTestRate;

		int newlyActiveRegion = FindNearestRegion(Player.Transform.position);
		
		if(newlyActiveRegion != currentActiveRegion)
		{
			List<int> neighborRegions = GetNeighborRegions(newlyActiveRegion);
			
			for(int i = 0;i < region.Length;i++)
			{
				if(i == newlyActiveRegion || neighborRegions.Contains(i))
				{
					region[i].Activate();
				}
				else
				{
					region[i].Deactivate();
				}
			}
			
			currentActiveRegion = newlyActiveRegion;
		}
	}

	/// <summary>
	/// Picks the cell whose grid point is closest, using Vector3Extensions.NoHeight on the offset;
	/// ties keep the earlier cell. With start (-2500,0,2000), size 200 and gridNum 10, a position
	/// at (-2100, y, 2650) is 2 steps along x and 3.25 along z, so it lands in x=2, y=3, index 23.
	/// It returns -1 when gridNum is 0 or less.
	/// </summary>
	public int FindNearestRegion(Vector3 position)
	{
		int nearestRegion = -1;
		float nearestDistance = -1;

		for(int x = 0;x < gridNum;x++)
		{
			for(int y = 0;y < gridNum;y++)
			{
				float foo = Vector3Extensions.NoHeight(start + Vector3.right * size * x + Vector3.forward * size * y - position).sqrMagnitude;
				
				if(nearestDistance < 0 || foo < nearestDistance)
				{
					nearestRegion = (x * gridNum + y);
					nearestDistance = foo;
				}
			}
		}

		return nearestRegion;
	}

	/// <summary>
	/// True when grid is the flat index of cell (x, y).
	/// </summary>
	bool IsRegion(int grid, int x, int y)
	{
		return grid == CoorToGrid(x, y);
	}

	bool ContainsRegion(List<int> grids, int x, int y)
	{
		foreach(int region in grids)
		{
			if(IsRegion(region, x, y))
				return true;
		}

		return false;
	}

	/// <summary>
	/// Bounds checks drop neighbours past the grid edge, so a corner cell gets 3, an edge cell 5
	/// and an inner cell 8. For grid 23 with gridNum 10 the result is 12, 13, 14, 22, 24, 32, 33,
	/// 34.
	/// </summary>
	List<int> GetNeighborRegions(int grid)
	{
		List<int> output = new List<int>();

		int x, y;
		GridToCoor(grid, out x, out y);

		if(x > 0 && y > 0) output.Add((x - 1) * gridNum + (y - 1));
		if(x > 0) output.Add((x - 1) * gridNum + (y));
		if(x > 0 && y < (gridNum - 1)) output.Add((x - 1) * gridNum + (y + 1));

		if(y > 0) output.Add((x * gridNum) + (y - 1));
		if(y < (gridNum - 1)) output.Add((x * gridNum) + (y + 1));

		if(x < (gridNum - 1) && y > 0) output.Add((x + 1) * gridNum + (y - 1));
		if(x < (gridNum - 1)) output.Add((x + 1) * gridNum + (y));
		if(x < (gridNum - 1) && y < (gridNum - 1)) output.Add((x + 1) * gridNum + (y + 1));

		return output;
	}

	/// <summary>
	/// Inverse of CoorToGrid: with gridNum 10, grid 23 gives x=2, y=3.
	/// </summary>
	void GridToCoor(int grid, out int x, out int y)
	{
		x = grid / gridNum;
		y = grid % gridNum;
	}

	int CoorToGrid(int x, int y)
	{
		return (x * gridNum) + y;
	}

	void DebugInput()
	{
		TOD_Time.Me.DebugInput();
		TOD_WeatherManager.Me.DebugInput();

		// The cheat keys below work only while Right Shift is held and none of Slash, Period or
		// Comma is pressed.
		if(!Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.Slash) || Input.GetKey(KeyCode.Period) || Input.GetKey(KeyCode.Comma))
			return;
		
		if(Input.GetKeyDown(KeyCode.Home))
		{
			// Home shows or hides every creature at once; keys 1 to 6 spawn a droid or a vehicle
			// in front of the player.
			CreatureParent.gameObject.SetActive(!CreatureParent.gameObject.activeSelf);
		}
		
		if(Input.GetKeyDown(KeyCode.Alpha1))
		{
			BuildDroid_Repair();
        }
		if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			BuildVehicle_Hovercraft();
        }
		if(Input.GetKeyDown(KeyCode.Alpha3))
		{
			BuildVehicle_GAV();
        }
		if(Input.GetKeyDown(KeyCode.Alpha4))
		{
			BuildVehicle_Rover();
        }
		if(Input.GetKeyDown(KeyCode.Alpha5))
		{
			BuildVehicle_Mech();
        }
		if(Input.GetKeyDown(KeyCode.Alpha6))
		{
			BuildSpaceship_Spaceship();
		}
	}

	Vector3 GetSpawnPos()
	{
		// Aims 20 units in front of the player.
		return GetSpawnPos(Player.Transform.position + Player.Transform.forward * 20);
	}

	public Vector3 GetSpawnPos(Vector3 position)
	{
		// The ray starts 50 units above the point and reaches 200 down, so it finds ground between
		// 50 above and 150 below it. With no hit, the raised point is returned.
		position += Vector3.up * 50;
		RaycastHit hit;
		
		if(Physics.Raycast(position, -Vector3.up, out hit, 200, God.Me.groundMask))
		{
			position = hit.point;
		}
		
		return position;
	}
	
	void BuildDroid_Repair()
	{
		God.Me.SpawnNewDroidSceneObject("RepairDroid", GetSpawnPos(), Quaternion.identity);
	}

	void BuildVehicle_Hovercraft()
	{
		God.Me.SpawnNewVehicleSceneObject("Hovercraft", GetSpawnPos(), Quaternion.identity);
	}
	
	void BuildVehicle_GAV()
	{
		God.Me.SpawnNewVehicleSceneObject("GAV", GetSpawnPos(), Quaternion.identity);
	}
	
	void BuildVehicle_Rover()
	{
		God.Me.SpawnNewVehicleSceneObject("Rover", GetSpawnPos(), Quaternion.identity);
	}

	void BuildVehicle_Mech()
	{
		God.Me.SpawnNewVehicleSceneObject("Mech", GetSpawnPos(), Quaternion.identity);
	}

	void BuildSpaceship_Spaceship()
	{
		God.Me.SpawnNewVehicleSceneObject("SpaceShip", GetSpawnPos(), Quaternion.identity);
	}
	
	IEnumerator FadeObjectThenDestroy()
	{
		// The world's own content is hidden first; the fade objects are then parented here and
		// shown, so they are the only visible part.
		foreach(Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
		
		foreach(FadeObject fadeObject in fadeObjects)
		{
			fadeObject.obj.transform.parent = transform;
			fadeObject.obj.SetActive(true);
		}

		float startTime = Time.time;
		float lerpValue = 0.0f;

		// lerpValue rises from 0 by elapsed time over fadeTime; the loop ends on the first frame
		// where it reaches 1.
		while(lerpValue < 1.0f)
		{
			foreach(FadeObject fadeObject in fadeObjects)
			{
				PerformFade(fadeObject, lerpValue);
			}

			yield return null;

			lerpValue = (Time.time - startTime) / fadeTime;
		}

		// Destroying the world also removes the fade objects, which are now its children.
		Destroy(gameObject);
	}

	void PerformFade(FadeObject fadeObject, float lerpValue)
	{
		// Only objects flagged to use the albedo alpha fade; the others stay fully visible until
		// the world is destroyed.
		if(fadeObject.useRendererAlbedoAlpha)
		{
			Renderer renderer = fadeObject.obj.GetComponent<Renderer>();
			
			// Unity's Renderer.materials gives this renderer its own material instances, so the
			// fade does not change shared assets.
			foreach(Material material in renderer.materials)
			{
				Color color = material.GetColor("_Color");
				// Alpha runs from 1 down to 0; at lerpValue 0.25 it is 0.75.
				color.a = Mathf.Lerp(1, 0, lerpValue);
				material.SetColor("_Color", color);
			}
		}
	}

	/// <summary>
	/// Removes the replaced world in the way its unloadSetting asks for, then forgets it; the call
	/// does nothing when there is no previous world.
	/// </summary>
	public static void UnloadPreviousLevel()
	{
		if(PreviousWorld != null)
		{
			switch(PreviousWorld.unloadSetting)
			{
				case UnloadSetting.DESTROY_IMMEDIATE:
				{
					Destroy(PreviousWorld.gameObject);
					break;
				}
				case UnloadSetting.FADE_THEN_DESTROY:
				{
					// The coroutine runs on the old world itself and ends by destroying it.
					PreviousWorld.StartCoroutine("FadeObjectThenDestroy");
					break;
				}
			}
			
			PreviousWorld = null;
		}
	}

	/// <summary>
	/// Swaps planet art for low-orbit art and stops drawing terrain heightmaps, trees and foliage.
	/// </summary>
	public void EnterLowOrbit()
	{
		for(int i = 0;i < worldArtObjects.Length;i++)
		{
			worldArtObjects[i].SetActive(false);
		}

		for(int i = 0;i < lowOrbitArtObjects.Length;i++)
		{
			lowOrbitArtObjects[i].SetActive(true);
		}

		for(int i = 0;i < Terrain.activeTerrains.Length;i++)
		{
			Terrain.activeTerrains[i].drawHeightmap = false;
			Terrain.activeTerrains[i].drawTreesAndFoliage = false;
		}
	}

	public void EnterPlanet()
	{
		for(int i = 0;i < worldArtObjects.Length;i++)
		{
			worldArtObjects[i].SetActive(true);
		}
		
		for(int i = 0;i < lowOrbitArtObjects.Length;i++)
		{
			lowOrbitArtObjects[i].SetActive(false);
		}
		
		for(int i = 0;i < Terrain.activeTerrains.Length;i++)
		{
			Terrain.activeTerrains[i].drawHeightmap = true;
			Terrain.activeTerrains[i].drawTreesAndFoliage = true;
		}
	}

	/// <summary>
	/// Team member IDs 1 to 3 map to spawn points 0 to 2 of the player's faction; any other ID or
	/// faction returns null.
	/// </summary>
	public static Transform ColonyDefenseBase
	{
		get
		{
			if(CurrentWorld == null)
			{
				return null;
			}
			else if(UserStats.Faction == AvatarFaction.UNE)
			{
				switch(UserStats.PlayerAvatar.teamMemberID)
				{
					case 1: return CurrentWorld.playerUNESpawnPoint[0];
					case 2: return CurrentWorld.playerUNESpawnPoint[1];
					case 3: return CurrentWorld.playerUNESpawnPoint[2];
				}
			}
			else if(UserStats.Faction == AvatarFaction.OUTLANDER)
			{
				switch(UserStats.PlayerAvatar.teamMemberID)
				{
					case 1: return CurrentWorld.playerOutlanderSpawnPoint[0];
					case 2: return CurrentWorld.playerOutlanderSpawnPoint[1];
					case 3: return CurrentWorld.playerOutlanderSpawnPoint[2];
				}
			}
			
			return null;
		}
	}
	
	/// <summary>
	/// Cycles forward through teammates of the same faction, 1 to 2 to 3 and back to 1, among the
	/// direct children of PlayerParent; null when that teammate is not present.
	/// </summary>
	public static Transform NextTeamMate
	{
		get
		{
			if(CurrentWorld == null)
			{
				return null;
			}
			
			List<PlayerControl> teamMembers = PlayerParent.GetImmediateChildrenComponents<PlayerControl>();

			if(UserStats.Faction == AvatarFaction.UNE)
			{
				switch(UserStats.PlayerAvatar.teamMemberID)
				{
					case 1:
					{
						foreach(PlayerControl foo in teamMembers)
						{
							if(foo != null && foo.avatarSettings.faction == AvatarFaction.UNE && foo.avatarSettings.teamMemberID == 2) 
								return foo.transform;
						}
						break;
					}
					case 2:
					{
						foreach(PlayerControl foo in teamMembers)
						{
							if(foo != null && foo.avatarSettings.faction == AvatarFaction.UNE && foo.avatarSettings.teamMemberID == 3) 
								return foo.transform;
						}
						break;
					}
					case 3:
					{
						foreach(PlayerControl foo in teamMembers)
						{
							if(foo != null && foo.avatarSettings.faction == AvatarFaction.UNE && foo.avatarSettings.teamMemberID == 1) 
								return foo.transform;
						}
						break;
					}
				}
			}
			else if(UserStats.Faction == AvatarFaction.OUTLANDER)
			{
				switch(UserStats.PlayerAvatar.teamMemberID)
				{
					case 1:
					{
						foreach(PlayerControl foo in teamMembers)
						{
							if(foo != null && foo.avatarSettings.faction == AvatarFaction.OUTLANDER && foo.avatarSettings.teamMemberID == 2) 
								return foo.transform;
						}
						break;
					}
					case 2:
					{
						foreach(PlayerControl foo in teamMembers)
						{
							if(foo != null && foo.avatarSettings.faction == AvatarFaction.OUTLANDER && foo.avatarSettings.teamMemberID == 3) 
								return foo.transform;
						}
						break;
					}
					case 3:
					{
						foreach(PlayerControl foo in teamMembers)
						{
							if(foo != null && foo.avatarSettings.faction == AvatarFaction.OUTLANDER && foo.avatarSettings.teamMemberID == 1) 
								return foo.transform;
						}
						break;
					}
				}
			}

			return null;
		}
	}
	
	/// <summary>
	/// Same search as NextTeamMate in reverse order: 1 to 3, 2 to 1, 3 to 2.
	/// </summary>
	public static Transform PrevTeamMate
	{
		get
		{
			if(CurrentWorld == null)
			{
				return null;
			}

			List<PlayerControl> teamMembers = PlayerParent.GetImmediateChildrenComponents<PlayerControl>();

			if(UserStats.Faction == AvatarFaction.UNE)
			{
				switch(UserStats.PlayerAvatar.teamMemberID)
				{
					case 1:
					{
						foreach(PlayerControl foo in teamMembers)
						{
							if(foo != null && foo.avatarSettings.faction == AvatarFaction.UNE && foo.avatarSettings.teamMemberID == 3) 
								return foo.transform;
						}
						break;
					}
					case 2:
					{
						foreach(PlayerControl foo in teamMembers)
						{
							if(foo != null && foo.avatarSettings.faction == AvatarFaction.UNE && foo.avatarSettings.teamMemberID == 1) 
								return foo.transform;
						}
						break;
					}
					case 3:
					{
						foreach(PlayerControl foo in teamMembers)
						{
							if(foo != null && foo.avatarSettings.faction == AvatarFaction.UNE && foo.avatarSettings.teamMemberID == 2) 
								return foo.transform;
						}
						break;
					}
				}
			}
			else if(UserStats.Faction == AvatarFaction.OUTLANDER)
			{
				switch(UserStats.PlayerAvatar.teamMemberID) 
				{
					case 1:
					{
						foreach(PlayerControl foo in teamMembers)
						{
							if(foo != null && foo.avatarSettings.faction == AvatarFaction.OUTLANDER && foo.avatarSettings.teamMemberID == 3) 
								return foo.transform;
						}
						break;
					}
					case 2:
					{
						foreach(PlayerControl foo in teamMembers)
						{
							if(foo != null && foo.avatarSettings.faction == AvatarFaction.OUTLANDER && foo.avatarSettings.teamMemberID == 1) 
								return foo.transform;
						}
						break;
					}
					case 3:
					{
						foreach(PlayerControl foo in teamMembers)
						{
							if(foo != null && foo.avatarSettings.faction == AvatarFaction.OUTLANDER && foo.avatarSettings.teamMemberID == 2)
								return foo.transform;
						}
						break;
					}
				}
			}

			return null;
		}
	}

	/// <summary>
	/// Each container property looks up a named child of the current world and falls back to the
	/// world root when that child is absent.
	/// </summary>
	public static Transform StructureParent
	{
		get
		{
			if(CurrentWorld == null) return null;
			
			Transform structureParent = CurrentWorld.transform.Find("Structures");
			
			if(structureParent != null)
				return structureParent;

			return CurrentWorld.transform;
		}
	}

	/// <summary>
	/// Counts direct children only; deeper objects are not counted.
	/// </summary>
	public static int CurrentStructureCount
	{
		get
		{
			if(CurrentWorld == null) return 0;
			
			List<StructureObject> structures = StructureParent.GetImmediateChildrenComponents<StructureObject>();
			
			return structures.Count;
		}
	}

	public static int CurrentPlayerStructureCount
	{
		get
		{
			if(CurrentWorld == null) return 0;
			
			List<StructureObject> structures = StructureParent.GetImmediateChildrenComponents<StructureObject>();
			
			int totalCount = 0;
			foreach(StructureObject structure in structures)
			{
				if(structure.IsOwnedByAvatar(UserStats.AvatarID))
					totalCount++;
			}
			
			return totalCount;
		}
	}

	/// <summary>
	/// Returns null without a world, otherwise a list that may be empty; items are removed in
	/// place, and stepping i back rechecks the shifted slot.
	/// </summary>
	public static List<StructureObject> GetOwnedStructures(string type)
	{
		if(CurrentWorld == null)
			return null;
		
		List<StructureObject> ownedStructures = StructureParent.GetImmediateChildrenComponents<StructureObject>();

		for(int i = 0;i < ownedStructures.Count;i++)
		{
			if(!ownedStructures[i].IsOwnedByAvatar(UserStats.AvatarID) || ownedStructures[i].type != type)
			{
				ownedStructures.RemoveAt(i);
				i--;
			}
		}
			
		return ownedStructures;
	}

	public static Transform UtilityParent
	{
		get
		{
			if(CurrentWorld == null) return null;
			
			Transform utilityParent = CurrentWorld.transform.Find("Utilities");
			
			if(utilityParent != null)
				return utilityParent;

			return CurrentWorld.transform;
		}
	}

	public static int CurrentUtilityCount
	{
		get
		{
			if(CurrentWorld == null) return 0;
			
			List<StructureObject> utilities = UtilityParent.GetImmediateChildrenComponents<StructureObject>();
			
			return utilities.Count;
		}
	}

	public static int CurrentPlayerUtilityCount
	{
		get
		{
			if(CurrentWorld == null) return 0;
			
			List<StructureObject> utilites = UtilityParent.GetImmediateChildrenComponents<StructureObject>();
			
			int totalCount = 0;
			foreach(StructureObject utility in utilites)
			{
				if(utility.IsOwnedByAvatar(UserStats.AvatarID))
					totalCount++;
			}
			
			return totalCount;
		}
	}

	/// <summary>
	/// Same filter as GetOwnedStructures applied to the utilities container: this avatar's items of
	/// the given type.
	/// </summary>
	public static List<StructureObject> GetOwnedUtilities(string type)
	{
		if(CurrentWorld == null)
			return null;
		
		List<StructureObject> ownedUtilities = UtilityParent.GetImmediateChildrenComponents<StructureObject>();
		
		for(int i = 0;i < ownedUtilities.Count;i++)
		{
			if(!ownedUtilities[i].IsOwnedByAvatar(UserStats.AvatarID) || ownedUtilities[i].type != type)
			{
				ownedUtilities.RemoveAt(i);
				i--;
			}
		}
		
		return ownedUtilities;
	}

	public static Transform FurnitureParent
	{
		get
		{
			if(CurrentWorld == null) return null;
			
			Transform furnitureParent = CurrentWorld.transform.Find("Furniture");
			
			if(furnitureParent != null)
				return furnitureParent;

			return CurrentWorld.transform;
		}
	}

	public static int CurrentFurnitureCount
	{
		get
		{
			if(CurrentWorld == null) return 0;
			
			List<Furniture> pieces = FurnitureParent.GetImmediateChildrenComponents<Furniture>();
			
			return pieces.Count;
		}
	}

	/// <summary>
	/// Counts the direct furniture children that belong to this user's avatar.
	/// </summary>
	public static int CurrentPlayerFurnitureCount
	{
		get
		{
			if(CurrentWorld == null) return 0;
			
			List<Furniture> pieces = FurnitureParent.GetImmediateChildrenComponents<Furniture>();
			
			int totalCount = 0;
			foreach(Furniture piece in pieces)
			{
				if(piece.IsOwnedByAvatar(UserStats.AvatarID))
					totalCount++;
			}
			
			return totalCount;
		}
	}

	public static Transform PickupParent
	{
		get
		{
			if(CurrentWorld == null) return null;
			
			// Tries "Pickups" first, then "Objects", then the world root.
			Transform itemParent = CurrentWorld.transform.Find("Pickups");
			
			if(itemParent != null)
				return itemParent;

			itemParent = CurrentWorld.transform.Find("Objects");
			
			if(itemParent != null)
				return itemParent;

			return CurrentWorld.transform;
		}
	}

	public static Transform VehicleParent
	{
		get
		{
			if(CurrentWorld == null) return null;

			Transform vehicleParent = CurrentWorld.transform.Find("Vehicles");

			if(vehicleParent != null)
				return vehicleParent;
			
			return CurrentWorld.transform;
		}
	}

	public static Transform DroidParent
	{
		get
		{
			if(CurrentWorld == null) return null;

			Transform droidParent = CurrentWorld.transform.Find("Droids");
			
			if(droidParent != null)
				return droidParent;
			
			return CurrentWorld.transform;
		}
	}

	public static Transform PlayerParent
	{
		get
		{
			if(CurrentWorld == null) return null;

			Transform playerParent = CurrentWorld.transform.Find("Players");
						
			if(playerParent != null)
				return playerParent;
			
			return CurrentWorld.transform;
		}
	}

	public static Transform CreatureParent
	{
		get
		{
			if(CurrentWorld == null) return null;
			
			Transform creatureParent = CurrentWorld.transform.Find("Creatures");

			if(creatureParent != null)
				return creatureParent;
			
			return CurrentWorld.transform;
		}
	}

	/// <summary>
	/// Returns the first manager under LevelDesign/NatureGroups whose type matches, or null if none
	/// does.
	/// </summary>
	public static NatureGroupManager GetNatureGroupManager(string type)
	{
		if(CurrentWorld == null) return null;
		
		// Unity's GetComponentsInChildren with no argument skips inactive objects, so a disabled
		// group is never matched.
		NatureGroupManager[] natureGroupManagers = CurrentWorld.transform.Find("LevelDesign/NatureGroups").GetComponentsInChildren<NatureGroupManager>();
		foreach(NatureGroupManager ngManager in natureGroupManagers)
		{
			if(ngManager.type == type)
				return ngManager;
		}
		
		return null;
	}
}

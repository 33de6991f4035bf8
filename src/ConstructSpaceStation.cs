using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds a random station each Start: a design pass fills m_design, then a spawn pass instantiates
/// it and chains modules with FixedJoints from cockpit to engine.
/// </summary>
public class ConstructSpaceStation : MonoBehaviour
{

	/// <summary>
	/// One slot of the main pipeline; designBranches is filled only for pivot modules, with one
	/// prefab list per pivot door.
	/// </summary>
	public class ModuleDesign
	{
		public SpaceStationModule modulePrefab;
		public bool	isBranch;
		public List<SpaceStationModule>[] designBranches;

		public ModuleDesign(SpaceStationModule Prefab, bool IsBranch)
		{
			modulePrefab = Prefab;
			isBranch = IsBranch;
		}
	}

	/// <summary>
	/// Records which pipeline slot got a pivot prefab, so the centrifuge placement can look up its
	/// door count and index.
	/// </summary>
	public class PivotModuleDesign
	{
		public SpaceStationModule modulePrefab;
		public int designIndex;

		public PivotModuleDesign(SpaceStationModule Prefab, int Index)
		{
			modulePrefab = Prefab;
			designIndex = Index;
		}
	}

	/// <summary>
	/// A pickable prefab with a usage cap; the counter is not serialized and must be cleared by
	/// Reset before each design pass.
	/// </summary>
	[System.Serializable]
	public class DynamicModule
	{
		public SpaceStationModule prefab;
		private int m_currentInstances;
		public int maxOccurance = 2;

		public bool IsMaxedOut()
		{
			return (m_currentInstances >= maxOccurance);
		}
	
		public void Reset()
		{
			m_currentInstances = 0;
		}
	
		public void Add()
		{
			m_currentInstances++;
		}
	}


	/// <summary>
	/// Static so hazards can find the spawned modules without a reference; set in Awake so it is
	/// ready before any Start reads it.
	/// </summary>
	public static Transform		SpaceStationContainer;

	[Header("Position")]
	public Vector3				startPosition; 
	public Transform			parentContainer;
		
	[Header("End Modules")]
	public SpaceStationModule	cockpitModule;
	public SpaceStationModule	engineModule;
	public SpaceStationModule[]	branchEndModules;
	public SpaceStationModule[]	centrifugePipelineModules;
	
	[Header("Joint Stats")]
	public float				jointBreakForce = 100000000f;
	public float				jointBreakTorque = 100000000f;
	
	[Header("Dynamic Modules")]
	public Vector2				numberOfPipelineModules = new Vector2(7, 10);
	public Vector2				numberOfPivotModules = new Vector2(1, 2);
	public Vector2				branchLengthLimits = new Vector2(3, 5);

	public DynamicModule[]		pipelineModules;
	public DynamicModule[]		pivotModules;

	private int					m_pipelineLength;
	private ModuleDesign[]		m_design;

	/// <summary>
	/// Average position of the pipeline modules after spawning, used as the aim point for meteor
	/// showers and overshoot checks.
	/// </summary>
	public static Vector3		SpaceStationCenterPivot = Vector3.zero;
	
	
	private void Awake()
	{
		SpaceStationContainer = parentContainer;
	}

	private void Start()
	{
		// Counters persist across regenerations, so without this the caps would already be reached
		// on the second build.
		ResetDynamicModules();
		
		DesignSpaceStation();
		SpawnSpaceStation();
	}

	private void ResetDynamicModules()
	{
		foreach (var dynamicModule in pipelineModules)
		{
			dynamicModule.Reset();
		}

		foreach (var pivotModule in pivotModules)
		{
			pivotModule.Reset();
		}
	}
	
	// create a design of the space station
	private void DesignSpaceStation()
	{
		// determine the amount of modules to be used in pipeline
		m_pipelineLength = Random.Range((int)numberOfPipelineModules.x, (int)numberOfPipelineModules.y + 1);
		
		// add 2:
		int modulesToBeUsed = m_pipelineLength + 2;

		// create array:
		m_design = new ModuleDesign[modulesToBeUsed];

		// Pipeline slots run from 1 to m_pipelineLength; ShuffleDynamicModules advances this index
		// past them so the engine lands at the end.
		int currentDesignIdx = 0;
		
		// add cockpit:
		m_design[currentDesignIdx++] = new ModuleDesign(cockpitModule, false);
		
		// select and add dynamic modules to array of object perfabs:
		ShuffleDynamicModules(ref currentDesignIdx);

		// add engine:
		m_design[currentDesignIdx++] = new ModuleDesign(engineModule, false);
	}
	
	/// <summary>
	/// Each module's front door is placed at the previous back door, so modules must be spawned in
	/// design order.
	/// </summary>
	private void SpawnSpaceStation()
	{
		// determine start position:
		Vector3 spawnPosition = startPosition;
		
		SpaceStationModule previousModule = null;

		SpaceStationCenterPivot = Vector3.zero;
		
		// assemble space station:
		foreach (var byProduct in m_design)
		{
			// Null slots are skipped, but they still count in the divisor used for the center
			// pivot below.
			if (byProduct == null || byProduct.modulePrefab == null)
			{
                Debug.Log("Could not spawn module. Missing Reference.");
                continue;
			}
			
			// create module:
			SpaceStationModule currentModule = Instantiate(byProduct.modulePrefab, Vector3.zero, Quaternion.identity) as SpaceStationModule;
			
			// position this module:
			currentModule.PositionFrontDoor(spawnPosition);
			
			// determine spawn point of next module:
			spawnPosition = currentModule.GetBackDoorPosition();
			
			// set module to a parent trasform:
			if (parentContainer != null)
			{
				currentModule.transform.parent = parentContainer;
			}
			
			// Positions are summed here and divided after the loop to get the average.
			SpaceStationCenterPivot += currentModule.transform.position;
			
			// create branches if need:
			if (byProduct.isBranch)
			{
				// Branches are spawned from this module's pivot doors before the next pipeline
				// module is joined.
				SpawnBranches(byProduct, currentModule);
			}

			// connect this module with the previous one:
			if (previousModule != null)
			{
				// The joint sits on the earlier module and points at the later one; Kill relies on
				// this direction when it looks for joints to remove.
				FixedJoint newJoint = previousModule.gameObject.AddComponent<FixedJoint>();
	
				newJoint.connectedBody = currentModule.GetComponent<Rigidbody>();
			    newJoint.breakForce = jointBreakForce;
			    newJoint.breakTorque = jointBreakTorque;
				
				currentModule.JointParentModule = previousModule; // set up backwards pointer.
			}

			// store this module for future iterations:
			previousModule = currentModule;
		}

		// The divisor is the slot count, including skipped slots; with none skipped it is the
		// plain average of module positions.
		SpaceStationCenterPivot /= m_design.Length;
	}

	/// <summary>
	/// Fills pipeline slots currentIdx..m_pipelineLength: pivots are placed first, then
	/// centrifuges, then plain modules fill the gaps, and branches are designed for pivots.
	/// </summary>
	private void ShuffleDynamicModules(ref int currentIdx)
	{
		int randomIdx = 0;
		DynamicModule selectedDynamicModule = null;
		SpaceStationModule selectedCentrifugeModule = null;
		List<DynamicModule> listValidDynamicModules = new List<DynamicModule>();
		List<SpaceStationModule> listValidCentrifugeModules = new List<SpaceStationModule>();
	
		// select pivot modules:
		int numPivotModules = Random.Range((int)numberOfPivotModules.x, (int)numberOfPivotModules.y + 1);
		PivotModuleDesign[] pivotModules = new PivotModuleDesign[numPivotModules];
		// Pivot slots are drawn from the pipeline range; the final 3 is passed as is to the
		// helper.
		List<int> listOfPivotModuleIndices = Utilities.Helpers.RandomHandFromRange(currentIdx, m_pipelineLength, numPivotModules, 3);
		if (this.pivotModules != null && this.pivotModules.Length>0)
		{
			for (int i=0; i<listOfPivotModuleIndices.Count; i++)
			{
				// choose from available pivot modules:
				listValidDynamicModules.Clear();
				foreach (var dynamicModule in this.pivotModules)
				{
					if (dynamicModule != null && dynamicModule.prefab != null && !dynamicModule.IsMaxedOut())
					{
						listValidDynamicModules.Add(dynamicModule);
					}
				}
				if (listValidDynamicModules.Count <= 0)
				{
					Debug.Log ("No valid pivot modules where found. Either pivotModules array is empty, or the maxOccurance has been reached on all available modules.");
				}
				// If the list is empty this still indexes it and throws; the log above only
				// reports the cause.
				randomIdx = Random.Range(0, listValidDynamicModules.Count);
			
				selectedDynamicModule = listValidDynamicModules[randomIdx];
				
				m_design[listOfPivotModuleIndices[i]] = new ModuleDesign(selectedDynamicModule.prefab, true);
				selectedDynamicModule.Add();
				
				pivotModules[i] = new PivotModuleDesign(selectedDynamicModule.prefab, listOfPivotModuleIndices[i]);
			}
		}
		// Shuffled so the first odd or even door pivot found below is not always the earliest one
		// in the pipeline.
		Utilities.Helpers.Shuffle(ref pivotModules);		
		
		
		// determine which pivot module will contain a centrifuge on the even or odd door:
		int  idxOfPivotModuleWithCentrifuge = -1;
		// 1 means one centrifuge, on an odd door count pivot or a single pipeline slot; 2 means a
		// pair, on an even door count pivot or two pipeline slots.
		int centrifugeType = (Random.value>0.5f) ? 2 : 1;
			if (centrifugeType == 1)
		{
			// chose odd door pivot module:
			foreach (var pivotModuleDesign in pivotModules)
			{
				if (pivotModuleDesign != null && pivotModuleDesign.modulePrefab.pivotDoors.Length % 2 == 1)
				{
					idxOfPivotModuleWithCentrifuge = pivotModuleDesign.designIndex;
					break;
				}
			}
			
			// fail-up: possible situations where no eligible module could be used:
			if (idxOfPivotModuleWithCentrifuge == -1 || Random.value > 0.5f)
			{
				// create a centrifuge pipeline module:
				idxOfPivotModuleWithCentrifuge = -1;
				// Candidate slots exclude 0, the cockpit; slots already taken by pivots are
				// skipped in the loop.
				List<int> spareIdx = Utilities.Helpers.RandomHandFromRange(1, m_pipelineLength, m_pipelineLength-1, 1);
				foreach (var idx in spareIdx)
				{
					if (!HasDesignIndex(pivotModules, idx)) // skip spares that have a idx of a pivot modules already
					{
						// find a random centrifuge module:
						foreach (var centrifugeModule in centrifugePipelineModules)
						{
							if (centrifugeModule != null)
							{
								listValidCentrifugeModules.Add(centrifugeModule);
							}
						}
						randomIdx = Random.Range(0, listValidCentrifugeModules.Count);
						
						selectedCentrifugeModule = listValidCentrifugeModules[randomIdx];
						
						m_design[idx] = new ModuleDesign(selectedCentrifugeModule, false);
		
						break;
					}
				}
			}
		}
		else if (centrifugeType == 2)
		{
			// chose even door pivot module:
			foreach (var pivotModuleDesign in pivotModules)
			{
				if (pivotModuleDesign != null && pivotModuleDesign.modulePrefab.pivotDoors.Length % 2 == 0)
				{
					idxOfPivotModuleWithCentrifuge = pivotModuleDesign.designIndex;
					break;
				}
			}
			
			// fail-up: possible situations where no eligible module could be used:
			if (idxOfPivotModuleWithCentrifuge == -1 || Random.value > 0.5f)
			{
				// create 2 centrifuge pipeline modules:
				idxOfPivotModuleWithCentrifuge = -1;
				// The same draw as the single case, but two free slots are taken before stopping.
				List<int> spareIdx = Utilities.Helpers.RandomHandFromRange(1, m_pipelineLength, m_pipelineLength-1, 1);
				int numSpares = 2;
				foreach (var idx in spareIdx)
				{
					if (!HasDesignIndex(pivotModules, idx)) // skip spares that have a idx of a pivot modules already
					{
						// find a random centrifuge module:
						foreach (var centrifugeModule in centrifugePipelineModules)
						{
							if (centrifugeModule != null)
							{
								listValidCentrifugeModules.Add(centrifugeModule);
							}
						}
						randomIdx = Random.Range(0, listValidCentrifugeModules.Count);
						
						selectedCentrifugeModule = listValidCentrifugeModules[randomIdx];
						
						m_design[idx] = new ModuleDesign(selectedCentrifugeModule, false);
						
						numSpares--;
						if (numSpares <= 0)
						{
							break;
						}
					}
				}
			}
			
		}
		
		
		// fill the gaps between the cockpit(currentIdx) and the end loop:
		while (currentIdx <= m_pipelineLength)	
		{
			listValidDynamicModules.Clear();
			if (m_design[currentIdx] != null)
			{
				if (m_design[currentIdx].isBranch)
				{
					// Only the pivot chosen above receives centrifuges; every other pivot gets 0
					// and none.
					DesignBranches(m_design[currentIdx], (idxOfPivotModuleWithCentrifuge == currentIdx) ? centrifugeType : 0);
				}
			}
			else
			{
				// choose from spare dynamic modules:
				foreach (var dynamicModule in pipelineModules)
				{
					if (dynamicModule != null && dynamicModule.prefab != null && !dynamicModule.IsMaxedOut())
					{
						listValidDynamicModules.Add(dynamicModule);
					}
				}
				if (listValidDynamicModules.Count <= 0)
				{
					Debug.Log ("No valid pipeline modules where found. Either pipelineModules array is empty, or the maxOccurance has been reached on all available modules.");
					currentIdx++;
					continue;
				}
				randomIdx = Random.Range(0, listValidDynamicModules.Count);
			
				selectedDynamicModule = listValidDynamicModules[randomIdx];
				
				// A plain pipeline prefab flagged as a pivot still gets branches, designed here
				// without a centrifuge.
				m_design[currentIdx] = new ModuleDesign(selectedDynamicModule.prefab, selectedDynamicModule.prefab.isPivotModule);
				selectedDynamicModule.Add();
				if (m_design[currentIdx].isBranch)
				{
					DesignBranches(m_design[currentIdx], 0);
				}
			}

			currentIdx++;
		}
			
	}

	private bool HasDesignIndex(PivotModuleDesign[] products, int Index)
	{
		foreach (var byProduct in products)
		{
			if (byProduct != null && byProduct.designIndex == Index)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Doors are handled in pairs (0,1), (2,3) and so on, with both doors of a pair getting
	/// identical lists so the sides mirror; an odd last door has no partner.
	/// </summary>
	private void DesignBranches(ModuleDesign BranchModule, int NumCentrifuges)
	{
		BranchModule.designBranches = new List<SpaceStationModule>[BranchModule.modulePrefab.pivotDoors.Length];
		
		// Holds the door index whose pair gets the centrifuge; -1 matches no pair, so no
		// centrifuge is placed.
		int centrifugesDestinedToProduct = -1;
		if (NumCentrifuges == 2)
		{
			if (BranchModule.designBranches.Length == 4 && Random.value > 0.5f)
			{
				centrifugesDestinedToProduct = 2; // the second branch pair will contain a centrifuge! (designBranch[2] and designBranch[3])
			}
			else
			{
				centrifugesDestinedToProduct = 0; // first branch will contain a centrifuge (as if the left and right ships were cobbled together with no pivot)! (designBranch[0] and designBranch[1])
			}
		}
		else if (NumCentrifuges == 1)
		{
			if (BranchModule.designBranches.Length == 3 && Random.value > 0.5f)
			{
				centrifugesDestinedToProduct = 2; // last branch will contain a centrifuge! (designBranch[2])
			}
			else
			{
				centrifugesDestinedToProduct = 0; // first branch will contain a centrifuge! (designBranch[0] and designBranch[1])
			}
		}
		
		for (int i=0; i<BranchModule.designBranches.Length; i += 2)
		{
			// create the list per branch pair:
			BranchModule.designBranches[i] = new List<SpaceStationModule>();
			if (i+1 < BranchModule.designBranches.Length) // applies to modulePrefab.pivotDoors.Length % 2 == 0
			{
				BranchModule.designBranches[i+1] = new List<SpaceStationModule>();
			}
			
			// determine the amount of modules to be used in branch
			int branchLength = Random.Range((int)branchLengthLimits.x, (int)branchLengthLimits.y + 1);
			int randomIdx = 0;
			DynamicModule selectedDynamicModule = null;
			SpaceStationModule selectedCentrifugeModule = null;
			List<DynamicModule> listValidDynamicModules = new List<DynamicModule>();
			List<SpaceStationModule> listValidCentrifugeModules = new List<SpaceStationModule>();

			int placingCentrifugeAtBranchLength = -1;
			if (i == centrifugesDestinedToProduct)
			{
				// Picks a position among the branchLength-1 filler slots, excluding the slot kept
				// for the end module.
				placingCentrifugeAtBranchLength = Random.Range(0, branchLength-1);
			}
			
			// fill the branch with modules:
			for (int j=0; j<branchLength-1; j++)	
			{
				if (j == placingCentrifugeAtBranchLength)
				{

					// find a random centrifuge module:
					foreach (var centrifugeModule in centrifugePipelineModules)
					{
						if (centrifugeModule != null)
						{
							listValidCentrifugeModules.Add(centrifugeModule);
						}
					}
					randomIdx = Random.Range(0, listValidCentrifugeModules.Count);
					
					selectedCentrifugeModule = listValidCentrifugeModules[randomIdx];
					
					BranchModule.designBranches[i].Add(selectedCentrifugeModule);
					
					if (i+1 < BranchModule.designBranches.Length) // applies to modulePrefab.pivotDoors.Length % 2 == 0
					{
						BranchModule.designBranches[i+1].Add(selectedCentrifugeModule);
					}
				}
				else
				{
					// choose from spare dynamic modules:
					listValidDynamicModules.Clear();
					foreach (var dynamicModule in pipelineModules)
					{
						if (dynamicModule != null && dynamicModule.prefab != null && !dynamicModule.IsMaxedOut())
						{
							listValidDynamicModules.Add(dynamicModule);
						}
					}
					if (listValidDynamicModules.Count>0)
					{
						randomIdx = Random.Range(0, listValidDynamicModules.Count);
						selectedDynamicModule = listValidDynamicModules[randomIdx];
					}
					else
					{
						continue;
					}
				
					// If no module is valid, this slot is skipped, so a fresh selection is always
					// used here.
					BranchModule.designBranches[i].Add(selectedDynamicModule.prefab);
					selectedDynamicModule.Add();
					
					if (i+1 < BranchModule.designBranches.Length) // applies to modulePrefab.pivotDoors.Length % 2 == 0
					{
						BranchModule.designBranches[i+1].Add(selectedDynamicModule.prefab);
						// A mirrored pair uses two instances, so the cap is counted twice.
						selectedDynamicModule.Add();
					}
				}
			}
				
			// add an additional end modules at the end of the branch chain:
			if (branchEndModules != null && branchEndModules.Length>0)
			{
				List<SpaceStationModule> listValidEndModules = new List<SpaceStationModule>();
				foreach (var endModule in branchEndModules)
				{
					if (endModule != null)
					{
						listValidEndModules.Add(endModule);
					}
				}
				if (listValidEndModules.Count>0)
				{
					randomIdx = Random.Range(0, listValidEndModules.Count);
					BranchModule.designBranches[i].Add(listValidEndModules[randomIdx]);

					if (i+1 < BranchModule.designBranches.Length) // applies to modulePrefab.pivotDoors.Length % 2 == 0
					{
						BranchModule.designBranches[i+1].Add(listValidEndModules[randomIdx]);
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Spawns each door's list as a chain leading out of the pivot; every module faces opposite to
	/// the door direction and is joined to the one before it.
	/// </summary>
	private void SpawnBranches(ModuleDesign BranchModule, SpaceStationModule SpawnedModuleInstance)
	{
		for (int i=0; i<BranchModule.designBranches.Length; i++)
		{
			SpaceStationModule currentParentModule = SpawnedModuleInstance;
			
			// determine spawn point of first module:
			Vector3 spawnPosition = SpawnedModuleInstance.GetPivotDoorPosition(i);
			
			// assemble space station branch chunk:
			foreach (var branchPrefab in BranchModule.designBranches[i])
			{
				// create module:
				SpaceStationModule currentModule = Instantiate(branchPrefab, Vector3.zero, Quaternion.identity) as SpaceStationModule;
				
				// The rotation must be set before PositionFrontDoor, because the door offset is
				// transformed by the module's rotation.
				currentModule.transform.forward = -SpawnedModuleInstance.GetPivotDoorDirection(i);
				
				// position this module:
				currentModule.PositionFrontDoor(spawnPosition);
				
				// determine spawn point of next module:
				spawnPosition = currentModule.GetBackDoorPosition();
				
				// set module to a parent trasform:
				if (parentContainer != null)
				{
					currentModule.transform.parent = parentContainer;
				}
				
				// connect this module with the previous one:
                FixedJoint newJoint = currentParentModule.gameObject.AddComponent<FixedJoint>();

                newJoint.connectedBody = currentModule.GetComponent<Rigidbody>();
                newJoint.breakForce = jointBreakForce;
                newJoint.breakTorque = jointBreakTorque;

                currentModule.JointParentModule = currentParentModule; // set up backwards pointer.

				// store this module for future iterations:
				currentParentModule = currentModule;
			}
		}
	}
	
	
	public void RegenNewSpaceStation()
	{
		if (parentContainer != null)
		{
			SpaceStationModule[] spawnedModules = parentContainer.GetComponentsInChildren<SpaceStationModule>();
			for (int i = 0; i < spawnedModules.Length; i++)
				Destroy(spawnedModules[i].gameObject);
		
			// Runs Start again after a delay, so the Destroy calls above finish before the next
			// station is spawned.
			Invoke("Start", 0.2f);
		}
	}
}

/*
 * Groups NatureFragments into one resource node registered with a NatureGroupManager. Init
 * connects it: it sets the manager and ID, numbers fragments by array index, restores them all,
 * and registers this object under its ID. Local destruction reports to the manager, and remote
 * destruction arrives through ReceivedFragmentDestroyFromOtherClient. Both paths run the same
 * update, which starts the repair timer on the master client and lets surviving fragments check
 * for collapse. RepairObject restores every fragment.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using OsirisNewDawn.Core;

public class NatureObject : MonoBehaviour {
	[Tooltip("This is set at runtime")]
	public NatureGroupManager groupManager;
	public int ID;
	public NatureFragment[] natureFragment;
	public System.DateTime lastDestructionTime;
	public string type = "Iron";
	
	public string displayNamePrefix = string.Empty;
	public string displayNamePostfix = string.Empty;
	/// <summary>
	/// Reward range per fragment, passed to UniverseOptionsManager.ResourceRewardModifier by each
	/// fragment.
	/// </summary>
	public Vector2 numMineralsPerFragment = new Vector2(2,5);
	
	public string displayName { get {
			return displayNamePrefix + " " + type + " " + displayNamePostfix;
		} }
	
	/// <summary>
	/// Sum of fragment hit points over the sum of their maxima: fragments at 5/10 and 10/10 give
	/// 0.75. The result is 0 when there are no fragments or all maxima are zero.
	/// </summary>
	public float overallHealthPercentage { get {
			int currentHealth = 0;
			int totalHealth = 0;
			foreach(NatureFragment fragment in natureFragment) {
				currentHealth += fragment.hitPoints;
				totalHealth += fragment.maxHitPoints;
			}
			if(totalHealth <= 0) return 0;
			else return (float)currentHealth/(float)totalHealth;
		} }
	
	public void Init(NatureGroupManager manager, int newID) {
		groupManager = manager;
		ID = newID;
		AssignFragmentIDs();
		SetInitFragmentHealth(true);
		transform.parent = groupManager.Container;
		groupManager.natureObjects.Add( ID, this );
	}
	
	public void AssignFragmentIDs() {
		for( int i = 0; i < natureFragment.Length; ++i ) {
			// A fragment's ID equals its index, which FragmentDestroyed and
			// ReceivedFragmentDestroyFromOtherClient rely on to look it up.
			natureFragment[i].ID = i;
		}
	}
	
	public void SetInitFragmentHealth(bool isAlive){
		for( int i = 0; i < natureFragment.Length; ++i ) {
			natureFragment[i].Init(isAlive, type);
		}
	}
	
	public void FragmentDestroyed(int fragmentID) {
		groupManager.FragmentDestroyed(ID, fragmentID);
		FragmentDestroyedUpdate(natureFragment[fragmentID]);
	}
	
	public void ReceivedFragmentDestroyFromOtherClient(int fragmentID) {
		natureFragment[fragmentID].ReceivedFragmentDestroyFromOtherClient();
		FragmentDestroyedUpdate(natureFragment[fragmentID]);
	}
	
	private void FragmentDestroyedUpdate(NatureFragment currentFragment) {
		print("Fragment Destroyed! " + currentFragment.name);
		StartRepairTimer();
		int destroyedCount = 0;
		// Each living fragment checks whether the destroyed one was below it.
		for( int i = 0; i < natureFragment.Length; ++i ) {
			if( natureFragment[i].hasNoHealth ) {
				++destroyedCount;
			} else {
				natureFragment[i].CheckForDestruction(currentFragment.transform);
			}
		}
	}
	
	public void RepairObject() {
		for( int i = 0; i < natureFragment.Length; ++i ) {
			natureFragment[i].Restore();
		}
	}
	
	void StartRepairTimer() {
		// Only the master client records the time and queues the object with the manager.
		if( groupManager == null || !PhotonNetwork.isMasterClient) return;
		lastDestructionTime = System.DateTime.Now;
		groupManager.AddDestroyedObject(this);
	}
	
	public NatureFragment GetFirstDestroyedFragment() {
		for( int i = 0; i < natureFragment.Length; ++i ) {
			if( natureFragment[i].hasNoHealth ) {
				return natureFragment[i];
			}
		}
		return null;
	}
	
	public NatureFragment GetFirstLivingFragment() {
		for( int i = 0; i < natureFragment.Length; ++i ) {
			if( !natureFragment[i].hasNoHealth ) {
				return natureFragment[i];
			}
		}
		return null;
	}
}

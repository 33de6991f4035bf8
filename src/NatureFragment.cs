/*
 * Models one breakable piece of a NatureObject resource node, shown on the HUD with the parent's
 * overall health. TakeDamage lowers hitPoints. At zero the fragment reports to its parent,
 * switches to its destroyed look, plays a sound and spawns a resource pickup. With dropEveryHit it
 * spawns a pickup on each non-lethal hit too. Non-projectile hits also add resources straight to
 * the inventory, throttled by a static timestamp shared by all fragments. The parent calls
 * CheckForDestruction so fragments above a destroyed one can collapse in turn.
 */
using System.Collections;
using UnityEngine;

public class NatureFragment : MonoBehaviour, IDamageable, IHUDable {
	public NatureFragmentType fragmentType;
	public bool dropEveryHit;
	public float spawnRadius;
	public int ID;

	[Header("Damage States")]
	public bool damageStateType;
	public GameObject normalState;
	public GameObject damageState;

	private NatureObject m_natureObject;

	public int maxHitPoints = 10;
	public int hitPoints = 10;
	public Vector3 spawnOffset = Vector3.zero;
	public string type = "Iron";
	/// <summary>
	/// Reused argument list for the FX message, cleared on each call.
	/// </summary>
	private ArrayList tempList = new ArrayList();

    /// <summary>
    /// Static, so a direct prize from any fragment blocks prizes from all fragments for 0.1
    /// seconds.
    /// </summary>
    private static float LastAutoResourcePrize = 0;      //prevent auto-pickup spam
	
	/// <summary>
	/// Looked up from the parent hierarchy on first access and cached.
	/// </summary>
	public NatureObject natureObject {
		get  {
			
			if(m_natureObject ==  null )
				m_natureObject = GetComponentInParent<NatureObject>();
			return m_natureObject;
		}
	}
	
	private Vector3 spawnCenter {
		get {
			if( spawnRadius > 0 ) return transform.TransformPoint( spawnOffset );
			else return transform.position;
		}
	}
	
	/// <summary>
	/// A random point within spawnRadius of the offset point; with a radius of zero or less, the
	/// fragment's own position.
	/// </summary>
	private Vector3 spawnPosition {
		get {
			if( spawnRadius > 0 ) return (transform.TransformPoint( spawnOffset ) + Random.insideUnitSphere * spawnRadius);
			else return transform.position;
		}
	}
	
	public bool hasNoHealth {get {return hitPoints <= 0 ;}}
	public bool hasFullHealth {get {return hitPoints >= maxHitPoints;}}
	public bool isAlive {get {return hitPoints > 0;}}

	//IHUDable
	public bool hudIsValid {get{return this != null;}}
	public string hudName {get{return natureObject.displayName;}}
	public string hudSubtitle {get {return "Resource";}}
	public string hudOwnerName {get{return string.Empty;} }
	public bool hudShowHealth { get { return true; } }
	public float hudHealthAmount { get { return natureObject.overallHealthPercentage; } }
	public Relationship hudRelationship { get { return Relationship.NEUTRAL; } }
	public bool hudHasSecondary {get{ return false;}}
	public Color hudSecondaryColor {get { return Color.white; }}
	public float hudSecondaryAmount {get{ return 0; }}
	public bool refreshOnToolModeChange {get {return false;} }
	public void OnActivateHUD() { }
	public void OnDeactivateHUD() { }
	public IInteractable interactableComponent { get { return null; } }


	public void SetActive(bool value)
	{
		// With damageStateType, inactive means swapping to the damaged model while the object
		// stays enabled; otherwise the whole object is toggled.
		if(damageStateType)
		{
			if(value)
			{
				normalState.SetActive (true);
				damageState.SetActive (false);
			}
			else
			{
				normalState.SetActive (false);
				damageState.SetActive (true);
			}
		}
		else
		{
			gameObject.SetActive(value);
		}
	}
	
	// public apis
	public ItemPair DroidDestroy() {
        // Destroys without spawning a pickup and returns the resource reward to the caller
        // instead.
        hitPoints = 0;
        natureObject.FragmentDestroyed(ID);
        SetActive(false);
        PlayDestroySound();
        return new ItemPair(type, UniverseOptionsManager.ResourceRewardModifier(natureObject.numMineralsPerFragment));
    }

    public bool TakeDamage(DamagePacket pkt)
    {
       // Returns false for an already destroyed fragment, so the hit is not counted.
       if (hitPoints <= 0)
          return false;

       // Any pickup spawns inside UpdateHealth, before the direct inventory prize below.
       UpdateHealth(-pkt.damage);

        //don't prize resources for destroying it yourself, prevent same frame powergate
        if (!pkt.isProjectile && Time.time > (LastAutoResourcePrize + 0.1f))
        {
            //If a fragment has less or equal to 0 health  resources are given. 
            if (hitPoints <= 0 || dropEveryHit)
            {
                LastAutoResourcePrize = Time.time;
                PlayerInventory.Me.AddInventory(type, UniverseOptionsManager.ResourceRewardModifier(natureObject.numMineralsPerFragment), true);
            }
        }
        return true;
	}


	/// <summary>
	/// Uses Destroy rather than UpdateHealth, so the parent's FragmentDestroyed is not called from
	/// here and no pickup spawns.
	/// </summary>
	public void ReceivedFragmentDestroyFromOtherClient(){
		Destroy();
        PlayDestroySound();
    }

    void UpdateHealth(int amount) {
       // Clamped to 0..maxHitPoints, so healing stops at the maximum and overkill stops at 0.
       hitPoints = Mathf.Clamp(hitPoints + amount, 0, maxHitPoints);
		
		if( hitPoints <= 0 ) {
			natureObject.FragmentDestroyed(ID);
			SetActive(false);
			PlayDestroySound();
			PlayerInventory.Me.SpawnLocalPickup(spawnPosition, new ItemPair( type, UniverseOptionsManager.ResourceRewardModifier(natureObject.numMineralsPerFragment) ), true);
        } else if( dropEveryHit )
        {
			PlayerInventory.Me.SpawnLocalPickup(spawnPosition, new ItemPair( type, UniverseOptionsManager.ResourceRewardModifier(natureObject.numMineralsPerFragment) ), true);
		}
	}


	public void PlayDestroySound() {
		tempList.Clear();
		tempList.Add(transform.position);
		tempList.Add(fragmentType);
		// The message carries position and then fragment type; DontRequireReceiver avoids an error
		// if FXManager has no handler.
		FXManager.Me.SendMessage("NatureFragmentDestroy", tempList, SendMessageOptions.DontRequireReceiver);
	}

	public void CheckForDestruction(Transform destroyedFragment) {
		// Only fragments higher than the destroyed one qualify, and only within four times their
		// own x scale horizontally, so a scale of 0.5 gives a 2-unit radius. The full-health hit
		// goes through UpdateHealth, which reports back to the parent, so a collapse can cascade
		// upward.
		if( transform.position.y > destroyedFragment.position.y ) {
			Vector3 myPos = new Vector3( transform.position.x, 0, transform.position.z );
			Vector3 fragmentPos = new Vector3( destroyedFragment.position.x, 0, destroyedFragment.position.z );
			float distanceToOther = Vector3.Distance( myPos, fragmentPos );
			if( distanceToOther < (transform.localScale.x * 4) ) {
				UpdateHealth(-maxHitPoints);
			}
		}	
	}
	
	/// <summary>
	/// Sets the resource type, then restores or destroys the fragment with no sound, pickup or
	/// parent report.
	/// </summary>
	public void Init( bool isAlive, string type ) {
		this.type = type;
		if( isAlive ) Restore();
		else Destroy();
	}
	
	public void Destroy() {
		hitPoints = 0;
		SetActive(false);
	}
	
	public void Restore() {
		hitPoints = maxHitPoints;
		SetActive(true);
	}
	
	void OnDrawGizmosSelected() {
		if( spawnRadius > 0 ) {
			Gizmos.color = Color.red;
			Gizmos.DrawSphere( spawnCenter, 0.2f);
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere( spawnCenter, spawnRadius );
		}
	}
}

/*
 * Spawns projectile effects from a muzzle transform and cycles a pool of muzzle flash objects.
 * Shots go either straight along the muzzle or toward what the player camera is looking at.
 * VehicleModule calls Shoot or ShootWithCameraAim on each of its weapons.
 */
using UnityEngine;

/// <summary>
/// Weapon ride.
/// </summary>
public class VehicleWeapon : VehicleSystem
{
	#region Cannon Code
    [Header("Weapon")]
    public GameObject muzzleFlashPrefab;
    public GameObject[] muzzleFlashPool;
    /// <summary>
    /// Index of the flash shown last; it is advanced before each use.
    /// </summary>
    int currentMuzzleFlash = 0;

	public Transform bulletTarget;
    
	public LayerMask shootMask;

	public EffectSettings projectilePrefab;
	public Rigidbody rigidbodyForceOnShoot;


	[Range(1, 20)]
	public int damage = 5;
    public float heightAboutGround = 1.2f;
    public float fireRate = 0.5f;

	public float recoilDistance = 0.5f;
	public float recoilTime = 0.05f;
	public float returnTime = 0.2f;

	public float recoilForce = 10f;


	private Vector3 endPosition;
	#endregion

	protected override void Start()
	{
		base.Start();


		// Fills each slot of the inspector-sized pool with a new flash parented to the muzzle, so
		// the flashes follow the barrel; an empty pool creates none.
		for (int i = 0; i < muzzleFlashPool.Length; i++)
		{
        	muzzleFlashPool[i] = Instantiate(muzzleFlashPrefab, bulletTarget.position, bulletTarget.rotation) as GameObject;
            muzzleFlashPool[i].transform.parent = bulletTarget;
		}
	}
	
	#region Shoot Code
    public void Shoot()
	{
        Vector3 rayVec = bulletTarget.forward;

		EffectSettings vfxFire = Instantiate( projectilePrefab, bulletTarget.position, bulletTarget.rotation ) as EffectSettings;
		// The projectile is credited to the player's current vehicle and user ids, not to this
		// weapon's own hierarchy.
		vfxFire.InitializeProjectile( Player.Vehicle.gameObject,
			damage,
			rayVec,
			UserStats.AvatarID,
			UserStats.ColonyID,
			null
		);

        // The index advances before the flash is shown, so with three slots successive shots use
        // 1, 2, 0, 1 and so on.
        currentMuzzleFlash++;
        if (currentMuzzleFlash >= muzzleFlashPool.Length)
        {
            currentMuzzleFlash = 0;
        }
        muzzleFlashPool[currentMuzzleFlash].SetActive(true);
    }

    /// <summary>
    /// Uses two raycasts. The first finds what lies under the camera's aim within 4000 units. The
    /// second tests the line from the muzzle toward that point, so an obstacle in front of the
    /// barrel becomes the hit point instead.
    /// </summary>
    public void ShootWithCameraAim()
    {
        RaycastHit hit;
        float range = 4000;

        // Default end point, 4000 units along the camera's forward, used when the muzzle ray hits
        // nothing.
        endPosition = Player.Camera.transform.position + Player.Camera.transform.forward * range;

        Vector3 rayVec = bulletTarget.forward;
        if (Physics.Raycast(Player.Camera.transform.position, Player.Camera.transform.forward, out hit, range, shootMask))
        {
            // Aims at the exact point the camera sees; if the camera ray misses, the muzzle's
            // forward is kept for the second ray.
            rayVec = Vector3.Normalize(hit.point - bulletTarget.position);
            Debug.DrawLine(bulletTarget.position, hit.point, Color.blue);
        }
        else
        {
            Debug.DrawRay(bulletTarget.position, rayVec * 4000, Color.red);
        }

        if (Physics.Raycast(bulletTarget.position, rayVec, out hit, range, shootMask))
        {
            // Replaces the target with the first thing the muzzle ray reaches.
            endPosition = hit.point;
            Debug.DrawRay(bulletTarget.position, rayVec * range, Color.red);
        }

        // If both rays miss, the shot heads for the far camera point rather than along the
        // muzzle's forward, so it still converges on the crosshair.
        Vector3 shootVec = Vector3.Normalize(endPosition - bulletTarget.position);

        EffectSettings vfxFire = Instantiate(projectilePrefab, bulletTarget.position, bulletTarget.rotation) as EffectSettings;
        vfxFire.InitializeProjectile(Player.Vehicle.gameObject,
            damage,
            shootVec,
            UserStats.AvatarID,
            UserStats.ColonyID,
            null
        );

        currentMuzzleFlash++;
        if (currentMuzzleFlash >= muzzleFlashPool.Length)
        {
            currentMuzzleFlash = 0;
        }
        muzzleFlashPool[currentMuzzleFlash].SetActive(true);
    }
    #endregion

    protected override void OnSystemBecomeNonFunctional()
	{
		
	}

	protected override void OnSystemBecomeFunctional()
	{
		
	}
}

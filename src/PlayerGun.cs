/*
 * Fires a projectile weapon for the local player, using either magazine ammo from PlayerInventory
 * or a single self-refilling charge. Fire input only sets isReadyToFire; FixedUpdate_AtTheReady
 * then calls Shoot once the player is not sprinting and nextFire has passed. Shoot clears the
 * flag, so a non-automatic gun fires once per OnFireWeaponStart, while OnFireWeaponHold re-arms
 * automatic ones. Shoot aims by raycast, spawns the projectile, cycles a muzzle-flash pool, shakes
 * the camera, applies recoil and asks weaponController to replicate the shot, which arrives in
 * ReplicateGunShot.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerGun : PlayerWeapon {

	public enum Type
	{
        RIFLE,
        PISTOL,
	}
	public Type type;

    [Header("Shooting")]
    public float shootingRate = 0.15f;
    /// <summary>
    /// Earliest time for the next shot: Shoot sets it to now plus shootingRate, and OnPlayerHit
    /// pushes it further out.
    /// </summary>
    private float nextFire = 0.0f;
    public float burstRate = 0.1f;
    public float burstMin = 0.3f;
    public float burstMax = 1f;
    /// <summary>
    /// Grows by burstRate on every shot and is clamped to burstMin..burstMax; Shoot scales it by
    /// 0.01 into a random aim offset.
    /// </summary>
    public float burstSpread;
    public bool automatic;
    /// <summary>
    /// Redicle shrinking waits until redicleDelay seconds after this time.
    /// </summary>
    private float m_lastShotTime;

    public ProficiencyType proficiencyType;
    public uint proficiencyXPOnHit = 5;

    public EffectSettings projectile;

    public Transform bulletTarget;
	public GameObject bulletSound;
	public LayerMask shootMask;
    private Vector3 endPosition;

    //Charge style recharge
    public bool isRechargeStyle;
    /// <summary>
    /// Charge fraction from 0 to 1; a charge shot needs it at 1 and then resets it to 0.
    /// </summary>
    private float currentCharge { get; set; }
    /// <summary>
    /// Time of the last charge shot; UpdateRecharge measures the refill from here.
    /// </summary>
    private float chargeShotFiredTime { get; set; }
    public float rechargeTime = 2.0f;
    public int chargeShotDamage = 5;
    public Text textAmmoRounds;
    public Text textAmmoClips;
    public Image imageCurrentCharge;
    public Text textCurrentCharge;

    public float cameraShakeTime;
    public Vector3 cameraShakeForceFirst;
    public Vector3 cameraShakeForceThird;

    //Recoil
    public float motionPositionReset = 0.5f;
    public float motionRotationReset = 0.5f;
    public float motionPositionPause = 1.0f;
    public float motionRotationPause = 1.0f;
    public Vector3 motionRotationRecoil = Vector3.zero;
    public Vector3 motionPositionRecoil = Vector3.zero;
	public float motionRotationRecoilDeadZone = 0.1f;
    public Vector3 cameraShake = new Vector3(0.0f, 0.1f, 0.0f);
    public Vector3 cameraShakeRotationMin = new Vector3(0.2f, 0.0f, 0.0f);
    public Vector3 cameraShakeRotationMax = new Vector3(0.2f, 0.0f, 0.0f);

	//IK Recoil for 3rd person
	public Vector3 thirdPersonRecoilOffset = new Vector3(0.0f, 0.0f, -0.2f);
	public Vector3 thirdPersonRecoilHandRotation = new Vector3(0.0f, 15.0f, 10.0f);
	public float thirdPersonRecoilMagnitude = 1.0f;

    //Reloading
    public bool reloadActive = false;
    public AudioClip soundDryFire;
    public AudioClip soundReload;

    //Position at which weapon faces you to reload in first person.
    public Vector3 firstPersonReloadPosition = Vector3.zero;
    public Vector3 firstPersonReloadRotation = Vector3.zero;
    public int reloadFrames = 60;
    public float soundReloadDelay = 0.5f;

    //Muzzle Flash
    public GameObject muzzleFlashPrefab;
    public GameObject[] muzzleFlashPool;
    /// <summary>
    /// Index of the last used pool entry; Shoot advances it before activating a flash.
    /// </summary>
    private int currentMuzzleFlash = 0;

    //Shell Emitter
    public ParticleSystem shellEmitter;
    public GameObject shellSound;

	/// <summary>
	/// Set by fire input and cleared by Shoot and OnActivateWeapon; FixedUpdate_AtTheReady fires
	/// only while it is true.
	/// </summary>
	private bool isReadyToFire = false;
	private int m_bulletDamage;
    private int m_ammo;
    private int m_ammoMax;
    private int m_magazineCount;

    public override bool isRifle { get { return type == Type.RIFLE; } }
    public override bool isPistol { get { return type == Type.PISTOL; } }
    public override bool isZoomable { get { return !reloadActive; } }

    /// <summary>
    /// The pool's length comes from the serialized array; each slot is filled with a new flash
    /// instance parented to bulletTarget so it moves with the muzzle.
    /// </summary>
    protected override void WeaponStart(bool isMine)
    {
        //Setup muzzle flash poole
        for (int i = 0; i < muzzleFlashPool.Length; i++)
        {
            muzzleFlashPool[i] = Instantiate(muzzleFlashPrefab, bulletTarget.position, bulletTarget.rotation) as GameObject;
            muzzleFlashPool[i].transform.parent = bulletTarget;
        }
    }

	protected override void FixedUpdate_AtTheReady ()
	{
		base.FixedUpdate_AtTheReady();

        if(isRechargeStyle)
        {
            // Refilling the charge before the fire check keeps currentCharge current when Shoot
            // tests it.
            UpdateRecharge();
        }

        if (!PlayerControl.Me.IsSprinting() && Time.time > nextFire && isReadyToFire)
            Shoot();
	}

    protected override void OnUpdateRedicle()
    {
        //Decrease redicle value over time... if it's not firing.
        if(Time.time > m_lastShotTime + redicleDelay)
        {
            // The redicle shrinks by redicleDelta.x per second, not below 0, and only once
            // redicleDelay has passed since the last shot.
            m_redicleLerpValue = Mathf.Max(m_redicleLerpValue - redicleDelta.x * Time.deltaTime, 0.0f);
        }

        base.OnUpdateRedicle();
    }

    private void OnDrawGizmos()
	{
        if (!Application.isPlaying || Player.Camera == null)
            return;

        Gizmos.color = Color.red;
		if (Player.ControlType == ControlType.ThirdPerson)
        {
            Gizmos.DrawRay(bulletTarget.position, bulletTarget.forward * 1000.0f);
        }
        else
        {
            Gizmos.DrawRay(bulletTarget.position, Player.Camera.transform.forward * 1000.0f);
        }
        Gizmos.DrawSphere(endPosition, 0.1f);
	}

    protected override void OnPlayerHit ()
	{
		base.OnPlayerHit ();

		// Delays the next shot by 50 times the current frame time, e.g. 1 second when deltaTime is
		// 0.02.
		nextFire = Time.time + 50 * Time.deltaTime;
	}

	public override void OnFireWeaponStart()
	{
		// A press arms the gun only when it is at the ready and not reloading.
		if (!reloadActive && weaponState == WeaponState.AT_THE_READY)
		{
			isReadyToFire = true;
        }
		else
		{
			isReadyToFire = false;
		}
    }

    public override void OnFireWeaponHold()
    {
        // Holding the trigger re-arms only automatic guns; others need a fresh OnFireWeaponStart
        // after each shot.
        if (automatic)
        {
            if (!reloadActive && weaponState == WeaponState.AT_THE_READY)
            {
                isReadyToFire = true;
            }
            else
            {
                isReadyToFire = false;
            }
        }
    }

    public override void OnReloadWeapon()
    {
        if (isRechargeStyle)
            return;

        // ConsumeAmmoClip supplies the new magazine size and the remaining magazine count; on
        // success the magazine is refilled to that size.
        if (PlayerInventory.Me.ConsumeAmmoClip(out m_ammoMax, out m_magazineCount))
        {
            if (audioSource != null && soundReload != null)
                Invoke("PlayReloadSound", soundReloadDelay);

            textAmmoClips.text = m_magazineCount.ToString("D2");
            m_ammo = m_ammoMax;
            textAmmoRounds.text = m_ammo.ToString("D2");

            reloadActive = true;
            if (Player.ControlType != ControlType.ThirdPerson)
            {
                AddSoftForce2(firstPersonReloadPosition, firstPersonReloadRotation, reloadFrames);
            }
            else
            {
                PlayerMovement.Me.ReloadWeapon();
            }
            // The reload lasts reloadFrames fixed steps, e.g. 60 × 0.02 s = 1.2 s. Invoke finds
            // ReloadComplete and PlayReloadSound by name, so renaming them breaks reloading.
            Invoke("ReloadComplete", reloadFrames * Time.fixedDeltaTime);
        }
    }

    private void PlayReloadSound()
    {
        audioSource.PlayOneShot(soundReload);
    }

    public void ReloadComplete()
    {
        reloadActive = false;
    }

    protected override void OnActivateWeapon()
    {
        // Clearing the flag stops input held from before the switch from firing at once.
        isReadyToFire = false;

        if (!isRechargeStyle)
        {
            InventoryItem item = PlayerInventory.Me.GetEquippedItem();
            m_ammo = item.info.amount;
            m_ammoMax = item.info.maxAmount;
            m_magazineCount = PlayerInventory.Me.NumMagazinesForCurrentWeapon();

            textAmmoClips.text = m_magazineCount.ToString("D2");
            textAmmoRounds.text = m_ammo.ToString("D2");
        }
        else
        {
            currentCharge = 1.0f;
            // Backdating the last shot by rechargeTime makes UpdateRecharge compute a ratio of 1,
            // so the charge starts full.
            chargeShotFiredTime = Time.time - rechargeTime;
            UpdateChargeUI();
        }
    }

    private void UpdateRecharge()
    {
        // Lerp clamps the ratio to 0..1; with rechargeTime 2, one second after a shot the charge
        // is 0.5.
        currentCharge = Mathf.Lerp(0f, 1f, (Time.time - chargeShotFiredTime) / rechargeTime);

        UpdateChargeUI();
    }

    private void UpdateChargeUI()
    {
        imageCurrentCharge.fillAmount = currentCharge;

        if (currentCharge >= 1.0f)
        {
            textCurrentCharge.text = "Charge\nReady";
            imageCurrentCharge.color = FXManager.Me.validColor;
        }
        else
        {
            // Shows the charge as a whole percentage, e.g. 0.567 becomes 56%.
            textCurrentCharge.text = Mathf.FloorToInt(currentCharge * 100) + "%";
            imageCurrentCharge.color = FXManager.Me.invalidColor;
        }
    }

	private void Shoot()
	{
        //If our projectile isn't set, or if we're currently reloading then we can't shoot
        if (projectile == null || reloadActive)
            return;

        // Clearing the flag and advancing nextFire happen before the ammo checks, so a dry fire
        // also uses up the press and the fire interval.
        isReadyToFire = false;
		nextFire = Time.time + shootingRate;
        m_lastShotTime = Time.time;

        //Incrase redicle size as we shoot
        m_redicleLerpValue = Mathf.Min(m_redicleLerpValue + redicleDelta.y * Time.deltaTime, 1.0f);

        //If this weapon has a recharge, fire a charge shot
        if (isRechargeStyle)
        {
            // Only a full charge fires; otherwise the shot ends as a dry fire.
            if (currentCharge >= 1.0f)
            {
                m_bulletDamage = chargeShotDamage;
                currentCharge = 0.0f;
                chargeShotFiredTime = Time.time;
                UpdateChargeUI();
            }
            else
            {
                DryFire();
                return;
            }
        }
        //Regular ammo
        else
        {
            //If we have bullets in the clip
            if (m_ammo > 0)
            {
                //Get the ammo help the gun currently
                m_ammo = PlayerInventory.Me.RemoveAmmo(out m_bulletDamage);

                //Update bulltets UI
                textAmmoRounds.text = m_ammo.ToString("D2");
            }
            //We're out of ammo
            else
            {
                // An empty magazine starts a reload attempt and clicks instead of firing.
                OnReloadWeapon();
                DryFire();
                return;
            }
        }

        //Add to burst spread
		burstSpread += burstRate;
		burstSpread = Mathf.Clamp(burstSpread,burstMin,burstMax);
        // onUnitSphere gives length 1, so a burstSpread of 0.3 adds an offset of 0.003 to the unit
        // camera forward.
        Vector3 spread = (Random.onUnitSphere * burstSpread) * 0.01f;
        
        //Draw world or layer raycast
        RaycastHit hitinfo = new RaycastHit();
        // If no ray hits, endPosition stays at this distance along the camera direction with
        // spread.
        float endPositionDistance = 4000.0f; //Set really far out, or just increase this

        //Ray cast... works in 1st person and 3rd people ring.
        endPosition = Player.Camera.transform.position + (Player.Camera.transform.forward + spread) * endPositionDistance;
        if (Player.ControlType == ControlType.ThirdPerson)
        {
            //For starters, fire a ray from our first person gaze.
            Vector3 shootDir = bulletTarget.forward;
            // The camera ray finds what the crosshair covers; if it misses, the muzzle ray uses
            // bulletTarget.forward without spread.
            if (Physics.Raycast(Player.Camera.transform.position, Player.Camera.transform.forward + spread,
                                out hitinfo, endPositionDistance, (int)shootMask))
            {
                shootDir = Vector3.Normalize(hitinfo.point - bulletTarget.position);
            }

            //Now that we have a shoot direction fire from our gun.
            if (Physics.Raycast(bulletTarget.position, shootDir, out hitinfo, endPositionDistance, (int)shootMask))
            {
                // If the muzzle ray misses, endPosition keeps the far point computed from the
                // camera.
                endPosition = hitinfo.point;
                Debug.DrawRay(bulletTarget.position, shootDir * endPositionDistance, Color.red);
            }
        }
        //First person... raycast out of camera.
        else
        {
            // First person casts from the muzzle along the camera direction, so aim follows the
            // view rather than the gun model.
            if (Physics.Raycast(bulletTarget.position, Player.Camera.transform.forward + spread, out hitinfo, endPositionDistance, (int)shootMask))
            {
                endPosition = hitinfo.point;
                Debug.DrawRay(bulletTarget.position, (Player.Camera.transform.forward + spread) * endPositionDistance, Color.red);
            }
        }
      
        //Create bullet
        Vector3 dir = (endPosition - bulletTarget.position);
        float distance = dir.magnitude;
        // Dividing dir by its length gives the unit direction handed to the projectile and to
        // replication.
        Vector3 shootDirNormalized = dir / distance;
        EffectSettings effect = Instantiate(projectile, bulletTarget.position, bulletTarget.rotation) as EffectSettings;
        // OnImpartDamage is passed as the callback that awards proficiency XP.
        effect.InitializeProjectile(playerOwner, m_bulletDamage, shootDirNormalized, UserStats.AvatarID, UserStats.ColonyID, OnImpartDamage);

        //Attach to player holder so that the bullet doesn't move with the player
        effect.transform.parent = World.PlayerParent;

        //Flash light
        currentMuzzleFlash++;
        // Increment then wrap: with three flashes, successive shots use slots 1, 2, 0, 1.
        currentMuzzleFlash = currentMuzzleFlash >= muzzleFlashPool.Length ? 0 : currentMuzzleFlash;
        muzzleFlashPool[currentMuzzleFlash].SetActive(true);

        //Particle shell emitter
        if(shellEmitter)
        {
            shellEmitter.Emit(1);
        }

        //Camera shake
        switch (Player.ControlType)
        {
            case ControlType.FirstPerson:
                // Each rotation axis is picked independently between its min and max.
                Vector3 cameraShakeRot = new Vector3(Random.Range(cameraShakeRotationMin.x, cameraShakeRotationMax.x), Random.Range(cameraShakeRotationMin.y, cameraShakeRotationMax.y), Random.Range(cameraShakeRotationMin.z, cameraShakeRotationMax.z));
                FirstPersonCamera.Me.AddPositionRotationForce2(cameraShakeForceFirst, cameraShakeRot);
                break;
            case ControlType.ThirdPerson:
                ThirdPersonCamera.Me.ActivateCameraShake(cameraShakeTime, cameraShakeForceThird);
                break;
        }

        //Apply recoil
        ApplyRecoil();

        //Pass message across
        weaponController.ReplicateGunShot(bulletTarget.position, bulletTarget.rotation, shootDirNormalized);
    }

    /// <summary>
    /// Spawns a visual copy of a shot from its position, rotation and direction, without owner,
    /// damage or hit callback.
    /// </summary>
    public void ReplicateGunShot(Vector3 position, Quaternion rotation, Vector3 shootDir)
    {
        EffectSettings effect = Instantiate(projectile, position, rotation) as EffectSettings;
        effect.InitializeProjectile(shootDir);
    }

    public void OnImpartDamage()
    {
        // Each call adds proficiencyXPOnHit points to proficiencyType.
        PlayerLevel.Me.AddProficiency(proficiencyType, proficiencyXPOnHit);
    }
	
	/*
	 * Play an audible "Click" when attempting to fire an empty weapon
	 */
	private void DryFire()
	{
        if (audioSource != null && soundDryFire != null)
        {
            audioSource.PlayOneShot(soundDryFire);
        }

        // The dry-fire kick is a tenth of the normal recoil in either view.
        if (Player.ControlType == ControlType.ThirdPerson)
		{
			PlayerIKManager.Me.Apply3rdPersonWeaponRecoil(thirdPersonRecoilMagnitude * 0.1f);
		}
		else
		{
			AddForce2(motionPositionRecoil * 0.1f, motionRotationRecoil * 0.1f);
		}
	}

    /// <summary>
    /// Adds five units of the current ammo type to the inventory.
    /// </summary>
    public void DebugGetAmmo()
    {
        //get addable ammount
        PlayerInventory.Me.AddInventory(PlayerInventory.Me.GetAmmoType(), 5, true);
    }
	
	/* When the gun is fired, apply recoil.
	 * First person: recoil is applied to the gun model
	 * Third person: recoil is applied to the player's arm IK target
	 */
	private void ApplyRecoil()
	{
		if (Player.ControlType == ControlType.ThirdPerson)
		{
			PlayerIKManager.Me.Apply3rdPersonWeaponRecoil(thirdPersonRecoilMagnitude);
		}
		else
		{
			// The springs are reset with the configured reset and pause values before the recoil
			// force is added.
			ResetSprings(motionPositionReset, motionRotationReset, motionPositionPause, motionRotationPause);
			AddForce2(motionPositionRecoil, motionRotationRecoil);
		}
	}
}

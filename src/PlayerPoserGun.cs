/*
 * Fires randomly timed projectiles from a posed gun. Holding Right Shift and pressing any arrow
 * key arms shooting. From then on, each shot spawns a projectile at bulletTarget, owned by this
 * object's parent, and schedules the next shot.
 */
using UnityEngine;

public class PlayerPoserGun : MonoBehaviour 
{

	public GameObject muzzleFlash;
	public EffectSettings projectile;
	public Transform bulletTarget;
	public bool canShoot;

	private float nextShot;
	public float shootRate = 0.2f;
	public float firstShotDelay = 1.2f;

	// Update is called once per frame
	void Update() 
	{
		if(Input.GetKey(KeyCode.RightShift))
		{
			if(Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.UpArrow) || 
			   Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
			{
				// The first shot lands 0.5 to 1.5 times firstShotDelay away, so 0.6 to 1.8 s at
				// the default of 1.2; later shots use the same spread around shootRate.
				nextShot = Time.time + Random.Range(firstShotDelay * 0.5f, firstShotDelay * 1.5f);
				canShoot = true;
			}
		}
		
		if(canShoot)
		{
			if(Time.time > nextShot)
			{
				nextShot = Time.time + Random.Range(shootRate * 0.5f, shootRate * 1.5f) ;

				muzzleFlash.SetActive(true);

				EffectSettings clone = Instantiate(projectile, bulletTarget.position, bulletTarget.rotation) as EffectSettings;
				clone.InitializeProjectile(transform.parent.gameObject, 0, bulletTarget.forward, 0, 0, null);
				clone.transform.parent = World.PlayerParent;
			}
		}
	}
}

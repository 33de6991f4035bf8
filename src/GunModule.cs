using UnityEngine;

public class GunModule : MonoBehaviour
{
    public EffectSettings projectile;			// Particle system of the projectile to be fired
    public int projectileDamage = 1;
    public GameObject gunModuleOwner;
    public Transform projectileTarget;		    // start point
    public float rotateSpeed = 10f;
    public AudioSource projectileAudioSource;
    public AudioClip[] projectileAudioClips;
    private Vector3 m_desiredForward = Vector3.forward;

    public void Shoot()
    {
        // The projectile spawns at the muzzle and flies along its forward axis.
        var Projectile = Instantiate(projectile, projectileTarget.position, projectileTarget.rotation) as EffectSettings;
        
        Projectile.InitializeProjectile(gunModuleOwner, projectileDamage, projectileTarget.forward, 
            UserStats.AvatarID, UserStats.ColonyID, null);

        // Assumes at least one clip is assigned; Random.Range with an int maximum excludes it.
        projectileAudioSource.PlayOneShot(projectileAudioClips[Random.Range(0, projectileAudioClips.Length)]);
    }

    public void RotatePitch(Transform target)
    {
        // Works in the owner's local frame with x zeroed, so only pitch changes and the owner's
        // turning handles yaw.
        m_desiredForward = gunModuleOwner.transform.InverseTransformDirection(target.position - transform.position);
        m_desiredForward.x = 0;
        m_desiredForward.Normalize();
    }

    public void ResetPitch()
    {
        m_desiredForward = Vector3.forward;
    }

    void FixedUpdate()
    {
        // Eases toward the desired direction, mapped back through the owner's frame, at
        // rotateSpeed per second.
        transform.forward = Vector3.Lerp(transform.forward, gunModuleOwner.transform.TransformDirection(m_desiredForward), Time.deltaTime * rotateSpeed);
    }
}

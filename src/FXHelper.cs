using UnityEngine;

/// <summary>
/// Makes a particle effect follow a target; once the target is gone, emission stops and the effect
/// destroys itself after 3 seconds so existing particles can fade.
/// </summary>
public class FXHelper : MonoBehaviour
{
    public GameObject target;
    public Vector3 positionOffset;
  
    ParticleSystem m_particleSystem;

    // Use this for initialization
    void Start()
    {
        m_particleSystem = GetComponent<ParticleSystem>();

        // no particle system on this game object => exit:
        if (m_particleSystem == null)
        {
            Debug.Log("No Particle System found on GameObject " + gameObject.name);
            enabled = false;
            return;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // no target or target has expired => hide effect:
        if (target == null)
        {
            m_particleSystem.EnableEmission(false);

            // The delay lets particles already emitted finish rather than vanish at once.
            Destroy(gameObject, 3f);
            enabled = false;
            return;
        }

        // match effect position with target position:
        transform.position = target.transform.position + positionOffset;
    }


    public void SetTarget(GameObject TargetObject, Vector3 PositionOffset = default(Vector3))
    {
        target = TargetObject;
        positionOffset = PositionOffset;
    }
}

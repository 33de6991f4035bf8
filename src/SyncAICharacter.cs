/*
 * Feeds an AI character's motion to its PhotonTransformView on the client that owns it, and hands
 * ownership to a player who mounts it. Awake caches the components and switches the script off
 * when the debug disable flag is set or Photon is not connected, and Update then works only for
 * the owner. The private helpers toggle or destroy the object and script arrays set in the
 * inspector, skipping empty slots.
 */
using UnityEngine;

public class SyncAICharacter : MonoBehaviour {
    // Sync Movement
    [Header("Sync Movement")]
    public float syncMoveSpeed = 2f;
    public float syncTurnSpeed = 120f;
    public float smoothAmountMove = 20f;

    // Private
    private Vector3 smoothedSyncMoveSpeed;
    private AIMovementController m_movementCtrl;
    private Rigidbody m_rigidbody;
    private Animator m_animator;
    private PhotonTransformView m_transformView;
    private PhotonView photonView;

    [Header("Debug")]
    public bool disable = false;
    public bool overrideLocal = false;
    public bool overrideRemote = false;

    [Header("Components")]
    [Tooltip("When spawning on a remote client, these GameObjects will be deactivated.")]
    public GameObject[] remoteObjectsToDeactivate;
    [Tooltip("When spawning on a remote client, these GameObjects will be destroyed.")]
    public GameObject[] remoteObjectsToDestroy;
    [Tooltip("When spawning on a remote client, these MonoBehaviour scripts will be deactivated.")]
    public MonoBehaviour[] remoteScriptsToDeactivate;
    [Tooltip("When spawning on a remote client, these MonoBehaviour scripts will be destroyed.")]
    public MonoBehaviour[] remoteScriptsToDestroy;
    [Tooltip("When spawning on the master client, these GameObjects will be deactivated.")]
    public GameObject[] localObjectsToDeactivate;
    [Tooltip("When spawning on the master client, these GameObjects will be destroyed.")]
    public GameObject[] localObjectsToDestroy;
    [Tooltip("When spawning on the master client, these MonoBehaviour scripts will be deactivated.")]
    public MonoBehaviour[] localScriptsToDeactivate;
    [Tooltip("When spawning on the master client, these MonoBehaviour scripts will be destroyed.")]
    public MonoBehaviour[] localScriptsToDestroy;

    public void Awake()
    {
        m_movementCtrl = GetComponent<AIMovementController>();
        m_rigidbody = GetComponent<Rigidbody>();
        m_animator = GetComponent<Animator>();
        m_transformView = GetComponent<PhotonTransformView>();
        photonView = GetComponent<PhotonView>();

        // A disabled MonoBehaviour gets no Update calls, so nothing is synchronised offline.
        if (disable || !PhotonNetwork.connected)
        {
            enabled = false;
            return;
        }
    }

    public void Update()
    {
        if (photonView.isMine)
        {
            Vector3 adjustedVelocity;
            if(m_animator != null)
            {
                // With root motion the animator's velocity is the real motion, otherwise the
                // rigidbody's; either is scaled by syncMoveSpeed, so 3 units/s becomes 6 at the
                // default 2.
                adjustedVelocity = ((m_animator.applyRootMotion) ? m_animator.velocity : m_rigidbody.velocity) * syncMoveSpeed;
            }
            else
            {
                adjustedVelocity = m_rigidbody.velocity * syncMoveSpeed;
            }
             // Exponential smoothing: at 60 frames per second and smoothAmountMove 20, each frame
             // moves a third of the way to the new value; at low frame rates Lerp clamps a factor
             // above 1, so the value snaps.
             smoothedSyncMoveSpeed = Vector3.Lerp(smoothedSyncMoveSpeed, adjustedVelocity, Time.deltaTime * smoothAmountMove);
            // Without a movement controller the full syncTurnSpeed is reported.
            float adjustedRotation = (m_movementCtrl != null) ? m_movementCtrl.steerAmount * syncTurnSpeed : syncTurnSpeed;
            m_transformView.SetSynchronizedValues(smoothedSyncMoveSpeed, adjustedRotation);
        }
    }

    public void EnterMountCreature(int playerId)
    {
        // Transfers only when the owner differs; the new owner's client then takes the isMine
        // branch of Update.
        if(photonView.ownerId != playerId)
        {
            photonView.TransferOwnership(playerId);
        }
    }

    public void ExitMountCreature(int playerId)
    {        
    }

    private void ActivateGameObjects(GameObject[] objects, bool value)
    {
        foreach (GameObject obj in objects)
        {
            // Null slots in the inspector arrays are skipped.
            if (obj == null)
            {
                continue;

            }
            obj.SetActive(value);
        }
    }

    private void DestroyGameObjects(GameObject[] objects)
    {
        foreach (GameObject obj in objects)
        {
            if (obj == null)
            {
                continue;

            }
            // Destroy takes effect at the end of the current frame.
            Destroy(obj);
        }
    }

    private void ActivateScripts(MonoBehaviour[] scripts, bool value)
    {
        foreach (MonoBehaviour obj in scripts)
        {
            if (obj == null)
            {
                continue;

            }
            obj.enabled = value;
        }
    }

    private void DestroyScripts(MonoBehaviour[] scripts)
    {
        foreach (MonoBehaviour obj in scripts)
        {
            if (obj == null)
            {
                continue;

            }
            Destroy(obj);
        }
    }
}

/*
 * Sets up a networked player object for its role and feeds the local player's movement to
 * PhotonTransformView. Awake names the object by ownership. For remote copies it also makes the
 * rigidbody kinematic, parents the object under the world's Players object and moves its whole
 * hierarchy to the RemotePlayer layer. Update works only for the owner.
 */
using UnityEngine;

public class SyncPlayer : MonoBehaviour {
    // Sync Movement
    public float syncMoveSpeed = 2f;
    public float syncTurnSpeed = 120f;
    public float smoothAmountMove = 20f;

    // Private
    private Vector3 m_smoothedSyncMoveSpeed;
    private PlayerMovement m_PlayerMovement;
    private Rigidbody m_Rigidbody;
    private PhotonTransformView m_TransformView;
    private PhotonView photonView;

    public void Awake()
    {
        m_PlayerMovement = GetComponent<PlayerMovement>();
        m_Rigidbody = GetComponent<Rigidbody>();
        m_TransformView = GetComponent<PhotonTransformView>();
        photonView = GetComponent<PhotonView>();

        // check ownership of PhotonView on this game object
        if (photonView.isMine)
        {
            // Names read like LocalPlayer 1001, using the PhotonView's view ID.
            gameObject.name = "LocalPlayer " + photonView.viewID;
        }
        else
        {
            // Set RemotePlayer Layer
            m_Rigidbody.isKinematic = true;
            gameObject.name = "RemotePlayer " + photonView.viewID;
            if (World.CurrentWorld != null)
            {
                transform.parent = World.CurrentWorld.transform.Find("Players");
            }
            SetRemoteLayerRecursive(transform);
        }
    }

    public void SetRemoteLayerRecursive(Transform currentTransform)
    {
        currentTransform.gameObject.layer = LayerMask.NameToLayer("RemotePlayer");
        foreach (Transform childTransform in currentTransform)
        {
            // Recurses depth-first, so every descendant gets the layer, not just direct children.
            SetRemoteLayerRecursive(childTransform);
        }
    }

    public void Update()
    {
        if (photonView.isMine)
        {
            Vector3 adjustedVelocity = m_Rigidbody.velocity * syncMoveSpeed;
            m_smoothedSyncMoveSpeed = Vector3.Lerp(m_smoothedSyncMoveSpeed, adjustedVelocity, Time.deltaTime * smoothAmountMove);
            // Turn speed scales with the movement component's current turn amount.
            float adjustedRotation = m_PlayerMovement.m_TurnAmount * syncTurnSpeed;
            m_TransformView.SetSynchronizedValues(m_smoothedSyncMoveSpeed, adjustedRotation);
        }
    }
}

/*
 * Debug panel showing a repair droid's name, Photon owner id and behaviour state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DroidDebugPanel : CharacterDebugPanel
{
    public Text textName;
    public Text textPhotonOwnerId;
    public Text textState;
    private RepairDroidController m_targetDroidCtrl;

    /// <summary>
    /// Setting the droid also points the base panel's target at its transform, which UpdateDetails
    /// reads for the name.
    /// </summary>
    public RepairDroidController droidTarget
    {
        set {
            m_targetDroidCtrl = value;
            target = value.transform;
        }
    }

    void Start()
    {
        // Fields are filled at start only if a droid was already assigned.
        if (m_targetDroidCtrl != null)
            UpdateDetails();
    }

    protected override void UpdateDetails()
    {
        textName.text = target.name;
        textPhotonOwnerId.text = "OwnerId: " + m_targetDroidCtrl.GetComponent<PhotonView>().ownerId;
        textState.text = "State: " + m_targetDroidCtrl.eBehaviourState;
    }
}

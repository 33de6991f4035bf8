using UnityEngine;
using OpenWorldNetwork;

/// <summary>
/// Keeps boarding, identity, faction and per-system condition of one vehicle in step across
/// clients; the owner writes and every other client reads.
/// </summary>
public class SyncVehicle : MonoBehaviour
{
	[Header("Vehicle Stats")]
	public bool isBoarded;

    public VehicleSystem[] systems;

    private Rigidbody m_Rigidbody;
	private PhotonTransformView m_TransformView;

	private Vector3 smoothedSyncMoveSpeed;

	[Header("Sync Movement")]
	public float syncMoveSpeed = 2;
	public float syncTurnSpeed = 120;
	public float smoothAmountMove = 20;

    public PhotonView photonView {get; private set;}
    public VehicleManager vehicleManager {get; private set;}

	public DatabaseVehicle databaseVehicle {get; private set;}

	// The last time a request to flip the vehicle was made.
	private float lastFlipVehicleRequestTime {get; set;}
	/// <summary>
	/// Ratio of summed hit points to summed max hit points over all systems, e.g. 30 of 50 plus 20
	/// of 50 gives 0.5; zero when there are no systems or no max HP.
	/// </summary>
	public float overallVehicleHealthPercentage
	{
		get
		{
			float totalCurrentHP = 0;
			float totalMaxHP = 0;
			for (int i = 0; i < systems.Length; i++)
			{
				totalCurrentHP += systems[i].systemCondition.hitPoints;
				totalMaxHP += systems[i].systemCondition.maxHitPoints;
			}

			// Avoids dividing by zero when the systems array is empty or every max is zero.
			if (totalMaxHP <= 0) return 0;

			return (totalCurrentHP / totalMaxHP);
		}
	}

    public void Awake()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
		m_TransformView = GetComponent<PhotonTransformView>();

        photonView = GetComponent<PhotonView>();
        vehicleManager = GetComponent<VehicleManager>();
        databaseVehicle = GetComponent<DatabaseVehicle>();
    }

    /// <summary>
    /// Ownership moves to the boarding player first so that player's client becomes the writer in
    /// OnPhotonSerializeView and drives Update's movement sync.
    /// </summary>
    public void PlayerEnterVehicle(int playerId)
	{
		if (photonView.ownerId != playerId)
		{
			photonView.TransferOwnership(playerId);
		}

		// Send a message to all clients that we have boarded this vehicle
		photonView.RPC("SendBoarded", PhotonTargets.All, new object[] {true});
	}

	public void PlayerExitVehicle(int playerId)
	{
		// Ownership is left with the last driver; only the boarded flag is cleared on every
		// client.
		photonView.RPC("SendBoarded", PhotonTargets.All, new object[] {false});
	}

	// Asks that this vehicle be flipped upright
	public void FlipVehicle()
	{
		// Check that in the last second a request to flip the vehicle wasn't made,
		// because if that is the case, we will ignore this request.
		if (Time.time < lastFlipVehicleRequestTime + 1) return;
		
		// Save that a request was made
		lastFlipVehicleRequestTime = Time.time;

		// Send an RPC to all clients asking them to flip this vehicle; the request
		// will be handled by the owner of the vehicle
		photonView.RPC("SendFlipVehicle", PhotonTargets.All);
	}

	[PunRPC]
	public void SendBoarded(bool value, PhotonMessageInfo info)
	{
		// Save whether or not we're occupied
		this.isBoarded = value;
	}

	/// <summary>
	/// Sent to all clients, but only the owner acts, so the flip runs once and spreads through
	/// normal sync.
	/// </summary>
	[PunRPC]
	public void SendFlipVehicle()
	{
        if (this.photonView.isMine)
        {
            // Send a message if we're upside-down
            if (vehicleManager.isUpsideDown)
            {
                gameObject.SendMessage("BeginFlipVehicle");
            }
        }
	}

	// This function recursively sets the layer of the given transform and all
	//  of its children to the RemotePlayer physics layer.
	public void SetRemoteLayerRecursive(Transform currentTransform)
	{
		// Walks the whole hierarchy depth-first, so every child collider ends up on the same
		// layer.
		currentTransform.gameObject.layer = LayerMask.NameToLayer("RemotePlayer");
		
		foreach(Transform t in currentTransform)
		{
			SetRemoteLayerRecursive(t);
		}
	}

	/// <summary>
	/// Only the owner feeds velocity to the transform view; remote copies get their values from the
	/// network.
	/// </summary>
	public void Update()
	{
		if (this.photonView.isMine)
		{
			// Smooth movement speed
			Vector3 sync_movespeed = m_Rigidbody.velocity * syncMoveSpeed;
			// Exponential smoothing toward the scaled velocity; with smoothAmountMove 20 at 60 fps
			// each frame moves about a third of the way.
			smoothedSyncMoveSpeed = Vector3.Lerp(smoothedSyncMoveSpeed, sync_movespeed, Time.deltaTime * smoothAmountMove);

			// Rotation speed
			float sync_turnspeed = m_Rigidbody.angularVelocity.y * syncTurnSpeed;
			
			// Apply these syncronization changes to this vehicle
			m_TransformView.SetSynchronizedValues(smoothedSyncMoveSpeed, sync_turnspeed);
		}
	}

	// Sends/receives network data
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Read order must match write order exactly, including the extra power value after each
        // VehiclePower, or every later field is misread.
        if (stream.isWriting)
        {
            stream.SendNext(isBoarded);
			
            stream.SendNext((long)databaseVehicle.ID);
            stream.SendNext((long)databaseVehicle.avatarID);
            stream.SendNext((int)databaseVehicle.colonyID);
            stream.SendNext(databaseVehicle.ownerName);
            // Faction is sent as int and cast back on read, so both sides need the same enum
            // values.
            stream.SendNext((int)databaseVehicle.faction);

            for (int i = 0; i < systems.Length; i++)
            {
                stream.SendNext(systems[i].systemCondition);
                if (systems[i] is VehiclePower)
                {
                    stream.SendNext((systems[i] as VehiclePower).currentPower);
                }
            }
        }
        else
        {
            isBoarded = (bool)stream.ReceiveNext();

            databaseVehicle.ID = (ulong)(long)stream.ReceiveNext();
            databaseVehicle.avatarID = (ulong)(long)stream.ReceiveNext();
            databaseVehicle.colonyID = (uint)(int)stream.ReceiveNext();
            databaseVehicle.ownerName = (string)stream.ReceiveNext();
            databaseVehicle.faction = (AvatarFaction)(int)stream.ReceiveNext();

            // Assumes the same systems array, in the same order and with the same types, on every
            // client.
            for (int i = 0; i < systems.Length; i++)
            {
                systems[i].systemCondition = (VehicleSystemCondition)stream.ReceiveNext();
                if (systems[i] is VehiclePower)
                {
                    (systems[i] as VehiclePower).currentPower = (float)stream.ReceiveNext();
                }
            }
        }
    }
}

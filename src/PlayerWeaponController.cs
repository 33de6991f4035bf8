/*
 * Manages the player's equipped weapon and keeps other clients' copies in step over Photon. A swap
 * request stores a resource path under Weapons/ in m_nextWeaponType and asks the current weapon to
 * unequip. The swap completes in OnCompleteUnEquipPreviousWeapon, which is called straight away
 * when nothing is equipped. That method instantiates the prefab, records its path in
 * m_currentWeaponType and refreshes movement and IK. The owner streams that path through
 * OnPhotonSerializeView, and receivers rebuild their copy when it changes; gun shots travel
 * separately by RPC.
 */
using UnityEngine;

public class PlayerWeaponController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake only on the instance whose PhotonView is locally owned, so other players'
	/// controllers never claim it.
	/// </summary>
	public static PlayerWeaponController Me = null;

	/// <summary>
	/// Path requested by the latest swap, read by OnCompleteUnEquipPreviousWeapon; empty means
	/// unarmed.
	/// </summary>
	private string m_nextWeaponType = string.Empty;
	/// <summary>
	/// Path of the weapon actually instantiated, and the only weapon state sent to other clients.
	/// </summary>
	private string m_currentWeaponType = string.Empty;
	public static bool IsLookingDownSights;

	public PlayerWeapon currentWeapon;
	public Transform firstPersonTarget;
	public Transform thirdPersonTarget;

	public PhotonView photonView { get; private set; }

	public bool hasEquippedWeapon
	{
		get { return currentWeapon != null; }
	}

	public bool isGun
	{
		get { return hasEquippedWeapon && currentWeapon.isGun; }
	}

	public bool isRifle
	{
		get { return hasEquippedWeapon && currentWeapon.isRifle; }
	}

	public bool isPistol
	{
		get { return hasEquippedWeapon && currentWeapon.isPistol; }
	}

	public bool isMenuMode
	{
		get { return hasEquippedWeapon && currentWeapon.isMenu; }
	}

	public bool isInToolMode
	{
		get { return hasEquippedWeapon && currentWeapon.isRepairTool; }
	}

	public bool isInMapMode
	{
		get { return hasEquippedWeapon && currentWeapon.isMap; }
	}

	public bool isMelee
	{
		get { return hasEquippedWeapon && currentWeapon.isMelee; }
	}

	public bool hasZoomableWeapon
	{
		get { return hasEquippedWeapon && currentWeapon.isZoomable; }
	}

	public PlayerGun currentGun
	{
		get { return currentWeapon as PlayerGun; }
	}

	private void Awake()
	{
		photonView = GetComponent<PhotonView>();
		if (photonView.isMine)
		{
			Me = this;
		}
	}

	public void Start()
	{
		// Only the owner attaches by control type; remote copies always sit under the third-person
		// target via CreateRemoteWeapon.
		if (photonView.isMine)
		{
			SetControlType();
		}
	}

	public void SetControlType()
	{
		if (hasEquippedWeapon == true)
		{
			if (Player.ControlType == ControlType.FirstPerson)
			{
				currentWeapon.AttachFirstPerson();
			}
			else
			{
				currentWeapon.AttachThirdPerson();
			}
		}

		// IK is refreshed even when no weapon is equipped.
		PlayerIKManager.Me.SetWeaponIK();
	}

	public void AttachWeaponToParent(Transform weaponTrans)
	{
		if (Player.ControlType == ControlType.FirstPerson)
		{
			weaponTrans.parent = firstPersonTarget;
		}
		else
		{
			weaponTrans.parent = thirdPersonTarget;
		}

		weaponTrans.localPosition = Vector3.zero;
		weaponTrans.localRotation = Quaternion.identity;
	}

	public void SetupWeapon(PlayerWeapon newWeapon)
	{
		newWeapon.weaponController = this;
		newWeapon.playerOwner = gameObject;

		currentWeapon = newWeapon;
	}

	/// <summary>
	/// Runs on receiving clients when the streamed path changes, destroying the old copy first so
	/// only one weapon hangs off the third-person target; unlike SetupWeapon it leaves playerOwner
	/// unset.
	/// </summary>
	public void CreateRemoteWeapon()
	{
		if (currentWeapon != null)
		{
			Destroy(currentWeapon.gameObject);
		}

		if (string.IsNullOrEmpty(m_currentWeaponType))
		{
			currentWeapon = null;
			return;
		}

		currentWeapon = Instantiate((Object)Resources.Load<PlayerWeapon>("Weapons/" + m_currentWeaponType), transform.position, transform.rotation) as PlayerWeapon;
		currentWeapon.weaponController = this;

		currentWeapon.transform.parent = thirdPersonTarget;
		currentWeapon.transform.localPosition = Vector3.zero;
		currentWeapon.transform.localRotation = Quaternion.identity;
	}

	public void DebugGetAmmo()
	{
		if (isGun)
		{
			(currentWeapon as PlayerGun).DebugGetAmmo();
		}
	}

	public void FireWeaponStart()
	{
		if (hasEquippedWeapon)
		{
			currentWeapon.FireWeaponStart();
		}
	}

	public void FireWeaponHold()
	{
		if (hasEquippedWeapon)
		{
			currentWeapon.FireWeaponHold();
		}
	}

	public void ReloadWeapon()
	{
		if (hasEquippedWeapon)
		{
			currentWeapon.ReloadWeapon();
		}
	}

	public void RequestRepair(GameObject repairObject)
	{
		if (isInToolMode)
		{
			(currentWeapon as PlayerTool).RepairObject(repairObject);
		}
	}

	public void SwapToWeapon(ItemInfo info)
	{
		if (info != null)
		{
			// The path is the equipType value and the item's type joined by a slash, while every
			// consumable shares a single prefab path.
			WeaponType weaponTypeDir = (info as EquippableInfo).equipType;

			if (weaponTypeDir == WeaponType.CONSUMABLE)
			{
				m_nextWeaponType = "CONSUMABLE/_Consumable";
			}
			else
			{
				m_nextWeaponType = weaponTypeDir + "/" + info.type;
			}
		}
		else
		{
			m_nextWeaponType = string.Empty;
		}

		// The new path is stored before unequipping so the completion step knows what to load.
		if (hasEquippedWeapon)
		{
			currentWeapon.UnEquipWeapon();
		}
		else
		{
			OnCompleteUnEquipPreviousWeapon();
		}
	}

	public void SwapWeaponToMenuMode()
	{
		m_nextWeaponType = "MENU/InMenu";

		if (hasEquippedWeapon)
		{
			currentWeapon.UnEquipWeapon();
		}
		else
		{
			OnCompleteUnEquipPreviousWeapon();
		}
	}

	public void OnCompleteUnEquipPreviousWeapon()
	{
		if (string.IsNullOrEmpty(m_nextWeaponType) == false)
		{
			PlayerWeapon weaponPrefab = Resources.Load<PlayerWeapon>("Weapons/" + m_nextWeaponType);
			// On a failed load or an empty request both fields fall back to unarmed, and remote
			// clients then see an empty path and destroy their copy.
			if (weaponPrefab != null)
			{
				m_currentWeaponType = m_nextWeaponType;
				SetupWeapon(Instantiate((Object)weaponPrefab, transform.position, transform.rotation) as PlayerWeapon);
			}
			else
			{
				Debug.LogError("Failed to load Weapons/" + m_nextWeaponType);
				m_currentWeaponType = string.Empty;
				currentWeapon = null;
			}
		}
		else
		{
			m_currentWeaponType = string.Empty;
			currentWeapon = null;
		}

		// Movement is told about the swap whatever the outcome, but IK updates only while on foot.
		PlayerMovement.Me.SwapWeapon();

		if (Player.VehicleState == VehicleState.ON_FOOT)
		{
			PlayerIKManager.Me.SetWeaponIK();
		}
	}

	public void ReplicateGunShot(Vector3 position, Quaternion rotation, Vector3 direction)
	{
		// PhotonTargets.Others excludes the sender, so only remote copies replay the shot.
		photonView.RPC("SendReplicateGunShot", PhotonTargets.Others, position, rotation, direction);
	}

	[PunRPC]
	public void SendReplicateGunShot(Vector3 position, Quaternion rotation, Vector3 direction)
	{
		// A remote copy ignores the shot unless its replicated weapon is a gun.
		if (currentWeapon != null && currentWeapon is PlayerGun)
		{
			(currentWeapon as PlayerGun).ReplicateGunShot(position, rotation, direction);
		}
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(m_currentWeaponType);
		}
		else
		{
			// Rebuilding only on a changed string means repeated identical updates cost no
			// instantiation.
			string weap = (string)stream.ReceiveNext();

			if (weap != m_currentWeaponType)
			{
				m_currentWeaponType = weap;
				CreateRemoteWeapon();
			}
		}
	}
}

using UnityEngine;

/// <summary>
/// Holds a vehicle's inventory, power cells, weapons and turret, and routes shared power and fire
/// commands to them.
/// </summary>
public class VehicleModule : MonoBehaviour
{
    public ObjectInventory objectInventory;
    public VehiclePower[] vehiclePower;
	public VehicleWeapon[] vehicleWeapon;
	public Turret turret;
    public VehicleConstruction[] vehicleConstruction;

	private void Start()
	{
		// The turret stays off until boarding gives it the camera's aim target, and it turns off
		// again on exit.
		if (turret)
		{
			turret.enabled = false;
		}
	}

	#region Command Interfaces
	public void EnterVehicle()
	{
		if (turret)
		{
			turret.target = ThirdPersonCamera.Me.aimTarget;
			turret.enabled = true;
		}
	}

	public void ExitVehicle()
	{
		if (turret)
		{
			turret.target = null;
			turret.enabled = false;
		}
	}

	public float powerPercentage
	{
		get
		{
			// Do we have no power generators?
			if (vehiclePower == null || vehiclePower.Length <= 0)
			{
				return 0;
			}

			// We do have power generators...
			float currentPower = 0f;
			float maxPower = 0f;

			// Total them up
			foreach (VehiclePower power in vehiclePower)
			{
				// Totals all cells. For example, cells at 50/100 and 100/200 give 150/300 = 0.5.
				currentPower += power.currentPower;
				maxPower += power.maxPower;
			}

			// Avoid divide by zero error
			if (Mathf.Approximately(maxPower, 0f))
			{
				return 0;
			}

			// And finally, return the ratio
			return currentPower / maxPower;
		}
	}

	/// <summary>
	/// The whole amount comes from the first cell that still has power and is never split. A cell
	/// holding less than asked is emptied and the call still returns true. False means no cell had
	/// power.
	/// </summary>
	public bool ConsumePower(float powerAmount)
	{
		// Zero or negative requests succeed without touching any cell.
		if (powerAmount <= 0f)
		{
			return true;
		}

		// Do we have no power generators?
		if (vehiclePower == null || vehiclePower.Length <= 0)
		{
			return false;
		}

		// Loop through each power generator
		foreach (VehiclePower power in vehiclePower)
		{
			// Retreive the first power source that has power
			if (power.hasPower)
			{
				// Remove it
				power.ConsumePower(powerAmount);

				// Return that it removed power successfully
				return true;
			}
		}

		return false;
	}

    public void FireWeapon()
    {
        if (vehicleWeapon.Length > 0)
        {
            for (int i = 0; i < vehicleWeapon.Length; i++)
            {
                vehicleWeapon[i].Shoot();
            }
        }
    }

    public void FireWeaponWithCameraAim()
    {
        if (vehicleWeapon.Length > 0)
        {
            for (int i = 0; i < vehicleWeapon.Length; i++)
            {
                vehicleWeapon[i].ShootWithCameraAim();
            }
        }
    }

	#endregion
}

/*
 * Battery-style vehicle system whose charge VehicleModule drains and totals for its power
 * percentage. It counts as having power only while its hit points and its charge are both above
 * zero.
 */
using UnityEngine;

public class VehiclePower : VehicleSystem
{
	[Header("Power")]
	public float maxPower = 100f;
	public float currentPower = 100f;

	public bool hasPower
	{
		get { return (systemCondition.hitPoints > 0) && (currentPower > 0); }
	}

	protected override void Start()
	{
		base.Start();
		// Charge always starts full, whatever currentPower was set to in the inspector.
		currentPower = maxPower;
	}

	public void ConsumePower(float powerAmount)
	{
		// Floors at zero: 0.005 left minus 0.01 leaves 0.
		currentPower = Mathf.Max(currentPower - powerAmount, 0);
	}

	protected override void OnSystemBecomeNonFunctional()
	{

	}

	protected override void OnSystemBecomeFunctional()
	{

	}
}

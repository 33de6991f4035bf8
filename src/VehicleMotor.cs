/*
 * Vehicle system with no motor behavior of its own: activation goes to the base class, and changes
 * of state only print a message.
 */
using UnityEngine;

public class VehicleMotor : VehicleSystem {
	public override void ActivateVehicle()
	{
		base.ActivateVehicle();
	}

	public override void DeactivateVehicle()
	{
		base.DeactivateVehicle();
	}

	protected override void OnSystemBecomeNonFunctional()
	{
		print("MOTOR NOT FUNCTIONAL");
	}

	protected override void OnSystemBecomeFunctional()
	{
		print("MOTOR FUNCTIONAL");
	}
}

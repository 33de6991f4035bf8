/// <summary>
/// What the local player is riding or operating; ON_FOOT when in no vehicle. Vehicles give their
/// state through VehicleManager.vehicleState.
/// </summary>
public enum VehicleState
{
	ON_FOOT,
	Driving,
	Hovering,
	BoatCruising,
	Swimming,
	Flighting,
	GAV_HIGH_ALTITUDE,
	Turret,
	MountedGun,
	MountedCreature,
	WalkerFrame,
	LIM_P,
	RealTimeColonyView,
	EvacBoardRequest,
	StationaryCamera,
	Incapacitated
}

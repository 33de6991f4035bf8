/// <summary>
/// Where the local player is. A world starts the player on a planet, in low orbit or in space; a
/// spaceship climbs from the planet (SpaceEscape) to low orbit and comes back down through the
/// atmosphere (PlanetEscape) to the planet.
/// </summary>
public enum LocationType
{
	None,
	Planet,
	LowOrbit,
	Space,
	SpaceEscape,
	PlanetEscape,
	SpaceHover,
	SpaceAnomaly,
	CAVE
}

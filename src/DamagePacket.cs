/*
 * Carries the data for one hit: what was struck, who caused it, where it landed, the surface
 * normal and the travel direction, plus optional avatar and colony ids. A general constructor sets
 * a zero bonus; the worm-kill constructor fixes the base damage at 10000 and records the worm's
 * start and end points.
 */
using UnityEngine;

public class DamagePacket
{
	public DamagePacket(bool isProjectile, GameObject hitObj, GameObject ownr, int dmg, Vector3 pos, Vector3 n, Vector3 h, ulong aID = 0, uint cID = 0)
	{
		this.isProjectile = isProjectile;
		this.hitGO = hitObj;
		this.owner = ownr;
		this.baseDamage = dmg;
		this.bonusDamage = 0;
		this.position = pos;
		this.normal = n;
		this.heading = h;
		this.avatarID = aID;
		this.colonyID = cID;
	}

	/// <summary>
	/// hitObj must not be null, because the position is read from its transform.
	/// </summary>
	public DamagePacket(GameObject hitObj, GameObject ownr, Vector3 h, Vector3 start, Vector3 end)
	{
		this.isProjectile = false;
		this.hitGO = hitObj;
		this.owner = ownr;
		this.baseDamage = 10000;
		this.bonusDamage = 0;
		this.position = this.hitGO.transform.position;
		// The normal is taken as the reverse of the heading.
		this.normal = -h;
		this.heading = h;
		this.avatarID = 0UL;
		this.colonyID = 0u;
		this.isWormKill = true;
		this.wormStartPosition = start;
		this.wormEndPosition = end;
	}

	public bool isProjectile { get; private set; }

	public GameObject hitGO { get; private set; }

	public GameObject owner { get; private set; }

	/// <summary>
	/// The sum is computed on each read, so a base of 25 with a bonus of 5 gives 30.
	/// </summary>
	public int damage
	{
		get
		{
			return this.baseDamage + this.bonusDamage;
		}
	}

	public Vector3 position { get; private set; }

	public Vector3 normal { get; private set; }

	public Vector3 heading { get; private set; }

	public ulong avatarID { get; private set; }

	public uint colonyID { get; private set; }

	public bool isWormKill { get; private set; }

	public Vector3 wormStartPosition { get; private set; }

	public Vector3 wormEndPosition { get; private set; }

	public int baseDamage;

	public int bonusDamage;
}

/// <summary>
/// Something that can take damage from a hit (melee, projectile, creature attack, worm).
/// </summary>
public interface IDamageable
{
	/// <summary>
	/// Applies the hit. Returns true when the damage was accepted, which is when the attacker's
	/// rewards and costs apply.
	/// </summary>
	bool TakeDamage(DamagePacket pkt);
}

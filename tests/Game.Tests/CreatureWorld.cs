using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Helpers for the creature jobs: a local game launched and the player standing in the level, the
// player moved about as the game's teleport does, creatures spawned as the spawner does and hit
// as a gun hits them.
public static class CreatureWorld
{
	public static PlayerHealth Health { get { return PlayerHealth.Me; } }

	// What the menu leaves for a new avatar's local game, run until the player stands in the level.
	public static void Launch()
	{
		LevelWorld.LaunchLocal(new AvatarSettings(0, "Rook"));
		LevelWorld.RunUntil(() => Player.Transform != null, 30f);
		StandIn.Run(2f);
	}

	public static void Teleport(Vector3 position)
	{
		PlayerControl.Me.TeleportToPosition(position, Quaternion.identity);
		StandIn.Run(0.5f);
	}

	// A crab from the spawner, rising from the ground (hunting the prey when there is one), run
	// until it stands on the ground.
	public static LandCreatureBrain Spawn(Vector3 position, GameObject prey, int level = 1)
	{
		LandCreatureBrain brain = SpawnEvent.Me.SpawnCreature(EnemyType.CRAB, position, prey, level);
		LevelWorld.RunUntil(() => brain.eBehaviourState != LandCreatureBrain.EBehaviourState.SPAWN_UNDERGROUND, 5f);
		return brain;
	}

	public static List<LandCreatureBrain> Creatures()
	{
		return Object.FindObjectsOfType<LandCreatureBrain>().Where(b => !b.GetComponent<CreatureHealth>().isDead).ToList();
	}

	public static AttackableSegment Segment(Component creature, string name)
	{
		return creature.GetComponentsInChildren<AttackableSegment>().First(s => s.name == name);
	}

	// A shot of the player's into the segment, as a gun's hit hands it to what it hits.
	public static bool Shoot(AttackableSegment segment, int damage)
	{
		Vector3 at = segment.transform.position;
		Vector3 heading = (at - Player.Transform.position).normalized;
		bool taken = ((IDamageable)segment).TakeDamage(new DamagePacket(false, segment.gameObject, Player.GameObject, damage, at, -heading, heading));
		StandIn.Step(StandIn.FrameTime);
		return taken;
	}

	public static float Flat(Vector3 a, Vector3 b)
	{
		return Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z));
	}
}

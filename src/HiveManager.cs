using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the hive exit's HUD in step with the hive: infested while a living creature is inside
/// the hive, cleared once all of them are killed. Creatures removed unkilled (after the player's
/// death, say) clear nothing; the hive stays infested until the next ones are killed.
/// </summary>
public class HiveManager : MonoBehaviour 
{
	public HiveTrigger hiveTrigger;
	public float hiveRadius = 40f;

	private bool m_infested;
	private List<CreatureHealth> m_creatures = new List<CreatureHealth>();

	void Update()
	{
		if (m_creatures.Exists(creature => creature == null && !creature.isDead))
		{
			m_creatures.Clear();
		}
		foreach (CreatureHealth creature in FindObjectsOfType<CreatureHealth>())
		{
			// Only living creatures within hiveRadius are added. Dead ones are never removed, so
			// Count > 0 separates "all killed" from "none ever tracked".
			if (!creature.isDead && !m_creatures.Contains(creature) && Vector3.Distance(creature.transform.position, transform.position) < hiveRadius)
			{
				m_creatures.Add(creature);
			}
		}

		// The HUD reacts to changes in this flag, not to its level, so each message goes out once
		// per transition.
		bool infested = m_creatures.Exists(creature => !creature.isDead);
		if (infested && !m_infested)
		{
			hiveTrigger.SetHiveExit();
		}
		else if (!infested && m_infested && m_creatures.Count > 0)
		{
			// The exit stays open for the player to leave by.
			hiveTrigger.SetHiveCleared();
		}
		m_infested = infested;
	}
}

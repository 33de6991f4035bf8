using UnityEngine;

/// <summary>
/// Keeps the hive exit's HUD in step with the hive: infested while a living creature is inside
/// the hive, cleared once the last of them is killed.
/// </summary>
public class HiveManager : MonoBehaviour 
{
	public HiveTrigger hiveTrigger;
	public float hiveRadius = 40f;

	private bool m_infested;

	void Update()
	{
		if (hiveTrigger.Cleared) return;

		bool infested = false;
		foreach (CreatureHealth creature in FindObjectsOfType<CreatureHealth>())
		{
			if (!creature.isDead && Vector3.Distance(creature.transform.position, transform.position) < hiveRadius)
			{
				infested = true;
			}
		}

		if (infested && !m_infested)
		{
			hiveTrigger.SetHiveExit();
		}
		else if (!infested && m_infested)
		{
			hiveTrigger.HiveCleared();
		}
		m_infested = infested;
	}
}

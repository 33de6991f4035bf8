/*
 * Picks a random set of station modules and fails them one after another. Start chooses a count,
 * gathers every SpaceStationModule under ConstructSpaceStation.SpaceStationContainer, and fills
 * m_failingModules from the indices returned by Utilities.Helpers.RandomHandFromRange. The
 * ActivateSystemFailures coroutine triggers each module's failure with a random delay until
 * destruction, waits a random interval between failures, and then destroys this manager.
 */
using UnityEngine;
using System.Collections;

public class SystemFailuresManager : MonoBehaviour
{
	[Tooltip("Random range of modules to have system failures.")]
	public Vector2		numberOfFailingModules = new Vector2(2, 4);

	[Tooltip("Rate at which the list of randomly selected modules will sequentially fail.")]
	public Vector2		failRate = new Vector2(0.5f, 3f);
	
	[Tooltip("Time after system failure is activated until the module fails and destroys completely.")]
	public Vector2		timeToTotalSystemFailure = new Vector2(2f, 5f);
	
	private SpaceStationModule[]	m_failingModules;

	void Start()
	{
		// The integer Random.Range excludes its upper bound, so the +1 makes (2,4) yield 2, 3 or
		// 4.
		DetermineFailingModules(Random.Range((int)numberOfFailingModules.x, (int)numberOfFailingModules.y+1));
		StartCoroutine ("ActivateSystemFailures");
	}
	
	void DetermineFailingModules(int NumModules)
	{
		if (ConstructSpaceStation.SpaceStationContainer == null)
		{
			return;
		}
		
		SpaceStationModule[] modulesList = ConstructSpaceStation.SpaceStationContainer.GetComponentsInChildren<SpaceStationModule>();
		if (modulesList==null || modulesList.Length<=0)
		{
			return;
		}
		
		// Any slot left unfilled stays null and is skipped during activation.
		m_failingModules = new SpaceStationModule[NumModules];
		
		// pick a number of modules to fail:
		var then = Utilities.Helpers.RandomHandFromRange(0, modulesList.Length-1, NumModules, 1);
		for (int i=0; i<then.Count; i++)
		{
			m_failingModules[i] = modulesList[then[i]];
		}
	}

	IEnumerator ActivateSystemFailures()
	{
		if (m_failingModules == null || m_failingModules.Length <= 0)
		{
			Destroy(gameObject); // no failures specified => exit.
			yield break;
		}
		
		for (int i=0; i<m_failingModules.Length; i++)
		{
			// Also skips a module that was destroyed after selection, e.g. by a meteorite, because
			// Unity reports destroyed objects as null.
			if (m_failingModules[i] != null)
			{
				m_failingModules[i].ActivateSystemFailure(Random.Range(timeToTotalSystemFailure.x, timeToTotalSystemFailure.y));
				// The wait happens only after an actual failure, so skipped slots add no delay.
				yield return new WaitForSeconds(Random.Range(failRate.x, failRate.y));
			}
		}

		Destroy(gameObject); // exit after list of failing modules is exhausted.
	}

}

// Stand-in for the Unity engine: NavMeshAgent (in UnityEngine, as the scripts import it). There
// is no navigation mesh; SetDestination records where the agent was sent.
namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		Vector3 m_destination;

		public Vector3 destination { get { return m_destination; } set { m_destination = value; } }

		public bool SetDestination(Vector3 target)
		{
			m_destination = target;
			return true;
		}
	}
}

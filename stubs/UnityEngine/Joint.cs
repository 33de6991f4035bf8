// Stand-in for the Unity engine: Joint and FixedJoint. They keep the body they connect to and
// their break limits; with no collision response there are no joint forces, so none breaks.
namespace UnityEngine
{
	public class Joint : Component
	{
		Rigidbody m_connectedBody;
		float m_breakForce = Mathf.Infinity;
		float m_breakTorque = Mathf.Infinity;

		public Rigidbody connectedBody { get { return m_connectedBody; } set { m_connectedBody = value; } }
		public float breakForce { get { return m_breakForce; } set { m_breakForce = value; } }
		public float breakTorque { get { return m_breakTorque; } set { m_breakTorque = value; } }
	}

	public class FixedJoint : Joint
	{
	}
}

// Stand-in for the Unity engine: PhysicMaterial and PhysicMaterialCombine. The values are kept
// for the scripts that read them; there is no collision response that would use them.
namespace UnityEngine
{
	public enum PhysicMaterialCombine
	{
		Average = 0,
		Multiply = 1,
		Minimum = 2,
		Maximum = 3
	}

	public class PhysicMaterial : Object
	{
		float m_staticFriction = 0.6f;
		float m_dynamicFriction = 0.6f;
		float m_bounciness;
		PhysicMaterialCombine m_frictionCombine = PhysicMaterialCombine.Average;
		PhysicMaterialCombine m_bounceCombine = PhysicMaterialCombine.Average;

		public float staticFriction { get { return m_staticFriction; } set { m_staticFriction = value; } }
		public float dynamicFriction { get { return m_dynamicFriction; } set { m_dynamicFriction = value; } }
		public float bounciness { get { return m_bounciness; } set { m_bounciness = value; } }
		public PhysicMaterialCombine frictionCombine { get { return m_frictionCombine; } set { m_frictionCombine = value; } }
		public PhysicMaterialCombine bounceCombine { get { return m_bounceCombine; } set { m_bounceCombine = value; } }

		internal PhysicMaterial Copy()
		{
			return new PhysicMaterial
			{
				name = name + " (Instance)",
				m_staticFriction = m_staticFriction,
				m_dynamicFriction = m_dynamicFriction,
				m_bounciness = m_bounciness,
				m_frictionCombine = m_frictionCombine,
				m_bounceCombine = m_bounceCombine
			};
		}
	}
}

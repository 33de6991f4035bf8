// Stand-in for the IK plugin (RootMotion.FinalIK): SolverManager, the component base that updates
// an IK solver after animation each frame while it is enabled, and BipedReferences, a biped's
// bones.
using UnityEngine;

namespace RootMotion
{
	public class SolverManager : MonoBehaviour
	{
		public bool fixTransforms = true;

		protected virtual void UpdateSolver()
		{
		}

		void LateUpdate()
		{
			UpdateSolver();
		}
	}

	[System.Serializable]
	public class BipedReferences
	{
		public Transform root;
	}
}

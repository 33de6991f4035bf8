// Stand-in for the IK plugin (RootMotion.FinalIK): IKSolver and the solvers src uses (and the chain
// solver of a creature's leg). They hold their targets and weights; solving moves no bone, and
// Update calls OnPostUpdate as a solved frame does.
using UnityEngine;

namespace RootMotion.FinalIK
{
	[System.Serializable]
	public abstract class IKSolver
	{
		public delegate void UpdateDelegate();

		public Vector3 IKPosition;
		[Range(0f, 1f)]
		public float IKPositionWeight = 1f;
		public UpdateDelegate OnPostUpdate;

		public Vector3 GetIKPosition() { return IKPosition; }
		public void SetIKPosition(Vector3 position) { IKPosition = position; }
		public float GetIKPositionWeight() { return IKPositionWeight; }
		public void SetIKPositionWeight(float weight) { IKPositionWeight = Mathf.Clamp01(weight); }

		// The bones the solver moves; a solver that holds no chain has none.
		public virtual Point[] GetPoints() { return new Point[0]; }

		public void Update()
		{
			if (OnPostUpdate != null) OnPostUpdate();
		}

		[System.Serializable]
		public class Point
		{
			public Transform transform;
		}
	}

	// A solver over a chain of bones, aimed at a target.
	[System.Serializable]
	public class IKSolverHeuristic : IKSolver
	{
		public Transform target;
		public IKSolver.Point[] bones = new IKSolver.Point[0];

		public override IKSolver.Point[] GetPoints() { return bones; }
	}

	// Cyclic coordinate descent over a chain of bones, as a creature's procedural leg uses.
	[System.Serializable]
	public class IKSolverCCD : IKSolverHeuristic
	{
	}

	[System.Serializable]
	public class IKSolverAim : IKSolverHeuristic
	{
		// The transform that is aimed at the IK position.
		public Transform transform;
	}

	[System.Serializable]
	public class IKSolverLookAt : IKSolver
	{
		[Range(0f, 1f)]
		public float bodyWeight = 0.5f;
		[Range(0f, 1f)]
		public float headWeight = 0.5f;
	}
}

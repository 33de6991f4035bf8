// Stand-in for the IK plugin (RootMotion.FinalIK): IK, the base of the IK components, the three
// that src uses (full body biped, aim, look at) and the leg chain a creature's procedural leg
// carries. Each holds its solver and updates it after animation.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public abstract class IK : SolverManager
	{
		public abstract IKSolver GetIKSolver();

		protected override void UpdateSolver()
		{
			GetIKSolver().Update();
		}
	}

	public class FullBodyBipedIK : IK
	{
		public BipedReferences references = new BipedReferences();
		public IKSolverFullBodyBiped solver = new IKSolverFullBodyBiped();

		public override IKSolver GetIKSolver() { return solver; }
	}

	// The IK on a creature's procedural leg: the chain of bones from hip to foot, aimed at the
	// leg's step target.
	public class CCDIK : IK
	{
		public IKSolverCCD solver = new IKSolverCCD();

		public override IKSolver GetIKSolver() { return solver; }
	}

	public class AimIK : IK
	{
		public IKSolverAim solver = new IKSolverAim();

		public override IKSolver GetIKSolver() { return solver; }
	}

	public class LookAtIK : IK
	{
		public IKSolverLookAt solver = new IKSolverLookAt();

		public override IKSolver GetIKSolver() { return solver; }
	}
}

// Stand-in for the IK plugin (RootMotion.FinalIK): the full body solver, its biped form with the
// named effectors, chains and limb mappings, and the parts they are made of. All of it holds
// values.
using UnityEngine;

namespace RootMotion.FinalIK
{
	[System.Serializable]
	public class IKSolverFullBody : IKSolver
	{
		public IKEffector[] effectors = new IKEffector[0];
	}

	[System.Serializable]
	public class IKSolverFullBodyBiped : IKSolverFullBody
	{
		public FBIKChain leftArmChain = new FBIKChain();
		public FBIKChain rightArmChain = new FBIKChain();
		public IKMappingLimb leftArmMapping = new IKMappingLimb();
		public IKMappingLimb rightArmMapping = new IKMappingLimb();
		public IKMappingLimb leftLegMapping = new IKMappingLimb();
		public IKMappingLimb rightLegMapping = new IKMappingLimb();

		public IKSolverFullBodyBiped()
		{
			effectors = new IKEffector[9];
			for (int i = 0; i < effectors.Length; i++) effectors[i] = new IKEffector();
		}

		public IKEffector bodyEffector { get { return GetEffector(FullBodyBipedEffector.Body); } }
		public IKEffector leftShoulderEffector { get { return GetEffector(FullBodyBipedEffector.LeftShoulder); } }
		public IKEffector rightShoulderEffector { get { return GetEffector(FullBodyBipedEffector.RightShoulder); } }
		public IKEffector leftThighEffector { get { return GetEffector(FullBodyBipedEffector.LeftThigh); } }
		public IKEffector rightThighEffector { get { return GetEffector(FullBodyBipedEffector.RightThigh); } }
		public IKEffector leftHandEffector { get { return GetEffector(FullBodyBipedEffector.LeftHand); } }
		public IKEffector rightHandEffector { get { return GetEffector(FullBodyBipedEffector.RightHand); } }
		public IKEffector leftFootEffector { get { return GetEffector(FullBodyBipedEffector.LeftFoot); } }
		public IKEffector rightFootEffector { get { return GetEffector(FullBodyBipedEffector.RightFoot); } }

		public IKEffector GetEffector(FullBodyBipedEffector effector) { return effectors[(int)effector]; }
	}

	public enum FullBodyBipedEffector
	{
		Body,
		LeftShoulder,
		RightShoulder,
		LeftThigh,
		RightThigh,
		LeftHand,
		RightHand,
		LeftFoot,
		RightFoot
	}

	[System.Serializable]
	public class IKEffector
	{
		public Transform bone;
		public Transform target;
		[Range(0f, 1f)]
		public float positionWeight;
		[Range(0f, 1f)]
		public float rotationWeight;
		public Vector3 positionOffset;
		[Range(0f, 1f)]
		public float maintainRelativePositionWeight;
	}

	[System.Serializable]
	public class FBIKChain
	{
		public IKConstraintBend bendConstraint = new IKConstraintBend();
	}

	// Bends a limb towards a goal.
	[System.Serializable]
	public class IKConstraintBend
	{
		public Transform bendGoal;
		[Range(0f, 1f)]
		public float weight;
	}

	[System.Serializable]
	public class IKMapping
	{
	}

	[System.Serializable]
	public class IKMappingLimb : IKMapping
	{
		[Range(0f, 1f)]
		public float maintainRotationWeight;
	}
}

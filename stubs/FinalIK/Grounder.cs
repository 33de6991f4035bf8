// Stand-in for the IK plugin (RootMotion.FinalIK): the grounders that plant a character's feet on
// the ground, the offset modifiers (recoil) and the rotation limits. They hold their values; none
// moves a bone.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public abstract class Grounder : MonoBehaviour
	{
		[Range(0f, 1f)]
		public float weight = 1f;
	}

	public class GrounderFBBIK : Grounder
	{
	}

	public class GrounderIK : Grounder
	{
	}

	public abstract class OffsetModifier : MonoBehaviour
	{
	}

	public class Recoil : OffsetModifier
	{
	}

	// A joint's rotation limit. This one names no range, so applying it keeps the rotation.
	public class RotationLimit : MonoBehaviour
	{
		public void Apply()
		{
		}

		// Stops the limit from applying itself each frame, for a caller that applies it by hand.
		public void Disable()
		{
			enabled = false;
		}
	}
}

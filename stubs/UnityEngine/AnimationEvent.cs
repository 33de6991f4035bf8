// Stand-in for the Unity engine: AnimationEvent, a call that a clip makes at a time (seconds into
// the clip) to a function of the scripts beside its animator.
namespace UnityEngine
{
	[System.Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}
}

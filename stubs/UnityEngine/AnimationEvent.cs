// Stand-in for the Unity engine: AnimationEvent, a call that a clip makes at a time (seconds into
// the clip) to a function of the scripts beside its animator, with its string parameter when the
// function takes one.
namespace UnityEngine
{
	[System.Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter = "";
	}
}

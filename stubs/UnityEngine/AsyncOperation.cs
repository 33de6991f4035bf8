// Stand-in for the Unity engine: AsyncOperation, the handle of a background scene load.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		internal SceneManagement.LoadSceneMode mode;
		internal bool isSceneLoad;
		internal bool immediate;

		public bool allowSceneActivation { get; set; } = true;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public int priority { get; set; }
	}
}

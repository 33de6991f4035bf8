// Stand-in for the Unity engine: Cursor and CursorLockMode. The values are kept and given back.
namespace UnityEngine
{
	public enum CursorLockMode
	{
		None,
		Locked,
		Confined
	}

	public static class Cursor
	{
		static bool s_visible = true;
		static CursorLockMode s_lockState = CursorLockMode.None;

		static Cursor()
		{
			Engine.ResetHooks.Add(() =>
			{
				s_visible = true;
				s_lockState = CursorLockMode.None;
			});
		}

		public static bool visible
		{
			get { return s_visible; }
			set { s_visible = value; }
		}

		public static CursorLockMode lockState
		{
			get { return s_lockState; }
			set { s_lockState = value; }
		}
	}
}

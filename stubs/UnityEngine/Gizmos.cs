// Stand-in for the Unity engine: Gizmos, the editor's scene-view drawing. Nothing is drawn; the
// colour and matrix are kept and given back.
namespace UnityEngine
{
	public static class Gizmos
	{
		static Color s_color = Color.white;
		static Matrix4x4 s_matrix = Matrix4x4.identity;

		static Gizmos()
		{
			Engine.ResetHooks.Add(() =>
			{
				s_color = Color.white;
				s_matrix = Matrix4x4.identity;
			});
		}

		public static Color color
		{
			get { return s_color; }
			set { s_color = value; }
		}

		public static Matrix4x4 matrix
		{
			get { return s_matrix; }
			set { s_matrix = value; }
		}

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}
}

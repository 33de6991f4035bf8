// Stand-in for the debug-drawing helper: its shapes appear only in the editor's scene view, which
// the stand-in has not, so they draw nothing.
using UnityEngine;

public static class DebugExtension
{
	public static void DrawCircle(Vector3 position, Vector3 up, Color color, float radius)
	{
	}

	public static void DebugCircle(Vector3 position, Vector3 up, Color color, float radius)
	{
	}

	public static void DebugWireSphere(Vector3 position, Color color, float radius)
	{
	}
}

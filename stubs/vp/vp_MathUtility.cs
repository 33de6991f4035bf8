// Stand-in for the first-person kit's utilities (vp_*): vp_MathUtility, the vector helpers src
// uses.
using UnityEngine;

public static class vp_MathUtility
{
	// The vector with each component that is not a number replaced by the fallback's.
	public static Vector2 NaNSafeVector2(Vector2 vector, Vector2 prevVector = default(Vector2))
	{
		vector.x = float.IsNaN(vector.x) ? prevVector.x : vector.x;
		vector.y = float.IsNaN(vector.y) ? prevVector.y : vector.y;
		return vector;
	}
}

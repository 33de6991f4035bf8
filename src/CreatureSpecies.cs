/*
 * Holds per-species tuning: stat multipliers, scale spread, textures, colors and speeds.
 */
using UnityEngine;

[System.Serializable]
public class CreatureSpecies
{
	public string name = string.Empty;
	public float healthMod = 1.0f;
	public float damageMod = 1.0f;

	public float scaleMedian = 1.0f;
	[Range(0, 1f)]
	public float scaleVariance = 0.2f;
	/// <summary>
	/// Draws a new value on each read: median 1 and variance 0.2 give scales from 0.8 to 1.2.
	/// </summary>
	public float randomScale { get { return Random.Range(scaleMedian - scaleVariance, scaleMedian + scaleVariance); } }
	public Texture[] texture;
	public Color highlightColor = Color.white;
	public Color shadowColor = Color.white;
	public Color specColor = Color.grey;
	public Color ambientColor = Color.black;
	public Color specialColor = Color.white;
	public float walkSpeed;
	public float runSpeed;

	public Texture GetTexture(int index)
	{
		if (texture == null)
		{
			return null;
		}

		// A null array or an out-of-range index yields null instead of throwing.
		if (index < 0 || index >= texture.Length)
		{
			return null;
		}

		return texture[index];
	}
}

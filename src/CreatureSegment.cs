/*
 * Tracks health for one limb and switches off its attackable parts, mesh and procedural leg
 * together when it is deactivated or removed.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
//Representation of a Limb/Tentacle
public class CreatureSegment
{
	//Represents a single, parented game object, likely a mesh
	public GameObject meshObj;
	public ProceduralLegManager leg;

	//Attackable limbs, may be several meshes
	public AttackableSegment[] attackableSegments;
	public int baseHealth = 10, maxHealth = 10;
	public int m_currentHealth;
	/// <summary>
	/// Fraction of maxHealth left: 5 of 10 gives 0.5, and IsHealthBelowPercentage(0.5) is then true
	/// because the test includes equality.
	/// </summary>
	public float healthPercentage { get { return (float)m_currentHealth / (float)maxHealth; } }
	public bool isActive { get { return attackableSegments[0].isActive; } }

	public bool isVital;

	public void Initialize(CreatureHealth ctrl, int id)
	{
		
		// Health restarts at maxHealth, and each attackable segment is bound to the health
		// controller under this segment's id.
		m_currentHealth = maxHealth;
		foreach (AttackableSegment seg in attackableSegments)
		{
			seg.Init(ctrl, id);
		}
	}

	public void TakeDamage(int DamageAmount)
	{
		// Clamped at zero, so IsDestroyed is true once damage meets or exceeds the remaining
		// health.
		m_currentHealth = Mathf.Max(m_currentHealth - DamageAmount, 0);
	}

	public bool IsHealthBelowPercentage(float percentage)
	{
		return healthPercentage <= percentage;
	}

	public bool IsDestroyed()
	{
		return m_currentHealth <= 0;
	}

	//Disables attackable and mesh object
	public void Deactivate()
	{
		foreach (AttackableSegment seg in attackableSegments)
		{
			if (seg != null)
			{
				seg.Deactivate();
			}
		}

		if (meshObj != null)
		{
			meshObj.SetActive(false);
		}

		if(leg != null)
		{
			leg.isActive = false;
		}
	}

	public void DestroyAttackableSegments(bool destroyAttackableSegmentGameObjects)
	{
		foreach (AttackableSegment seg in attackableSegments)
		{
			if (seg != null)
			{
				seg.Remove(destroyAttackableSegmentGameObjects);
			}
		}
	}
}

/*
 * Debug panel that shows a creature's name and one line of current health per segment. Assigning
 * creatureTarget stores the health component and points the base class target at its transform.
 * Start fills the texts once when a target is already set.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatureDebugPanel : CharacterDebugPanel
{
	public Text	textName;
	public Text	textHealth;
	CreatureHealth m_targetHealth;

	//---------------------------------------
	public CreatureHealth creatureTarget 
	{ 
		set 
		{ 
			m_targetHealth = value;
			// The setter dereferences value, so assigning null throws.
			target = value.transform;
		}
	}

	//---------------------------------------
	// Use this for initialization
	void Start()
	{
		if (m_targetHealth != null)
		{
			UpdateDetails();
		}
	}

	//---------------------------------------
	protected override void UpdateDetails()
	{
		textName.text = target.name;
		textHealth.text = GetCreatureHealth();
	}

	//---------------------------------------
	string GetCreatureHealth()
	{
		string s = string.Empty;
		for (int i=0; i<m_targetHealth.segments.Length; i++)
		{
			// For example, two segments at 50 and 0 give "S0: 50\nS1: 0\n".
			s += "S"+i+": "+m_targetHealth.segments[i].m_currentHealth+"\n";
		}
		return s;
	}
}

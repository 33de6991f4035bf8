/*
 * Shows one proficiency's level as two digits (5 shows as "05") and its XP fraction on a slider,
 * refreshed on enable or through UpdateUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProficiencyUI : MonoBehaviour
{
	public ProficiencyType type;
	public Text level;
	public Slider xp;
	
	
	private void OnEnable()
	{
		UpdateUI();
	}
	
	public void UpdateUI()
	{
		if( PlayerLevel.Me == null )
			return;
		
		level.text = PlayerLevel.Me.GetProficiencyLevel( type ).ToString( "D2" );
		xp.value = PlayerLevel.Me.GetProficiencyXPPercentage( type );
	}
}

/*
 * Holds one warning text slot that a key claims. Activate stores the key and derives the text,
 * outline, pulse and icon colours from one colour. Deactivate clears the slot only for the key
 * that owns it. TransferFrom copies a busy slot's key, text and colours, then resets the source
 * with Init. The Outline and PulseColor on the text object are looked up on first use and cached.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class VitalWarning 
{
	public string key			= string.Empty;
	public Text textComponent;
	public PulseColor warningIcon;
	
	private Outline m_outline;
	private Outline outline			{ get { if( m_outline == null ) { m_outline = textComponent.GetComponent<Outline>(); }return m_outline; } }
	
	private PulseColor m_pulse;
	private PulseColor pulse		{ get { if( m_pulse == null ) { m_pulse = textComponent.GetComponent<PulseColor>(); }return m_pulse; } }
	
	
	/// <summary>
	/// An empty key means the slot is free.
	/// </summary>
	public bool isBusy				{ get { return !string.IsNullOrEmpty( key ); } }
	
	
	public bool IsOwned( string vitalKey )
	{
		return key == vitalKey;
	}
	
	public void Init()
	{
		key = string.Empty;
		textComponent.gameObject.SetActive( false );
	}
	
	public void Activate( string newKey, string message, Color color )
	{
		key						= newKey;
		
		textComponent.color		= color;
		// The outline, pulse and icon colours are all derived from the same colour, so the whole
		// warning shares one tint.
		outline.effectColor		= color.ModValue( 0.5f );
		
		pulse.colorStart		= color.ModSaturation( 0.5f );
		pulse.colorEnd			= color.SetAlpha( 0.5f );
		
		warningIcon.colorStart	= pulse.colorStart;
		warningIcon.colorEnd	= pulse.colorEnd;
		
		textComponent.text		= message;
		textComponent.gameObject.SetActive( true );
	}
	
	public bool Deactivate( string vitalKey )
	{
		// We only want whoever owns it to be able to do this :)
		if( IsOwned( vitalKey ) )
		{
			key = string.Empty;
			textComponent.gameObject.SetActive( false );
			return true;
		}
		
		return false;
	}
		
	public void TransferFrom( VitalWarning other )
	{
		// A free source is ignored, and this slot keeps its current state.
		if( !other.isBusy )
			return;

		key						= other.key;

		textComponent.color		= other.textComponent.color;
		outline.effectColor		= other.outline.effectColor;
		
		pulse.colorStart		= other.pulse.colorStart;
		pulse.colorEnd			= other.pulse.colorEnd;
		warningIcon.colorStart	= other.warningIcon.colorStart;
		warningIcon.colorEnd	= other.warningIcon.colorEnd;
		
		textComponent.text		= other.textComponent.text;
		textComponent.gameObject.SetActive( true );
		
		// Resetting the source clears its key and hides it, so the warning is moved rather than
		// duplicated.
		other.Init();		
	}
}

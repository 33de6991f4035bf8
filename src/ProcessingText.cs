/*
 * Animates trailing dots on a label, cycling from none to three every frequency seconds. The dots
 * are added to the text held at Start or given to SetText. Empty text disables the component, so
 * no dots appear.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProcessingText : MonoBehaviour
{
	public float frequency = 0.125f;
	
	private Text m_text;
	private string m_origStr;
	private float m_nextUpdate;
	private int numEllipses;
	
	
	private void Start()
	{
		m_text = GetComponent<Text>();
		m_origStr = m_text.text;
		m_nextUpdate = Time.time + frequency;
		
		if( string.IsNullOrEmpty( m_origStr ) )
			enabled = false;
	}
	
	private void Update()
	{
		if( Time.time >= m_nextUpdate )
		{
			m_nextUpdate = Time.time + frequency;
			
			// The count cycles 1, 2, 3, 0, so the first tick after Start shows one dot.
			numEllipses = ( numEllipses + 1 ) % 4;
			
			switch( numEllipses )
			{
			case 0: m_text.text = m_origStr; break;
			case 1: m_text.text = m_origStr + "."; break;
			case 2: m_text.text = m_origStr + ".."; break;
			case 3: m_text.text = m_origStr + "..."; break;
			}
		}
	}
	
	public void SetText( string newString )
	{
		// SetText may run before Start, so it fetches the Text component itself.
		if( m_text == null )
			m_text = GetComponent<Text>();
		
		m_text.text = newString;
		m_origStr = newString;
		m_nextUpdate = Time.time + frequency;
		
		if( string.IsNullOrEmpty( m_origStr ) )
			enabled = false;
		else
			enabled = true;
	}
}

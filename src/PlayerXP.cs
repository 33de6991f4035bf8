/*
 * Grants XP through PlayerLevel and plays a floating "+N XP" label. The label fades in, pauses,
 * eases from startPosition to endPosition, pauses again, then fades out. The static Me, set in
 * Start, lets AddXP be called from anywhere, but AddXP does nothing before Start has run. Each new
 * award stops the running animation and restarts it from the start position.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class PlayerXP : MonoBehaviour
{
	public static PlayerXP Me;
	
	public Smooth.SmoothType moveSmooth;
	public float fadeInTime = 0.15f;
	public float afterFadeInDelay = 0.25f;
	public float moveTime = 1.25f;
	public float beforeFadeOutDelay = 0.25f;
	public float fadeOutTime = 0.2f;
	public Vector2 startPosition;
	public Vector2 endPosition;
	
	private Text m_text;
	private RectTransform m_transform;
	
	private void Start()
	{
		Me = this;
		
		m_text = GetComponent<Text>();
		
		m_text.SetAlpha( 0.0f );
		
		m_transform = GetComponent<RectTransform>();
	}

	public void AddPlayerXP( int amount )
	{
		PlayerLevel.Me.GainXP( (uint)amount );
		
		// Stopping a coroutine by name only stops coroutines started by name, so the
		// StartCoroutine call below must also use the string.
		StopCoroutine( "AnimateXP" );
		m_text.text = "+" + amount + " XP";
		
		m_transform.anchoredPosition = startPosition;
		m_text.SetAlpha( 0.0f );
				
		StartCoroutine( "AnimateXP" );
	}
	
	private IEnumerator AnimateXP()
	{
		// Initial Fade In ********************
		float startTime = Time.time;
		float lerpValue = 0;
		
		while( lerpValue < 1 )
		{
			m_text.SetAlpha( Mathf.Lerp( 0.0f, 1.0f, lerpValue ) );
			yield return null;
			
			// With fadeInTime 0.15, after 0.075 seconds lerpValue is 0.5 and alpha is 0.5. The
			// loop ends once the elapsed time reaches fadeInTime, and the line after it snaps
			// alpha to exactly 1.
			lerpValue = ( Time.time - startTime ) / fadeInTime;
		}
		m_text.SetAlpha( 1.0f );
		
		
		yield return new WaitForSeconds( afterFadeInDelay );
		
		startTime = Time.time;
		lerpValue = 0;
		while( lerpValue < 1 )
		{
			// The eased fraction drives the move, so moveSmooth shapes the path's speed while
			// moveTime sets its length.
			m_transform.anchoredPosition = Vector2.Lerp( startPosition, endPosition, Smooth.Ease( moveSmooth, lerpValue ) );
			
			yield return null;
			
			lerpValue = ( Time.time - startTime ) / moveTime;
		}
		m_transform.anchoredPosition = endPosition;
		
		
		yield return new WaitForSeconds( beforeFadeOutDelay );
		
		startTime = Time.time;
		lerpValue = 0;
		while( lerpValue < 1 )
		{
			m_text.SetAlpha( Mathf.Lerp( 1.0f, 0.0f, lerpValue ) );
			
			yield return null;
			
			lerpValue = ( Time.time - startTime ) / fadeOutTime;
		}
		m_text.SetAlpha( 0.0f );
	}
	
	public static void AddXP( int amount )
	{
		if( Me != null )
			Me.AddPlayerXP( amount );
	}
}

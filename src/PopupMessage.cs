/*
 * Runs a floating text popup. It rises by heightDelta over lifetime and eases its scale toward
 * desiredSize. After fadeDelay it fades the text, the optional detail and the optional background
 * from maxAlpha to zero, then destroys itself. Awake pushes message into the label and sets
 * maxAlpha, Start records the start time and positions, and Dim lowers the alpha the fade starts
 * from.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupMessage : MonoBehaviour
{
	public string message = "This is a popup";
	public float desiredSize = 1.0f;
	public float heightDelta = 10f;
	public float lifetime = 3f;

	public Text text;
	public Text textDetail;
	public Image backgroundImage;
	
	[Range( 0f, 1f )]
	public float dimPercentage = 0.8f;
	public float startAlpha = 1;
	public float fadeDelay = 1.0f;
	
	
	private float m_startTime;
	private bool m_noMovement = false;
	private Vector3 m_startPosition;
	private Vector3 m_endPosition;
	
	
	public string popupMessage
	{
		set { message = value; text.text = message; }
	}
	public string popupMessageDetail
	{
		set { message = value; textDetail.text = message; }
	}
	
	public int fontSize
	{
		set { text.fontSize = value; }
	}
	
	public Color fontColor
	{
		set { text.color = value; }
	}
	
	public float maxAlpha
	{
		get;
		private set;
	}

	
	private void Awake()
	{
		popupMessage = message;
		maxAlpha = startAlpha;
	}
	
	private void Start()
	{
		m_startTime = Time.time;
		
		// A zero heightDelta skips movement entirely, so the popup keeps whatever local position
		// it has.
		if( Mathf.Approximately( heightDelta, 0.0f ) )
			m_noMovement = true;
		
		if( !m_noMovement )
		{
			m_startPosition = transform.localPosition;
			m_endPosition = m_startPosition + Vector3.up * heightDelta;
		}
	}

	private void Update ()
	{
		float time = ( Time.time - m_startTime ) / lifetime;
		
		if( !m_noMovement )
		{
			transform.localPosition = Vector3.Slerp( m_startPosition, m_endPosition, time );
		}
		
		// Each frame closes part of the gap toward desiredSize. SetSize(size, desiredSize) sets
		// the starting scale that this grows or shrinks from.
		transform.localScale = Vector3.Slerp( transform.localScale, Vector3.one * desiredSize, 5.0f * Time.deltaTime );
		
		if( fadeDelay < lifetime )
		{
			// With lifetime 3 and fadeDelay 1, at 2 seconds time is (2 - 1) / 2 = 0.5, so alpha is
			// half of maxAlpha. Before 1 second time is negative, and Lerp clamps alpha to
			// maxAlpha.
			time = ( Time.time - ( m_startTime + fadeDelay ) ) / ( lifetime - fadeDelay );
			Color tempColor = text.color;
			tempColor.a = Mathf.Lerp( maxAlpha, 0.0f, time );
			text.color = tempColor;
			
			if( textDetail != null )
			{
				Color detailColor = textDetail.color;
				detailColor.a = Mathf.Lerp( maxAlpha, 0f, time );
				textDetail.color = detailColor;
			}
			
			if( backgroundImage != null )
			{
				Color backgroundColor = backgroundImage.color;
				backgroundColor.a = Mathf.Lerp( maxAlpha, 0f, time );
				backgroundImage.color = backgroundColor;
			}
		}
		
		// Either branch reaches 1 at lifetime: the movement fraction when there is no fade, or the
		// fade fraction, which ends at fadeDelay + (lifetime - fadeDelay).
		if( time >= 1f )
			Destroy( gameObject );
	}
	
	public void Dim()
	{
		// With startAlpha 1 and dimPercentage 0.8, later fades start from 0.8.
		maxAlpha = startAlpha * dimPercentage;
	}
	
	public void SetSize( float size )
	{
		SetSize( size, size );
	}
	
	public void SetSize( float size, float desiredSize )
	{
		transform.localScale = Vector3.one * size;
		this.desiredSize = desiredSize;
	}
	
	public void Kill()
	{
		Destroy( gameObject );
	}
}

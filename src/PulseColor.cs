/*
 * Animates the color of a UI Text, a UI Image or a renderer's materials, chosen in Awake by
 * isUIText and isUIImage; SetNewColor and SetNewAlpha branch on the same flags. Update either
 * lerps smoothly between colorStart and colorEnd on a ping-pong wave or, in step style, switches
 * between them around dutyCycle, optionally playing a clip. Other scripts drive it through the
 * public calls: a counted blink coroutine, a delayed fade that ends by deactivating the object,
 * and on/off switches that set both PulseActive and enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PulseColor : MonoBehaviour {

	public Color colorStart = Color.white;
	public Color colorEnd =  Color.grey; 
	public float duration = 1f;	
	public float dutyCycle = 0.5f;
	public bool StepStyle = false;
	public bool PulseActive = true;

	public bool setEmissive;
	public bool onRenderer;

	public bool isUIText;
	public bool isUIImage;
	private Renderer pRenderer;
	private Text m_text;
	private Image m_image;
	private bool blinkOn;
    private int blinkAmount = 0;

	public float volume = 0.2f;
	public bool alwaysPulse = false;

	public AudioClip clip;
	private AudioSource audioSource;
    private bool fadeActive
    {
        get;
        set;
    }
    private float fadeStartTime
    {
        get;
        set;
    }
    private float fadeTime
    {
        get;
        set;
    }
    private bool doFade
    {
        get { return fadeActive && Time.time >= fadeStartTime; }
    }

    public void Awake()
	{
		if (isUIText)
			m_text = this.GetComponent<Text>();			
		else if (isUIImage)
			m_image = this.GetComponent<Image>();			
		else			
			pRenderer = GetComponent<Renderer>();

		if(this.gameObject.GetComponent<AudioSource>() != null)
		{
			audioSource = this.gameObject.GetComponent<AudioSource>();
			audioSource.volume = volume;
		}
		
	}
	
	public void Start() {
		
		if(alwaysPulse)
			SetPulseToOn();		
	}

	public void Update () {

		if(!PulseActive)
			return;

        if (this.doFade)
        {
            // Alpha falls linearly from 1 once the delay has passed; e.g. with fadeTime 2, one
            // second in gives 0.5, and reaching 0 switches everything off and hides the object.
            float newAlpha = 1.0f - Mathf.Clamp01((Time.time - this.fadeStartTime) / this.fadeTime);
            this.SetNewAlpha(newAlpha);
            if (newAlpha <= 0f)
            {
                this.fadeActive = false;
                this.PulseActive = false;
                this.enabled = false;
                this.gameObject.SetActive(false);
            }
            return;
        }
		// PingPongs between 0 and 1 as time increases at the given rate:
		float time = Mathf.PingPong(Time.time,duration) / duration;
		
		// Style for size pulse, etc		
		if(!StepStyle)
		{
			SetNewColor(Color.Lerp(colorStart, colorEnd, time));		
		}
		else //Blinker Step Style
		{
			
			if(onRenderer)
			{
				// The renderer is visible while the wave value is at or below dutyCycle and hidden
				// above it.
				if(time <= dutyCycle)
				{
					pRenderer.enabled = true;
				}
				else
				{
					pRenderer.enabled = false;
				}
			}
			else
			{
				// blinkOn records which color was last applied, so colors are set and the clip
				// played only on transitions, not every frame.
				if(time <= dutyCycle)
				{
					if(blinkOn)
					{
						blinkOn = false;   						 
						SetNewColor(colorEnd);	 					
					}
				}
				else
				{
					if(!blinkOn)
					{
						blinkOn = true;  
						SetNewColor(colorStart);
						
						if(audioSource && clip && blinkOn)
							audioSource.PlayOneShot(clip);						
					}
				}
			}
		}
		
	}
	
	
	#region Material Changes,Etc
	private void SetNewAlpha(float newAlpha)
	{
		if (isUIText)
			m_text.SetAlpha(newAlpha);
		else if (isUIImage)
			m_image.SetAlpha(newAlpha);
		else
		{
			Color newColor;
			
			// With several materials each gets its own alpha on _EmissionColor or _Color; a single
			// material always uses material.color, whatever setEmissive says.
			if(pRenderer.materials.Length > 1)
			{		
				for(int i = 0; i < pRenderer.materials.Length; i++)
				{
					if(setEmissive)
					{
						newColor = pRenderer.materials[i].GetColor("_EmissionColor");
						newColor.a = newAlpha;
						pRenderer.materials[i].SetColor("_EmissionColor" , newColor);
						
						
					}
					else
					{
						newColor = pRenderer.materials[i].GetColor("_Color");
						newColor.a = newAlpha;
						pRenderer.materials[i].SetColor("_Color" , newColor);					
					}
				}			
			}
			else
			{
				newColor = pRenderer.material.color;
				
				newColor.a = newAlpha;
				
				pRenderer.material.color = newColor;
			}
		}
	}
	
	private void SetNewColor (Color newColor)
	{
		

		if (isUIText)
			m_text.color = newColor;
		else if (isUIImage)
			m_image.color = newColor;
		else if (pRenderer.materials.Length > 1)
		{		
			for(int i = 0; i < pRenderer.materials.Length; i++)
			{
				if(setEmissive)
				{
					// Emission is written at half the given color.
					pRenderer.materials[i].SetColor("_EmissionColor" , newColor * 0.5F);					
				}
				else
				{
					pRenderer.materials[i].SetColor("_Color" , newColor);					
				}
			}			
		}
		else
			pRenderer.material.color = newColor;
	}
	#endregion Material Changes,Etc
	
	
	#region External Functions

	public void SetStep(bool style)
	{
		StepStyle = style;
	}
	
	public void SetColorEnd(Color NewColor)
	{
		colorEnd = NewColor;
	}

	public void SetPulseToOn()
	{
		// turn on this script
		if(!PulseActive || !enabled)
		{
			PulseActive = true;
			enabled = true;
		}
	}
	
	public void SetPulseToOff()
	{
		//Turn off this script
		if(alwaysPulse)
			return;
		
		// Turning off restores colorStart, whereas SetPulseOffNoColor leaves the current color in
		// place.
		if(PulseActive || enabled)
		{
			PulseActive = false;
			enabled = false;
			
			SetNewColor(colorStart);
		}
	}

	public void SetPulseOffNoColor()
	{
		PulseActive = false;
		this.enabled = false;
	}

	public void SetBlink( int value )
	{
        blinkAmount = value;
        StartCoroutine("Blink");
    }

    public IEnumerator Blink()
    {
        // Each blink takes 0.4 seconds, e.g. SetBlink(3) runs about 1.2 seconds before restoring
        // colorStart; the bright phase forces alpha to 1.
        for (int i = 0; i < blinkAmount; i++)
        {
            SetNewColor(colorEnd);
            yield return new WaitForSeconds(0.2f);
            Color ogColor = colorStart;
            ogColor.a = 1;
            SetNewColor(ogColor);
            if (audioSource && clip)
                audioSource.PlayOneShot(clip);
            yield return new WaitForSeconds(0.2f);
        }
        SetNewColor(colorStart);
    }

    /// <summary>
    /// Until fadeStartTime the normal pulse keeps running, since doFade only turns true after delay
    /// seconds.
    /// </summary>
    public void PulseThenFade(float delay, float time)
    {
        this.gameObject.SetActive(true);
        this.fadeActive = true;
        this.fadeStartTime = Time.time + delay;
        this.fadeTime = time;
        this.PulseActive = true;
        this.enabled = true;
    }

	/// <summary>
	/// duration is multiplied on each call, so repeated calls compound: 1 becomes 0.2, then 0.04.
	/// </summary>
	public void AlertMode()
	{
		// perform a bunch of flashing stuff
		duration *= 0.2f;
		StepStyle = true;
		PulseActive = true;
	}
	#endregion External Functions
}

/*
 * Drives one HUD vital gauge, chosen by the type field. Each frame Update dispatches to a
 * per-vital method that reads PlayerHealth.Me, and for pressure and temperature also
 * TOD_WeatherManager.Me. That method writes fill amounts and text, and when the vital's state
 * differs from the cached vitalState fields, restyles through SetStateDefaultStyle or
 * SetStateWarningStyle. The hunger/thirst, pressure and temperature paths also add or remove keyed
 * messages in PlayerGUI.Me. Start resets the cached states to NULL, so the first non-NULL reading
 * counts as a change.
 */
using UnityEngine;
using UnityEngine.UI;

public class VitalReadout : MonoBehaviour
{
    /// <summary>
    /// Selects the update method that Update calls. A value with no case in the switch leaves the
    /// readout untouched.
    /// </summary>
    public VitalType type;
    public Image vitalMeter;
    public Image innerMeter;
    public Image vitalFrame;
    public Image warningFrame;
    public Text vitalText;
    /// <summary>
    /// The pressure and temperature paths write the suit reading to index 0 and the ambient reading
    /// to index 1, so those gauges need at least two entries.
    /// </summary>
    public Text[] vitalExtraText;
    public Text warningText;
    public Gradient colorCurve;
    public Color defaultColor;
    public Color defaultInnerColor;
    /// <summary>
    /// Index 0 is the warning colour and index 1 the danger/damage colour. The oxygen SAFE state
    /// also reads index 2, so an oxygen gauge needs three entries.
    /// </summary>
    public Color[] warningColor;
    public PulseColor[] pulse;
    public PulseColor[] blink;
    
    /// <summary>
    /// value and value2 hold the latest fractions computed for the outer and inner meters.
    /// </summary>
    public float value;
    public float value2;
    /// <summary>
    /// Caches the state last applied. Styling and messages run only when a new reading differs from
    /// this value.
    /// </summary>
    public VitalState vitalState;
    public VitalState vitalState2;

    /// <summary>
    /// Game time after which the ambient inner meter refreshes. Pressure and temperature each
    /// reschedule it 1 to 2 seconds ahead.
    /// </summary>
    private float nextReading = 0f;
    private Color blinkColor;    
    
    void Start()
    {
        SetStateDefaultStyle();
		// NULL here forces the first real state reading to be treated as a change.
		vitalState = VitalState.NULL;
		vitalState2 = VitalState.NULL;
        if (warningFrame) { warningFrame.enabled = false; }
        if (warningText) { warningText.enabled = false; }
    }   

    void Update()
    {
        switch (type)
        {
		case VitalType.HEALTH:
			UpdateVitalsHealthSuit(); break;
		case VitalType.OXYGEN:
			UpdateVitalsOxygen(); break;
		case VitalType.THIRST:
			UpdateVitalsThirstHunger(); break;
		case VitalType.PRESSURE:
			UpdateVitalsPressure(); break;
		case VitalType.TEMP:
			UpdateVitalsTemperature(); break;
        case VitalType.JETPACK:
            UpdateJetPack(); break;
        }
    }

    public void UpdateVitalsOxygen()
    {     
        vitalText.text = PlayerHealth.Me.currentOxygen.ToString("f0") + "%";
        // Text and frame colours come from the gradient every frame, so any colour the style
        // methods give these two lasts only until the next Update. For example, oxygen 49.5
        // evaluates the gradient at 0.5.
        vitalText.color = colorCurve.Evaluate(PlayerHealth.Me.currentOxygen / 99f);
        vitalFrame.color = colorCurve.Evaluate(PlayerHealth.Me.currentOxygen / 99f);
        
        // Colours track the value every frame, but restyling and the status message happen only on
        // a state transition.
        if (vitalState != PlayerHealth.Me.oxygenState)
        {
            vitalState = PlayerHealth.Me.oxygenState;  
			switch (vitalState)
			{
				case VitalState.NORMAL :  
				{
					SetStateDefaultStyle();
                    if (warningText != null) warningText.text = "Oxygen Good";
					break;
				}
				case VitalState.WARNING :  
				{
					SetStateWarningStyle(0);
                    if (warningText != null) warningText.text = "Oxygen Low";
					break;
				}
				case VitalState.DANGER :  
				{
					SetStateWarningStyle(1);
                    if (warningText != null) warningText.text = "Oxygen Critical";
					break;
				}
				case VitalState.DAMAGE :  
				{
					SetStateWarningStyle(1);
                    if (warningText != null) warningText.text = "Oxygen Empty";
					break;
				}
				// SAFE is the only state that uses warningColor[2].
				case VitalState.SAFE :  
				{
					SetStateWarningStyle(2);
                    if (warningText != null) warningText.text = "Oxygen Replenishing";
					break;
				}
			}            
        }        
    }
	
	public void UpdateVitalsHealthSuit()
	{  
        //HEALTH
        bool changed = false;
        // Health fraction rounded to two decimals: 7 of 10 hit points gives 0.7, and 2 of 3 gives
        // 0.67.
        value = Mathf.Round(((float)PlayerHealth.Me.hitPoints * 1f / ((float)PlayerHealth.Me.maxHitPoints * 1f)) * 100) / 100f;
        
        // Health state is re-evaluated only when the rounded fill actually changes.
        if (vitalMeter.fillAmount != value)
        {
            vitalMeter.fillAmount = value;
            changed = true;
            // The thresholds use absolute hit points, not the fraction: 2 or 3 is WARNING, below 2
            // is DANGER, and anything above 3 is NORMAL.
            if (PlayerHealth.Me.hitPoints == 3 || PlayerHealth.Me.hitPoints == 2)
            {
                vitalState = VitalState.WARNING;
                SetStateWarningStyle(0);
            }
            else if (PlayerHealth.Me.hitPoints < 2)
            {
                vitalState = VitalState.DANGER;
                SetStateWarningStyle(1);
            }
            else
            {
                vitalState = VitalState.NORMAL;
                SetStateDefaultStyle();                
            }
        }
        
        //SUIT INTEGRITY
        value2 = Mathf.Round((PlayerHealth.Me.suitIntegrity / 1f) * 100) / 100f;
        
        if (innerMeter.fillAmount != value2)
        {
            innerMeter.fillAmount = value2;
            changed = true;
            // 1 or more counts as intact and clears the text; 0.8 up to just under 1 is a breach;
            // below 0.8 is critical.
            if (PlayerHealth.Me.suitIntegrity >= 1f)
            {
                vitalState2 = VitalState.NORMAL;
                warningText.text = string.Empty;
            }
            else if (PlayerHealth.Me.suitIntegrity < 1f && PlayerHealth.Me.suitIntegrity >= 0.8f)
            {
                vitalState2 = VitalState.WARNING;
                warningText.text = "SUIT BREACH";
            }
            else
            {
                vitalState2 = VitalState.DANGER;
                warningText.text = "CRITICAL BREACH";
            }
        }

        // The combined style follows the worse of the two meters. It overrides the styling applied
        // in the health branch above, so a healthy player with a breached suit still shows the
        // warning style.
        if (changed)
        {
            if (vitalState == VitalState.DANGER || vitalState2 == VitalState.DANGER || vitalState == VitalState.DAMAGE || vitalState2 == VitalState.DAMAGE)
            {
                SetStateWarningStyle(1);
            }
            else if (vitalState == VitalState.WARNING || vitalState2 == VitalState.WARNING)
            {
                SetStateWarningStyle(0);
            }
            else
            {
                SetStateDefaultStyle(); 
            }
        }  
	}
    
    public void UpdateVitalsThirstHunger()
    {
        bool changed = false;        
        //THIRST
        value = Mathf.Round(PlayerHealth.Me.currentThirst / (PlayerHealth.Me.maxThirst) * 100) / 100;
        // Moves smaller than 0.01 are ignored. A new thirst state is adopted only on a frame where
        // the fill also moves, so a state change alone waits for the next fill movement.
        if (Mathf.Abs(value - vitalMeter.fillAmount) >= 0.01f)
        {
            vitalMeter.fillAmount = value;
            if (vitalState != PlayerHealth.Me.thirstState)
            {
                vitalState = PlayerHealth.Me.thirstState;
                changed = true;
            }
        }
        //HUNGER
        value2 = Mathf.Round(PlayerHealth.Me.currentHunger / (PlayerHealth.Me.maxHunger) * 100) / 100;
        if (Mathf.Abs(value2 - innerMeter.fillAmount) >= 0.01f)
        {
            innerMeter.fillAmount = value2;
            if (vitalState2 != PlayerHealth.Me.hungerState)
            {
                vitalState2 = PlayerHealth.Me.hungerState;
                changed = true;
            }
        }

        if (changed)
        {
            // Builds one combined message; the thirst line comes first when both needs are in
            // trouble.
            string warning = string.Empty;
            int colorState = -1;
            if (vitalState == VitalState.DANGER || vitalState2 == VitalState.DANGER || vitalState == VitalState.DAMAGE || vitalState2 == VitalState.DAMAGE)
            {
                colorState = 1;
                SetStateWarningStyle(colorState);                
            }
            else if (vitalState == VitalState.WARNING || vitalState2 == VitalState.WARNING)
            {
                colorState = 0;
                SetStateWarningStyle(colorState);               
            }
            else
            {
                SetStateDefaultStyle();                               
            }
            if (vitalState == VitalState.DANGER || vitalState == VitalState.DAMAGE)
            {
                warning = "Extreme Dehydration - Drink Water Immediately";
            }
            else if (vitalState == VitalState.WARNING)
            {
                warning = "You Are Dehydrated - You Must Drink Water";
            }
            if (vitalState2 == VitalState.DANGER || vitalState2 == VitalState.DAMAGE)
            {
                // Joins the thirst and hunger lines with a newline when both apply.
                if (warning != string.Empty)
                {
                    warning += "\nExtreme Starvation - Ingest Nutrients Immediately";
                }
                else
                {
                    warning = "Extreme Starvation - Ingest Nutrients Immediately";
                }
            }
            else if (vitalState2 == VitalState.WARNING)
            {
                if (warning != string.Empty)
                {
                    warning += "\nYou Are Starving - Ingest Nutrients";
                }
                else
                {
                    warning = "You Are Starving - Ingest Nutrients";
                }
            }

            // colorState stays -1 when neither state is WARNING, DANGER or DAMAGE, and the
            // "HungerThirst" message is then removed.
            if (colorState >= 0)
            {
                PlayerGUI.Me.AddVitalWarning("HungerThirst", warning, warningColor[colorState]);
            }
            else
            {
                PlayerGUI.Me.RemoveVitalWarning("HungerThirst");
            }

        }
    }

    public void UpdateJetPack()
    {        
        // Raw ratio with no rounding or state tracking; only the fill is updated.
        value = PlayerHealth.Me.jetPack / PlayerHealth.Me.maxJetPack;       
        if (Mathf.Abs(value - vitalMeter.fillAmount) >= 0.01f)
        {
            vitalMeter.fillAmount = value;
            vitalMeter.enabled = false;
            vitalMeter.enabled = true;
        }
    }
     
    public void UpdateVitalsPressure()
    {        
        // Maps suit pressure onto 0–1 by dividing by 100 and clamping, so 130 fills the meter
        // fully. The text beside it shows the unclamped reading to two decimals.
        value = PlayerHealth.Me.suitPressure / 100f;
        value = Mathf.Clamp01(value);
        if (Mathf.Abs(value - vitalMeter.fillAmount) >= 0.01f)
        {
            vitalMeter.fillAmount = value;
            vitalExtraText[0].text = PlayerHealth.Me.suitPressure.ToString("f2") + "°";

            if (vitalState != PlayerHealth.Me.pressureState)
            {
                vitalState = PlayerHealth.Me.pressureState;
                // Optimal pressure is converted to the same scale, so comparing it with value
                // picks the High or Low wording.
                float optimalValue = PlayerHealth.Me.optimalSuitPressure / 100f;
                string warning = string.Empty; 
				int colorState = -1;
                switch (vitalState)
				{
					case VitalState.NORMAL :  
					{
                        SetStateDefaultStyle();
						break;
					}
					case VitalState.WARNING :  
					{
						colorState = 0;
						SetStateWarningStyle(colorState);
                        if (value > optimalValue) warning = "Suit Pressure High"; else warning = "Suit Pressure Low";
						break;
					}
					// DANGER shares the warning colour with WARNING; only DAMAGE switches to
					// warningColor[1].
					case VitalState.DANGER :  
					{
						colorState = 0;
						SetStateWarningStyle(colorState);
                        if (value > optimalValue) warning = "Suit Pressure High - Repair Suit"; else warning = "Suit Pressure Low - Repair Suit";
						break;
					}
					case VitalState.DAMAGE :  
					{
						colorState = 1;
						SetStateWarningStyle(colorState);
                        if (value > optimalValue) warning = "Extreme High Pressure - Repair Suit Immediately"; else warning = "Extreme Low Pressure - Repair Suit Immediately";
						break;
					}
                    // NULL, and any state not listed, leaves colorState at -1, so the "Pressure"
                    // message is removed.
                    case VitalState.NULL:
                    {
                        break;
                    }
				}
                if (colorState >= 0)
                {
                    PlayerGUI.Me.AddVitalWarning("Pressure", warning, warningColor[colorState]);
                }
                else
                {
                    PlayerGUI.Me.RemoveVitalWarning("Pressure");
                }
            }
        }
        // The ambient inner meter refreshes on its own random 1–2 second schedule, separate from
        // the suit reading above.
        if (Time.time > nextReading)
        {
            nextReading = Time.time + Random.Range(1f, 2f);
            value2 = TOD_WeatherManager.Me.pressure / 100f;
            value2 = Mathf.Clamp01(value2);
            innerMeter.fillAmount = value2;
            vitalExtraText[1].text = TOD_WeatherManager.Me.pressure.ToString("f2");
        }
    }
    
    public void UpdateVitalsTemperature()
    {
        // Maps −100…100 onto 0…1: 20 gives 0.6, −100 gives 0, and values beyond the range clamp.
        // The 0.001 threshold equals a change of 0.2 degrees.
        value = PlayerHealth.Me.suitTemperature / 200f + 0.5f;
        value = Mathf.Clamp01(value);
        if (Mathf.Abs(value - vitalMeter.fillAmount) >= 0.001f)
        {
            vitalMeter.fillAmount = value;           
            vitalExtraText[0].text = PlayerHealth.Me.suitTemperature.ToString("f1") + "°";

            if (vitalState != PlayerHealth.Me.temperatureState)
            {
                vitalState = PlayerHealth.Me.temperatureState;
                // Uses the same mapping, so the High/Low choice compares values on one scale.
                float optimalValue = PlayerHealth.Me.optimalSuitTemperature / 200f + 0.5f;
                string warning = string.Empty;
				int colorState = -1;
				switch (vitalState)
				{                    
					case VitalState.NORMAL :  
					{
                        SetStateDefaultStyle();
						break;
					}
					case VitalState.WARNING :  
					{
						colorState = 0;
						SetStateWarningStyle(colorState);
                        if (value > optimalValue) warning = "Suit Temperature High"; else warning = "Suit Temperature Low";
						break;
					}
					case VitalState.DANGER :  
					{
						colorState = 0;
						SetStateWarningStyle(colorState);
                        if (value > optimalValue) warning = "Suit Temperature High - Find Cool Location"; else warning = "Suit Temperature Low - Find Warm Location";
						break;
					}
					case VitalState.DAMAGE :  
					{
						colorState = 1;
						SetStateWarningStyle(colorState);
                        if (value > optimalValue) warning = "Extreme High Temperature - Find Cool Location Immediately"; else warning = "Extreme Low Temperature - Find Warm Location Immediately";
						break;
					}
				}                               
                if (colorState >= 0)
                {
                    PlayerGUI.Me.AddVitalWarning("Temperature", warning, warningColor[colorState]);
                }
                else
                {
                    PlayerGUI.Me.RemoveVitalWarning("Temperature");
                }
            }
        }
        // Shares nextReading with the pressure path, but only one of them runs for a given type.
        if (Time.time > nextReading)
        {
            nextReading = Time.time + Random.Range(1f, 2f);
            value2 = (TOD_WeatherManager.Me.temperature / 200f + 0.5f);
            value2 = Mathf.Clamp01(value2);
            innerMeter.fillAmount = value2;
            vitalExtraText[1].text = TOD_WeatherManager.Me.temperature.ToString("f1") + "°";
        }
    }
    
    /// <summary>
    /// Hides the warning text and frame by deactivating their GameObjects and disabling the
    /// components, and switches off every pulse. The loop stops at the first null entry, so pulses
    /// listed after a gap stay active.
    /// </summary>
    public void SetStateDefaultStyle()
    {
        if (vitalText) { vitalText.color = defaultColor; }
        if (vitalMeter) { vitalMeter.color = defaultColor; }
        if (vitalFrame) vitalFrame.color = defaultColor;
        if (innerMeter) { innerMeter.color = defaultInnerColor; }

        if (warningText)
        {
            warningText.color = defaultColor;
            warningText.gameObject.SetActive(false);
            warningText.enabled = false;
        }
        if (warningFrame)
        {
            warningFrame.gameObject.SetActive(false);
            warningFrame.enabled = false;
        }
        if (pulse.Length > 0)
        {
            for (int aa = 0; aa < pulse.Length; aa++)
            {
                if (pulse[aa] == null) { break; }                
                pulse[aa].PulseActive = false;
                pulse[aa].enabled = false;
            }
        }
    }
    
    public void SetStateWarningStyle(int newColor)
    {        
        // newColor indexes warningColor, so it must be within the array's length.
        if (vitalText) { vitalText.color = warningColor[newColor]; }
        if (vitalMeter) { vitalMeter.color = warningColor[newColor]; }
        if (innerMeter) { innerMeter.color = warningColor[newColor]; }
        if (vitalFrame) vitalFrame.color = warningColor[newColor];

        if (warningText)
        {
            warningText.color = warningColor[newColor];
            warningText.gameObject.SetActive(true);
            warningText.enabled = true;
        }
        if (warningFrame)
        {
            warningFrame.color = warningColor[newColor];
            warningFrame.gameObject.SetActive(true);
            warningFrame.enabled = true;
        }
        if (pulse.Length > 0)
        {
            for (int aa = 0; aa < pulse.Length; aa++)
            {                
                pulse[aa].colorStart = warningColor[newColor];
                pulse[aa].colorEnd = warningColor[newColor];
                // The end colour is 0.5 less opaque; for example, alpha 1 pulses down to 0.5.
                pulse[aa].colorEnd.a -= 0.5f;  
                pulse[aa].PulseActive = true;
                pulse[aa].enabled = true;
                // Warning pulses once per second; danger and higher indices pulse twice as fast.
                if (newColor == 0)
                {
                    pulse[aa].duration = 1f;
                }
                else
                {
                    pulse[aa].duration = 0.5f;
                }  
            }
        }
    }
    
    public void DisplayCurrentStateText()
    {
        if (warningText)
        {
            warningText.gameObject.SetActive(true);
            warningText.enabled = true;
        }
        // Invoke calls the method by name after 2 seconds, so renaming DismissStateText breaks the
        // auto-hide.
        Invoke("DismissStateText", 2f);
    }
    
    public void DismissStateText()
    {
        if (warningText)
        {
            warningText.gameObject.SetActive(false);
            warningText.enabled = false;
        }
    }

    /// <summary>
    /// Does nothing while PlayerGUI.IsInMenu is true. For a state with no case here, such as NULL
    /// or SAFE, blinkColor keeps whatever it held from the last call.
    /// </summary>
    public void Blink(bool textSummary = true)
    {
        if (PlayerGUI.IsInMenu)
        {
            return;
        }
        if (blink.Length > 0)
        {
            switch (vitalState)
            {
                case VitalState.NORMAL:
                    blinkColor = defaultColor;
                    break;
                case VitalState.WARNING:
                    blinkColor = warningColor[0];
                    break;
                case VitalState.DANGER:
                    blinkColor = warningColor[1];
                    break;
                case VitalState.DAMAGE:
                    blinkColor = warningColor[1];
                    break;
            }
            
			for (int i = 0; i < blink.Length; i++)
            {
                blink[i].colorStart = blinkColor;
                blink[i].colorEnd = blinkColor;
                blink[i].colorEnd.a -= 0.5f;
                blink[i].SetBlink(3);

            }
        }
        if (textSummary) DisplayCurrentStateText();
    }   
    
    /// <summary>
    /// Captures the text's current colour as defaultColor, which SetStateDefaultStyle then
    /// reapplies to text, meter and frame.
    /// </summary>
    public void GetDefaultTextColors()
    {
        defaultColor = vitalText.color;
    }

    public void SetDefaultTextColors()
    {
        vitalText.color = defaultColor;
    }

    /// <summary>
    /// Returns the gauge to its default style when the application quits.
    /// </summary>
    void OnApplicationQuit()
    {
        SetStateDefaultStyle();
    }

}

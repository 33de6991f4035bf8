/// <summary>
/// handles Avatar Vitals and Health
/// </summary>
/// 
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Simulates the locally owned avatar's vitals every frame: stamina, oxygen, thirst, hunger, suit
/// temperature and suit pressure. Each vital becomes a VitalState, and the DAMAGE state deals
/// periodic damage. Hit-point loss and death are broadcast through Photon RPCs so every client
/// plays the same reactions and death sequence. Hit points and animator speed travel through
/// OnPhotonSerializeView. The class also answers the HUD interface for other players looking at
/// this avatar.
/// </summary>
public class PlayerHealth : MonoBehaviour, IDamageable, IHUDable
{
	/// <summary>
	/// Assigned in Awake only when this instance's PhotonView is owned locally, so it refers to the
	/// local player's component; remote avatars never assign it.
	/// </summary>
	public static PlayerHealth Me;

	[Header("Health")]
	public VitalReadout suitReadout;
	public int maxHitPoints = 5;
	public int hitPoints;
	/// <summary>
	/// Kept in 0..1 by DamageSuitIntegrity and ReplenishSuitIntegrity. It scales how fast oxygen
	/// leaks and how far suit temperature and pressure are pulled toward their optimal values.
	/// </summary>
	public float suitIntegrity = 1.0f;
	public float hitRecoveryDuration = 1.5f;
	/// <summary>
	/// Time.time before which TakeDamage(DamagePacket) rejects hits; each accepted hit sets it to
	/// Time.time + hitRecoveryDuration.
	/// </summary>
	private float nextHitTime;

	[Header("Death")]
	public Component[] componentsToRemove;
	public Behaviour[] behavioursToDisable;
	public GameObject[] gameObjectsToRemove;
	public GameObject[] gameObjectsToClean;

	[Header("Jetpack")]
	public float jetPack;
	public float JetPackFuelUsage = 2.0f;
	public float maxJetPack = 100.0f;

	[Header("Oxygen")]
	public VitalReadout oxygenReadout;
	public VitalState oxygenState;
	/// <summary>
	/// Oxygen runs from 0 to 99, not 100. Start, the F4 debug key, Update_Oxygen and
	/// ReplenishFreshOxygen all clamp it to or set it at 99.
	/// </summary>
	public float currentOxygen;
	public float oxygenRechargeRate = 1.0f;
	public float leakRate = 0.5f;
	public float sprintUsage = 2.0f;
	public float normalUsage = 0.1f;
	public VitalsMeter lungVitalsMeter;

	/// <summary>
	/// Update_Oxygen re-evaluates the recovery area at most once per second; this holds the
	/// Time.time of the next check.
	/// </summary>
	private float nextOxygenRecoveryAreaCheck { get; set; }
	public bool isInOxygenRecoveryArea { get; private set; }
	/// <summary>
	/// Each m_damageFrom...Time field is the earliest Time.time of the next damage tick for that
	/// vital. They start at 0, so the first tick after entering DAMAGE lands on the same frame.
	/// </summary>
	private float m_damageFromOxygenTime;
	/// <summary>
	/// x and y are the Random.Range bounds for damage per tick, and the matching ...Rate vector
	/// bounds the seconds until the next tick. Temperature, pressure, thirst and hunger pair their
	/// vectors the same way.
	/// </summary>
	public Vector2 damageFromOxygen;
	public Vector2 damageFromOxygenRate;

	[Header("Stamina")]
	public float stamina = 100.0f;
	public float maxStamina = 100.0f;
	public Slider staminaSlider;
	public Image staminaSliderBG;
	public RawImage vitalGraph;
	public float staminaNormalUsage;
	public float staminaSprintUsage;
	public float staminaRechargeRate;
	/// <summary>
	/// Seconds that stamina stays locked at zero after it empties before recharge may resume.
	/// </summary>
	public float emptyPenaltyDuration;
	public Gradient staminaColorCurve;
	public Gradient vitalColorCurve;
	private float nextStaminaRecharge;
	/// <summary>
	/// Set while the empty-stamina lock runs; Update_Oxygen forces stamina to 0 every frame while
	/// it is true.
	/// </summary>
	private bool staminaPenalty;

	[Header("Temperature")]
	public VitalReadout temperatureReadout;
	public VitalState temperatureState;
	public float suitTemperature;
	public float optimalSuitTemperature = 22.3f;
	/// <summary>
	/// Recomputed every frame by Update_Temperature, so the 0 written in Start never reaches
	/// suitTemperature.
	/// </summary>
	private float targetSuitTemperature;
	public float bodyHeat;
	public float runModifier = 0.6f;
	public float walkModifier = 0.2f;
	private float m_damageFromTemperatureTime;
	public Vector2 damageFromTemperature;
	public Vector2 damageFromTemperatureRate;

	[Header("Pressure")]
	public VitalReadout pressureReadout;
	public VitalState pressureState;
	public float suitPressure;
	public float optimalSuitPressure = 14.7f;
	private float targetSuitPressure;
	private float m_damageFromPressureTime;
	public Vector2 damageFromPressure;
	public Vector2 damageFromPressureRate;

	[Header("Thirst")]
	public VitalReadout hungerThirstReadout;
	public VitalState thirstState;
	public float maxThirst = 100.0f;
	public float currentThirst;
	/// <summary>
	/// Level that currentThirst eases down toward. Update_ThirstHunger lowers it by a random amount
	/// at random intervals. ReplenishThirst shifts it by exactly what it adds, so a refill isn't
	/// eased straight back down.
	/// </summary>
	public float targetThirst;
	public Vector2 thirstRateRange;
	public Vector2 thirstUsageRange;
	public float thirstAfterSprint = 0.5f;
	private float nextThirst;
	public Vector2 damageFromThirst;
	public Vector2 damageFromThirstRate;
	private float m_damageFromThirstTime;

	[Header("Hunger")]
	public VitalState hungerState;
	public float maxHunger = 100.0f;
	public float currentHunger;
	/// <summary>
	/// Start overwrites this with maxHunger, so the inspector value only matters before Start runs.
	/// </summary>
	public float targetHunger = 13.5f;
	public Vector2 hungerRateRange;
	public Vector2 hungerUsageRange;
	public float hungerAfterSprint = 270.0f;
	private float nextHunger;
	public Vector2 damageFromHunger;
	public Vector2 damageFromHungerRate;
	private float m_damageFromHungerTime;

	[Header("CameraFX")]
	public float vignetteIntensity;
	public float vignetteBlur;
	public float vignetteChromaticAberration;
	public BleedBehavior cameraFX_Blood;
	public CameraFilterPack_TV_BrokenGlass brokenGlass;
	/// <summary>
	/// Seconds of unbroken sprinting. Update_ThirstHunger turns it into a one-off thirst and hunger
	/// cost when the sprint stops.
	/// </summary>
	private float sprintTimer;

	public float onHitCameraShakeTime = 0.5f;
	public Vector3 onHitCameraShakeForce = new Vector3(4.0f, 4.0f, 0.0f);

	/// <summary>
	/// Stays true for one second after Start, until the invoked ResetJustSpawned clears it.
	/// </summary>
	private bool m_justSpawned = true;

	private HighlightingSystem.Highlighter m_highlighter;
	/// <summary>
	/// Lets Start run only once even though OnPhotonSerializeView may call it before Unity does; a
	/// second call would refill every vital.
	/// </summary>
	private bool init { get; set; }
	public bool justSpawned { get { return m_justSpawned; } }

	bool invincible;

	/// <summary>
	/// Filled lazily with GetComponent. The null check runs on every access, so a missing component
	/// is looked up again each time.
	/// </summary>
	PlayerControl m_playerControl;
	public PlayerControl playerControl
	{
		get
		{
			if (m_playerControl == null)
			{
				m_playerControl = GetComponent<PlayerControl>();
			}

			return m_playerControl;
		}
	}

	PlayerMovement m_playerMovement;
	public PlayerMovement playerMovement
	{
		get
		{
			if (m_playerMovement == null)
			{
				m_playerMovement = GetComponent<PlayerMovement>();
			}

			return m_playerMovement;
		}
	}

	PlayerRagdoll m_playerRagdoll;
	public PlayerRagdoll playerRagdoll
	{
		get
		{
			if (m_playerRagdoll == null)
			{
				m_playerRagdoll = GetComponent<PlayerRagdoll>();
			}

			return m_playerRagdoll;
		}
	}

	[HideInInspector]
	public PhotonView photonView;

	public bool isDead { get; private set; }
	public bool isRunningDiagnostics { get; private set; }

	/// <summary>
	/// Only the owning client keeps this script enabled, so Update and all vital simulation run on
	/// one machine per avatar. Other clients get hit points through OnPhotonSerializeView.
	/// </summary>
	void Awake()
	{
		photonView = GetComponent<PhotonView>();
		m_highlighter = GetComponent<HighlightingSystem.Highlighter>();

		if (photonView.isMine)
		{
			PlayerHealth.Me = this;
		}
		else
		{
			enabled = false;
		}
	}

	/// <summary>
	/// Valid for any existing avatar except the local player's own, so the HUD never targets
	/// yourself.
	/// </summary>
	public bool hudIsValid { get { return this != null && this != Me; } }
	public string hudName { get { return playerControl.avatarSettings.name; } }
       public string hudSubtitle { get { return playerControl.avatarSettings.faction + " " + playerControl.avatarSettings.avatarClass + (isDead?" (Deceased)":string.Empty); } }
	public string hudOwnerName { get { return string.Empty; } }

	public bool hudShowHealth { get { return true; } }
	/// <summary>
	/// Fraction for the health bar; for example, 3 of 5 hit points gives 0.6. The float casts
	/// prevent integer division from yielding 0.
	/// </summary>
	public float hudHealthAmount { get { return (float)hitPoints / (float)maxHitPoints; } }

	/// <summary>
	/// Colony membership is tested first, so a colony mate reads FRIENDLY even when dead. A dead or
	/// same-faction avatar is NEUTRAL, and anyone else is ENEMY.
	/// </summary>
	public Relationship hudRelationship 
	{ 
		get 
		{
			if (playerControl.IsInColony(UserStats.ColonyID))
			{
				return Relationship.FRIENDLY;
			}
			else if (isDead || playerControl.IsInFaction(UserStats.Faction))
			{
				return Relationship.NEUTRAL;
			}
			else
			{
				return Relationship.ENEMY;
			}
		}
	}

	public bool hudHasSecondary { get { return false; } }
	public Color hudSecondaryColor { get { return Color.white; } }
	public float hudSecondaryAmount { get { return 0.0f; } }

	public bool refreshOnToolModeChange { get { return false; } }

	/// <summary>
	/// A dead avatar offers its ragdoll. A living one offers its PlayerControl only when the local
	/// user has a colony (ColonyID &gt; 0), this avatar isn't in that colony, and both share a
	/// faction; otherwise the result is null.
	/// </summary>
	public IInteractable interactableComponent
	{
		get
		{
			if (isDead == true)
			{
				return playerRagdoll;
			}
			else if (UserStats.ColonyID > 0 && playerControl.IsInColony(UserStats.ColonyID) == false && UserStats.Faction == playerControl.avatarSettings.faction)
			{
				return playerControl;
			}
			else
			{
				return null;
			}
		}
	}

	public void OnActivateHUD()
	{
		if (m_highlighter != null)
		{
			m_highlighter.ConstantOn(FXManager.Me.validColor, FXManager.Me.highlightFadeTime);
		}
	}

	public void OnDeactivateHUD()
	{
		if (m_highlighter != null)
		{
			m_highlighter.ConstantOff(FXManager.Me.highlightFadeTime);
		}
	}

	/// <summary>
	/// Any vital in DAMAGE, or stamina at exactly zero, counts as suffering. UpdateVitalsMeter uses
	/// this for PANIC, and UpdateSuffering uses it to start the suffering effect.
	/// </summary>
	public bool IsSuffering()
	{
		return oxygenState == VitalState.DAMAGE || 
				hungerState == VitalState.DAMAGE ||
				thirstState == VitalState.DAMAGE ||
				temperatureState == VitalState.DAMAGE ||
				pressureState == VitalState.DAMAGE || stamina == 0;
	}

	public float staminaAmount()
	{
		return stamina / maxStamina;
	}

	/// <summary>
	/// The exit test is stricter than IsSuffering's entry test, for example stamina must climb
	/// above 30% rather than merely leave zero. Because of the gap, UpdateSuffering doesn't flip
	/// every frame at a boundary.
	/// </summary>
	public bool NoLongerSuffering()
	{
		return ( currentOxygen > 10.0f &&
				currentHunger > maxHunger * 0.1f && 
		        currentThirst > maxThirst * 0.1f &&
		        stamina / maxStamina > 0.3f);
	}

	/// <summary>
	/// Latched flag. It is set when IsSuffering is true and cleared only when NoLongerSuffering is
	/// true, so SufferingStart and SufferingEnd each fire once per transition.
	/// </summary>
	private bool suffering;

	/// <summary>
	/// Fills every vital and gives thirst and hunger a random first decay time. It then schedules
	/// the spawn-flag reset and starts the diagnostics coroutine.
	/// </summary>
	public void Start()
	{
		if (init == true)
		{
			return;
		}

		init = true;

		hitPoints = maxHitPoints;
		suitIntegrity = 1.0F;
		jetPack = maxJetPack;

		currentOxygen = 99;
		oxygenState = VitalState.NORMAL;

		currentThirst = maxThirst;
		targetThirst = currentThirst;
		nextThirst = Time.time + Random.Range( thirstRateRange.x, thirstRateRange.y );
		thirstState = VitalState.NORMAL;

		currentHunger = maxHunger;
		targetHunger = currentHunger;
		nextHunger = Time.time + Random.Range( hungerRateRange.x, hungerRateRange.y );
		hungerState = VitalState.NORMAL;

		suitTemperature = optimalSuitTemperature;
		targetSuitTemperature = 0;
		temperatureState = VitalState.NORMAL;

		suitPressure = optimalSuitPressure;
		targetSuitPressure = 0;
		pressureState = VitalState.NORMAL;

		// Invoke and StartCoroutine take method names as strings here, so renaming
		// ResetJustSpawned or RunDiagnostics breaks these calls without a compile error.
		Invoke("ResetJustSpawned", 1.0f);
		StartCoroutine("RunDiagnostics");
	}

	/// <summary>
	/// UpdateVitalsMeter runs before the Update_ methods, so it reads the previous frame's vital
	/// states. UpdateFX and UpdateSuffering run last and see this frame's states.
	/// </summary>
	void Update() 
	{
		if(God.Cheat == true)
		{
			DebugInput();
		}

		UpdateVitalsMeter();
		Update_Oxygen();
		Update_ThirstHunger();
		Update_Pressure();
		Update_Temperature();
		UpdateFX();
		UpdateSuffering();
	}

	/// <summary>
	/// Right Shift plus a function key edits one vital, and holding Right Ctrl as well reverses the
	/// effect. The check is skipped while a menu or chat is open.
	/// </summary>
	private void DebugInput()
	{
		if( PlayerGUI.IsInMenu == true || ChatPanel.IsChatActive == true )
		{
			return;	
		}
		
		if (Input.GetKey(KeyCode.RightShift))
		{
			if (Input.GetKeyDown (KeyCode.F12)) 
			{
				if(invincible)
				{
					invincible = false;
				}
				else
				{
					invincible = true;
				}
				
				PlayerGUI.Me.SpawnPopupMessage("INVINCIBLE " + invincible);
			}
			
			if (Input.GetKeyDown (KeyCode.F2)) 
			{
				if (Input.GetKey (KeyCode.RightControl)) 
				{
					// With the default maxHitPoints of 5, this deals (int)(5/5) = 1 point through
					// the same path as vital damage.
					TakeDamage((int)(maxHitPoints/5));
					print ("--DECREASE HEALTH: " + hitPoints);
				} 
				else 
				{
					hitPoints = maxHitPoints;
					Player.IsDead = false;
					print ("--RESTORE HEALTH: " + hitPoints);
				}
			}
			
			if (Input.GetKeyDown (KeyCode.F3)) 
			{
				if (Input.GetKey (KeyCode.RightControl)) 
				{
					DamageSuitIntegrity(0.2f);
					print ("--DECREASE SUIT INTEGRITY: " + suitIntegrity);
				} 
				else 
				{
					ReplenishSuitIntegrity(false, 0.2f);
					print ("--INCREASE SUIT INTEGRITY: " + suitIntegrity);
				}
			}
			
			if (Input.GetKeyDown (KeyCode.F4)) 
			{
				if (Input.GetKey (KeyCode.RightControl)) 
				{
					currentOxygen -= 10.0f;
					currentOxygen = Mathf.Clamp(currentOxygen, 0.0f, 99.0f);
					print ("--DECREASE OXYGEN: " + currentOxygen);
				} 
				else 
				{
					currentOxygen = 99;
					print ("--RESTORE OXYGEN: " + currentOxygen);
				}
			}
			
			if (Input.GetKeyDown (KeyCode.F5)) 
			{
				if (Input.GetKey (KeyCode.RightControl)) 
				{
					currentHunger -= 10.0f;
					print ("--INCREASE HUNGER: " + currentHunger);
				} 
				else 
				{
					currentHunger = maxHunger;
					targetHunger = currentHunger;
					print ("--REPLENISH HUNGER: " + currentHunger);
				}
			}

			if (Input.GetKeyDown (KeyCode.F6)) 
			{
				if (Input.GetKey (KeyCode.RightControl)) 
				{
					currentThirst -= 10.0f;
					print ("--INCREASE THIRST: " + currentThirst);
				} 
				else 
				{
					currentThirst = maxThirst;
					targetThirst = currentThirst;
					print ("--REPLENISH THIRST: " + currentThirst);
				}
			}
			
			if (Input.GetKeyDown (KeyCode.F7)) 
			{
				if (Input.GetKey (KeyCode.RightControl)) 
				{
					suitTemperature -= 10;
					print ("--DECREASE SUIT TEMP: " + suitTemperature);
				} 
				else 
				{
					suitTemperature += 10;
					print ("--INCREASE SUIT TEMP: " + suitTemperature);
				}
			}
		}
	}

	private void UpdateSuffering()
	{
		if(suffering)
		{
			if (NoLongerSuffering())
			{
				suffering = false;
				CinemaController.Me.SufferingEnd();
			}
		}
		else
		{
			if(IsSuffering())
			{
				suffering = true;
				CinemaController.Me.SufferingStart();
			}
		}
	}

	/// <summary>
	/// Checks run in order and the first match wins; for example, walking with 20% stamina gives
	/// TENSE, not NORMAL. In the third test &amp;&amp; binds tighter than ||, so it reads "walking,
	/// or stamina in [25%, 50%)". DEAD is reached only when none of the earlier tests match.
	/// </summary>
	public void UpdateVitalsMeter()
	{
		if(IsSuffering() == true)
		{
			lungVitalsMeter.eVitalState = EVitalState.PANIC;
		}
		else if(playerControl.IsSprinting() == true || stamina/maxStamina < 0.25f)
		{
			lungVitalsMeter.eVitalState = EVitalState.TENSE;
		}
		else if(playerControl.IsWalking() == true || stamina/maxStamina < 0.5f && stamina/maxStamina >= 0.25f)
		{
			lungVitalsMeter.eVitalState = EVitalState.NORMAL;
		}
		else if(Player.IsDead)
		{
			lungVitalsMeter.eVitalState = EVitalState.DEAD;
		}
		else
		{
			lungVitalsMeter.eVitalState = EVitalState.RELAXED;
		}
	}
	
	/// <summary>
	/// Runs the stamina and oxygen simulation together. Movement usage is computed first, then the
	/// stamina lock, recharge and UI. The recovery-area check follows, then oxygen leak, recharge
	/// and state.
	/// </summary>
	private void Update_Oxygen()
	{
		float localUsage = 0.0f;

		if (Player.VehicleState == VehicleState.ON_FOOT)
		{
			// An sqrMagnitude above 0.9 means the stick is pushed to about 95% or more. Below
			// that, cost scales with the squared input, so half tilt (0.25) costs a quarter of the
			// normal rate.
			if ((PlayerInput.InputMove().sqrMagnitude > 0.9f || GetComponent<PlayerControl>().isAutoWalking == true) && GetComponent<PlayerControl>().IsSprinting())
			{
				localUsage = sprintUsage * Time.deltaTime;
				stamina -= staminaSprintUsage * Time.deltaTime;
			}
			else
			{
				localUsage = normalUsage * PlayerInput.InputMove().sqrMagnitude * Time.deltaTime;
				stamina -= staminaNormalUsage * PlayerInput.InputMove().sqrMagnitude * Time.deltaTime;
			}
		}

		// While locked, stamina stays at 0 whatever this frame's usage was, and the else-if below
		// blocks recharge. For example, if stamina empties at t=10 with a 3 s penalty, recharge
		// starts on the first frame after t=13.
		if (staminaPenalty)
		{
			stamina = 0.0f;
		}

		//can't run run away
		if (stamina <= 0.0f && staminaPenalty == false)
		{
			nextStaminaRecharge = Time.time + emptyPenaltyDuration;
			staminaPenalty = true;
		}
		else if (Time.time > nextStaminaRecharge)
		{
			staminaPenalty = false;

			// The slider still holds last frame's fraction, so recharge runs at double rate while
			// stamina is below 40%.
			if (staminaSlider.value < 0.4f)
			{
				stamina += staminaRechargeRate * 2.0f * Time.deltaTime;
			}
			else
			{
				stamina += staminaRechargeRate * Time.deltaTime;
			}
		}

		// Clamped to 0..maxStamina; the slider, both colour gradients and the heart-rate volume
		// all read the 0..1 fraction.
		stamina = Mathf.Clamp(stamina, 0.0f, maxStamina);

		staminaSlider.value = stamina / maxStamina;

		var fillColor = staminaColorCurve.Evaluate(stamina / maxStamina);
		staminaSlider.SetNormalSliderColor( fillColor );
		staminaSliderBG.color = fillColor;

		vitalGraph.color = vitalColorCurve.Evaluate(stamina / maxStamina);

		// Play audio cue when low
		if (stamina / maxStamina < 0.3f)
		{
			PlayerSoundController.Me.SetTargetHeartRateVolume(1.0f);
		}
		else
		{
			PlayerSoundController.Me.SetTargetHeartRateVolume(0.0f);
		}

		// An InflatableDome always counts as a recovery area, and a Habitat counts only if it has
		// an Oxygenator furniture object. Any other structure type, or being outside, counts as
		// false. Popups appear only when the result changes.
		if (Time.time > nextOxygenRecoveryAreaCheck)
		{
			var wasInOxygenRecoveryArea = isInOxygenRecoveryArea;

			nextOxygenRecoveryAreaCheck = Time.time + 1.0f;
			isInOxygenRecoveryArea = false;

			if (Player.IsInPressurizedStructure == true)
			{
				var structureObject = Player.Structure.GetComponent<StructureObject>();

				switch (structureObject.type)
				{
				case "InflatableDome":
					isInOxygenRecoveryArea = true;
					break;
				case "Habitat":
					if (structureObject.GetFurnitureObject("Oxygenator") != null)
					{
						isInOxygenRecoveryArea = true;
					}
					break;
				}
			}

			if (isInOxygenRecoveryArea == true && wasInOxygenRecoveryArea == false)
			{
				PlayerGUI.Me.SpawnPopupMessage("Entered Oxygen Recovery Safe Zone", FXManager.Me.validColor);
			}
			else if (isInOxygenRecoveryArea == false && wasInOxygenRecoveryArea == true)
			{
				PlayerGUI.Me.SpawnPopupMessage("Left Oxygen Recovery Safe Zone", FXManager.Me.invalidColor);
			}
		}

		if (isInOxygenRecoveryArea == false)
		{
			// Outside a recovery area the suit leaks (1 - integrity) * leakRate per second on top
			// of activity usage; integrity 0.6 with leakRate 0.5 leaks 0.2 per second. Recharge is
			// added only while oxygen stays above zero. Once the tank empties outside a safe zone,
			// only a refill or a recovery area raises it.
			localUsage += (1.0f - suitIntegrity) * Time.deltaTime * leakRate;
			currentOxygen -= localUsage;
			
			if (currentOxygen > 0.0f)
			{
				currentOxygen += oxygenRechargeRate * Time.deltaTime;
			}
		}
		else
		{
			currentOxygen += oxygenRechargeRate * Time.deltaTime;
		}
		
		currentOxygen = Mathf.Clamp(currentOxygen, 0.0f, 99.0f);
		
		// SAFE takes precedence over the level, so a recovery area never deals oxygen damage even
		// at 0. Otherwise the bands are: above 25 NORMAL, 10 to 25 WARNING, 0 to 10 DANGER, and 0
		// DAMAGE.
		if(isInOxygenRecoveryArea == true)
		{
			oxygenState = VitalState.SAFE;
		}
		else if (currentOxygen > 25)
		{
			oxygenState = VitalState.NORMAL;
		}
		else if (currentOxygen <= 25 && currentOxygen > 10)
		{
			oxygenState = VitalState.WARNING;
		}
		else if (currentOxygen <= 10 && currentOxygen > 0)
		{
			oxygenState = VitalState.DANGER;
		}
		else if (currentOxygen <= 0)
		{
			oxygenState = VitalState.DAMAGE;
			
			if (Time.time >= m_damageFromOxygenTime)
			{
				TakeDamage(Mathf.RoundToInt(UnityEngine.Random.Range(damageFromOxygen.x, damageFromOxygen.y)));
				m_damageFromOxygenTime = Time.time + UnityEngine.Random.Range(damageFromOxygenRate.x, damageFromOxygenRate.y);
			}
		}

	}
	
	/// <summary>
	/// The sprint cost is applied once, when sprinting ends. Four seconds of sprint with
	/// thirstAfterSprint 0.5 removes 2 thirst. This lowers the current value but not the target, so
	/// easing pauses until the target drops below it again.
	/// </summary>
	private void Update_ThirstHunger()
	{
		if((PlayerInput.InputMove().sqrMagnitude > 0.9f || GetComponent<PlayerControl>().isAutoWalking == true) && playerControl.IsSprinting() == true)
		{
			sprintTimer += Time.deltaTime;
		}
		else
		{
			if(sprintTimer > 0)
			{
				currentThirst = Mathf.Clamp(currentThirst - thirstAfterSprint*sprintTimer, 0f, maxThirst);
				currentHunger = Mathf.Clamp(currentHunger - hungerAfterSprint*sprintTimer, 0f, maxHunger);
			}

			sprintTimer = 0f;
		}
		
		// At random intervals the target drops by a random amount. Lerp with deltaTime * 5 then
		// closes about 8% of the gap per frame at 60 fps.
		if (Time.time > nextThirst)
		{
			nextThirst = Time.time + UnityEngine.Random.Range(thirstRateRange.x, thirstRateRange.y);
			targetThirst = currentThirst - UnityEngine.Random.Range(thirstUsageRange.x, thirstUsageRange.y);
		}

		// Easing only moves the value downward; after a sprint cost or a debug change leaves
		// current at or below target, the value holds.
		if (currentThirst > targetThirst)
		{
			currentThirst = Mathf.Lerp(currentThirst, targetThirst, Time.deltaTime * 5);
			currentThirst = Mathf.Clamp(currentThirst, 0.0f, maxThirst);
		}
		
		// Bands use fractions of the maximum: above 33% NORMAL, 10% to 33% WARNING, above 0
		// DANGER, and 0 DAMAGE with periodic TakeDamage. Hunger below uses the same bands.
		if (currentThirst > maxThirst * 0.33f)
		{
			thirstState = VitalState.NORMAL;
		}
		else if(currentThirst <= maxThirst * 0.33f && currentThirst > maxThirst * 0.10f)
		{
			thirstState = VitalState.WARNING;
		}
		else if(currentThirst <= maxThirst * 0.10f && currentThirst > 0)
		{
			thirstState = VitalState.DANGER;
		}
		else if (currentThirst <= 0)
		{
			thirstState = VitalState.DAMAGE;
			
			if (Time.time > m_damageFromThirstTime)
			{
				m_damageFromThirstTime = Time.time + UnityEngine.Random.Range(damageFromThirstRate.x, damageFromThirstRate.y);
				TakeDamage(Mathf.RoundToInt(UnityEngine.Random.Range(damageFromThirst.x, damageFromThirst.y)));
			}
		}
		
		if(Time.time > nextHunger)
		{
			nextHunger = Time.time + UnityEngine.Random.Range(hungerRateRange.x, hungerRateRange.y);
			targetHunger = currentHunger - UnityEngine.Random.Range(hungerUsageRange.x, hungerUsageRange.y);
		}

		if (currentHunger > targetHunger)
		{
			currentHunger = Mathf.Lerp(currentHunger, targetHunger, Time.deltaTime * 5);
			currentHunger = Mathf.Clamp(currentHunger, 0.0f, maxHunger);
		}
		
		if (currentHunger > maxHunger * 0.33f)
		{
			hungerState = VitalState.NORMAL;
		}
		else if(currentHunger <= maxHunger * 0.33f && currentHunger > maxHunger * 0.10f)
		{
			hungerState = VitalState.WARNING;
		}
		else if(currentHunger <=  maxHunger * 0.10f && currentHunger > 0)
		{
			hungerState = VitalState.DANGER;
		}
		else if (currentHunger <= 0)
		{
			hungerState = VitalState.DAMAGE;
			
			if (Time.time >= m_damageFromHungerTime)
			{
				m_damageFromHungerTime = Time.time + UnityEngine.Random.Range(damageFromHungerRate.x, damageFromHungerRate.y);
				TakeDamage(Mathf.RoundToInt(UnityEngine.Random.Range(damageFromHunger.x, damageFromHunger.y)));
			}
		}
	}
	
	/// <summary>
	/// Body heat eases slowly toward the run or walk modifier. The target interpolates from ambient
	/// temperature to optimal plus body heat, weighted by suitIntegrity. With ambient -40, optimal
	/// 22.3, no body heat and integrity 0.5, the target is -8.85, which falls in the DANGER band.
	/// </summary>
	public void Update_Temperature()
	{
		float localBodyHeat = 0.0f;
		
		if(Player.VehicleState == VehicleState.ON_FOOT)
		{
			if (PlayerInput.InputMove().sqrMagnitude > 0.9f || GetComponent<PlayerControl>().isAutoWalking == true)
			{
				if (playerControl.IsSprinting())
				{
					localBodyHeat = runModifier;
				}
				else
				{
					localBodyHeat = walkModifier;
				}
			}
		}
		
		bodyHeat = Mathf.Lerp(bodyHeat, localBodyHeat, Time.deltaTime * 0.1f);
		targetSuitTemperature = Mathf.Lerp((float)TOD_WeatherManager.Me.temperature, ( suitIntegrity > 0.0f ? optimalSuitTemperature + bodyHeat : (float)TOD_WeatherManager.Me.temperature ), suitIntegrity);
		// The suit temperature follows its target with a deltaTime-weighted Lerp, so a breach
		// cools or heats the suit over seconds rather than at once.
		suitTemperature = Mathf.Lerp(suitTemperature, targetSuitTemperature, Time.deltaTime);

		// Bands: NORMAL between 10 and 30; WARNING in [30,40) or (0,10]; DANGER in [40,60) or
		// (-20,0]; DAMAGE at or above 60 or at or below -20.
		if (suitTemperature > 10.0f && suitTemperature < 30.0f)
		{
			temperatureState = VitalState.NORMAL;
		}
		else if ((suitTemperature >= 30.0f && suitTemperature < 40.0f) || (suitTemperature <= 10.0f && suitTemperature > 0.0f) )
		{
			temperatureState = VitalState.WARNING;
		}
		else if ( (suitTemperature >= 40.0f && suitTemperature < 60.0f) || (suitTemperature <= 0.0f && suitTemperature > -20.0f ))
		{
			temperatureState = VitalState.DANGER;
		}
		else if (suitTemperature >= 60.0f || suitTemperature <= -20.0f)
		{
			temperatureState = VitalState.DAMAGE;
			
			if (Time.time >= m_damageFromTemperatureTime)
			{
				m_damageFromTemperatureTime = Time.time + UnityEngine.Random.Range(damageFromTemperatureRate.x, damageFromTemperatureRate.y);
				TakeDamage(Mathf.RoundToInt(UnityEngine.Random.Range(damageFromTemperature.x, damageFromTemperature.y)));
			}
		}
	}
	
	/// <summary>
	/// Same scheme as temperature, without body heat. Ambient 2, optimal 14.7 and integrity 0.4
	/// give a target of 7.08, which is WARNING.
	/// </summary>
	public void Update_Pressure()
	{
		targetSuitPressure = Mathf.Lerp((float)TOD_WeatherManager.Me.pressure, (suitIntegrity > 0.0f ? optimalSuitPressure : (float)TOD_WeatherManager.Me.pressure), suitIntegrity);
		suitPressure = Mathf.Lerp(suitPressure, targetSuitPressure, Time.deltaTime);

		// Bands: NORMAL between 10 and 20; WARNING in [20,40) or (5,10]; DANGER in [40,60) or
		// (0,5]; DAMAGE at or above 60 or at or below 0.
		if (suitPressure > 10.0f && suitPressure < 20.0f)
		{
			pressureState = VitalState.NORMAL;
		}
		else if ( (suitPressure >= 20.0f && suitPressure < 40.0f) || (suitPressure <= 10.0f && suitPressure > 5.0f) )
		{
			pressureState = VitalState.WARNING;
		}
		else if ((suitPressure >= 40.0f && suitPressure < 60.0f) || (suitPressure <= 5.0f && suitPressure > 0.0f))
		{
			pressureState = VitalState.DANGER;
		}
		else if (suitPressure >= 60.0f || suitPressure <= 0.0f)
		{
			pressureState = VitalState.DAMAGE;
			if (Time.time >= m_damageFromPressureTime)
			{
				m_damageFromPressureTime = Time.time + UnityEngine.Random.Range(damageFromPressureRate.x, damageFromPressureRate.y);
				TakeDamage(Mathf.RoundToInt(UnityEngine.Random.Range(damageFromPressure.x, damageFromPressure.y)));
			}
		}
	}

	/// <summary>
	/// Only NORMAL, WARNING and DAMAGE have cases. SAFE and DANGER leave the vignette fields at
	/// whatever the last matching state set.
	/// </summary>
	public void UpdateFX()
	{
		switch (oxygenState)
		{
		case VitalState.NORMAL:
			vignetteIntensity = 0.0f;
			vignetteBlur = 0.0f;
			vignetteChromaticAberration = 0.0f;
			break;
		case VitalState.WARNING:
			vignetteIntensity = 0.15f;
			vignetteBlur = 0.30f;
			vignetteChromaticAberration = 5.0f;
			break;
		case VitalState.DAMAGE:
			vignetteIntensity = 0.35f;
			vignetteBlur = 0.70f;
			vignetteChromaticAberration = 10.0f;
			break;
		}
	}

	/// <summary>
	/// Returns the hit points actually gained after clamping; 4 of 5 plus 3 returns 1. A non-owner
	/// changes nothing and returns 0.
	/// </summary>
	public int ReplenishHitpoints(bool fillCompletely, int fillAmount)
	{
		if (photonView.isMine == false)
		{
			return 0;
		}

		var prevHP = hitPoints;

		if (fillCompletely == true)
		{
			hitPoints = maxHitPoints;
		}
		else
		{
			hitPoints = Mathf.Clamp(hitPoints + fillAmount, 0, maxHitPoints);
		}

		return hitPoints - prevHP;
	}

	/// <summary>
	/// The target moves by the same delta as the current value, so easing doesn't pull the refill
	/// back. The return value is the amount actually added after clamping.
	/// </summary>
	public float ReplenishHunger(bool fillCompletely, float fillAmount)
	{
		var prevAmount = currentHunger;

		if (fillCompletely == true)
		{
			currentHunger = maxHunger;
		}
		else
		{
			currentHunger = Mathf.Clamp(currentHunger + fillAmount, 0.0f, maxHunger);
		}

		targetHunger += currentHunger - prevAmount;
		return currentHunger - prevAmount;
	}

	public float ReplenishThirst(bool fillCompletely, float fillAmount)
	{
		var prevAmount = currentThirst;

		if (fillCompletely == true)
		{
			currentThirst = maxThirst;
		}
		else
		{
			currentThirst = Mathf.Clamp(currentThirst + fillAmount, 0.0f, maxThirst);
		}

		targetThirst += currentThirst - prevAmount;
		return currentThirst - prevAmount;
	}

	/// <summary>
	/// Capped at 99 like every other oxygen write; the return value is the amount actually gained.
	/// </summary>
	public float ReplenishFreshOxygen(bool fillCompletely, float fillAmount)
	{
		var prevAmount = currentOxygen;

		if (fillCompletely == true)
		{
			currentOxygen = 99.0f;
		}
		else
		{
			currentOxygen = Mathf.Clamp(currentOxygen + fillAmount, 0f, 99.0f);
		}

		return currentOxygen - prevAmount;
	}

	/// <summary>
	/// Refreshes the overlay, then reports FixSuitBreach only on the step from below full to full.
	/// A refill of an already full suit doesn't report it again.
	/// </summary>
	public float ReplenishSuitIntegrity(bool fillCompletely, float fillAmount)
	{
		var prevAmount = suitIntegrity;

		if (fillCompletely == true)
		{
			suitIntegrity = 1.0f;
		}
		else
		{
			suitIntegrity = Mathf.Clamp01(suitIntegrity + fillAmount);
		}

		UpdateSuitIntegrityVisuals();
		
		if( MissionSystem.Me != null )
		{
			if ( MissionSystem.Me.isActive && suitIntegrity >= 1.0f && prevAmount < 1.0f )
			{
				MissionSystem.Me.OnCompleteMission("FixSuitBreach");
			}
		}
		
		return suitIntegrity - prevAmount;
	}

	public void DebugDamageSuitIntegrity()
	{
		DamageSuitIntegrity(0.2f);
	}

	public void DamageSuitIntegrity(float amount)
	{
		suitIntegrity = Mathf.Clamp01(suitIntegrity - amount);
		UpdateSuitIntegrityVisuals();
	}

	/// <summary>
	/// At full integrity the overlay is turned off. Otherwise the code zeroes all four levels and
	/// sets one from integrity in tenths: 0.8 small, 0.6 medium, 0.4 high, and 0.2 or 0 big. Damage
	/// steps of 0.2 from 1.0 land on these cases.
	/// </summary>
	void UpdateSuitIntegrityVisuals()
	{
		if (suitIntegrity == 1.0f)
		{
			brokenGlass.enabled = false;
			return;
		}

		brokenGlass.enabled = true;

		brokenGlass.Broken_Small = 0;
		brokenGlass.Broken_Medium = 0;
		brokenGlass.Broken_High = 0;
		brokenGlass.Broken_Big = 0;

		switch (Mathf.RoundToInt(suitIntegrity * 10.0f))
		{
			case 0:
				brokenGlass.Broken_Big = 128;
				break;
			case 2:
				brokenGlass.Broken_Big = 128;
				break;
			case 4:
				brokenGlass.Broken_High = 128;
				break;
			case 6:
				brokenGlass.Broken_Medium = 128;
				break;
			case 8:
				brokenGlass.Broken_Small = 128;
				break;

		}
	}

	private void ResetJustSpawned()
	{
		m_justSpawned = false;
	}
	
	/// <summary>
	/// Runs for about 11 seconds (3 + 3.5 + 1.5 + 1.5 + 1.5), blinking the oxygen, temperature and
	/// pressure readouts in turn. isRunningDiagnostics stays true for the whole run.
	/// </summary>
	public IEnumerator RunDiagnostics()
	{
		isRunningDiagnostics = true;
		yield return new WaitForSeconds(3.0f);
		
		PlayerGUI.Me.SetStatusMessage("Performing System Diagnostics", 6f);	
		
		yield return new WaitForSeconds(3.5f);
		oxygenReadout.Blink(true);
		
		yield return new WaitForSeconds(1.5f);
		temperatureReadout.Blink(true);
		
		yield return new WaitForSeconds(1.5f);
		pressureReadout.Blink(true);

		yield return new WaitForSeconds(1.5f);
		PlayerGUI.Me.SetStatusMessage("Diagnostics Complete", 4f);
		isRunningDiagnostics = false;
	}

	/// <summary>
	/// Owner only: plays a hit reaction and removes 0.2 suit integrity, one overlay step.
	/// </summary>
	public void HitSharpObject()
	{
		if (photonView.isMine == false)
		{
			return;
		}
		
		PlayerMovement.Me.PlayHitReaction();
		DamageSuitIntegrity(0.2f);
	}

	/// <summary>
	/// Filters run in order: invincible or dead, own avatar, same colony, then the recovery window.
	/// An accepted hit restarts the window and sends SendTakeDamage to all clients, carrying the
	/// damage and whether the packet has an owner. Returns true only when the RPC was sent.
	/// </summary>
	public bool TakeDamage(DamagePacket pkt)
	{
		if (invincible || isDead)
		{
			return false;
		}

		// don't hurt ourselves
		if (playerControl.IsAvatarID(pkt.avatarID))
		{
			return false;
		}

		// don't hurt our colony members
		if (playerControl.IsInColony(pkt.colonyID))
		{
			return false;
		}

		if (Time.time < nextHitTime)
		{
			return false;
		}

		nextHitTime = Time.time + hitRecoveryDuration;

		if (photonView.isMine && pkt.isWormKill)
		{
			CinemaController.Me.KilledByWorm( pkt.wormStartPosition, pkt.wormEndPosition );
		}

		photonView.RPC("SendTakeDamage", PhotonTargets.All, 
			pkt.damage, 										// damageAmount
			pkt.owner == null ? false : true 					// isOtherPlayer
		);

		return true;
	}

	// damages the player from our own item usage
	public void TakeDamage(int damageAmount)
	{
		// Applied locally without the team checks or the hit-recovery window. Only a resulting
		// death is broadcast, as SendKill with isOtherPlayer false and playerID -1, so no XP is
		// awarded.
		if (photonView.isMine == false)
		{
			return;
		}
		
		if (invincible || isDead)
		{
			return;
		}

		PlayerMovement.Me.PlayVitalHurtReaction();

		if (UpdateHealth(-damageAmount) == true)
		{
			// if the player has died, kill them
			photonView.RPC("SendKill", PhotonTargets.All,
				false,												// isOtherPlayer
				-1													// playerID
				);
		}

		print("VITAL DAMAGE " + hitPoints);
	}

	/// <summary>
	/// Clamps hit points to 0..maxHitPoints. Above 2 it plays the hurt emote, at 1 or 2 the die
	/// emote, and at 0 nothing. It returns true when the avatar has reached 0, and callers then
	/// broadcast SendKill.
	/// </summary>
	bool UpdateHealth(int amount)
	{
		hitPoints = Mathf.Clamp(hitPoints + amount, 0, maxHitPoints);
		
		if ( hitPoints > 0 )
		{
			new MessagePlayerHit();
			if(hitPoints > 2)
			{
				PlayerSoundController.Me.FireEmote(PlayerEmote.HURT);
			}
			else
			{
				PlayerSoundController.Me.FireEmote(PlayerEmote.DIE);
			}
		}

		return hitPoints <= 0;
	}

	/// <summary>
	/// Runs on every client, reached through SendKill or through serialized hit points reaching 0.
	/// The isDead check makes repeat calls do nothing, and only the owner sets the global
	/// Player.IsDead.
	/// </summary>
	public void KillPlayer()
	{
		if (isDead)
		{
			return;
		}

		if (photonView.isMine)
		{
			Player.IsDead = true;
		}

		isDead = true;

		if (MainMenu.CurrentGameMode == GameMode.ONLINE_COLONYDEFENSE)
		{
			ColonyDefenseReferee.Me.PlayerKilled();
		}

		playerControl.ActivateDeathSequence();
		ActivateDeathSequence();
	}

	/// <summary>
	/// After the teardown lists, this script disables itself so Update stops simulating vitals for
	/// the dead avatar.
	/// </summary>
	void ActivateDeathSequence()
	{
		for (int i = 0; i < componentsToRemove.Length; i++)
		{
			UnityEngine.Object.Destroy(componentsToRemove[i]);
		}

		for (int i = 0; i < behavioursToDisable.Length; i++)
		{
			behavioursToDisable[i].enabled = false;
		}

		for (int i = 0; i < gameObjectsToRemove.Length; i++)
		{
			UnityEngine.Object.Destroy(gameObjectsToRemove[i]);
		}

		for (int i = 0; i < gameObjectsToClean.Length; i++)
		{
			CleanGameObject(gameObjectsToClean[i]);
		}

		enabled = false;
	}

	/// <summary>
	/// Transform and PhotonView are kept, so the stripped object stays in place and keeps its
	/// network identity.
	/// </summary>
	void CleanGameObject(GameObject go)
	{
		Component[] components = go.GetComponents<Component>();
		foreach (Component component in components)
		{
			if (component is Transform || component is PhotonView)
			{
				continue;
			}

			UnityEngine.Object.Destroy(component);
		}
	}

	static Dictionary<string, int> bdy = new Dictionary<string, int>();

	/// <summary>
	/// Runs on every client, and every client plays the hit reaction. Only the owner changes
	/// vitals. A death passes the sender's Photon ID to SendKill so the attacker's client can award
	/// XP. Otherwise the camera shakes according to the control type.
	/// </summary>
	[PunRPC]
	public void SendTakeDamage(int damage, bool isOtherPlayer, PhotonMessageInfo info)
	{
		playerMovement.PlayHitReaction();

		if ( photonView.isMine == false )
		{
			return;
		}
		
		// Random.value lies in [0,1], so about 30% of hits also crack the suit by 0.2.
		if( Random.value > 0.7f )
		{
			DamageSuitIntegrity(0.2f);
		}
		
		if (UpdateHealth(-damage) == true)
		{
			//if the player has died, kill them
			photonView.RPC("SendKill", PhotonTargets.All, 
				isOtherPlayer, 										// isOtherPlayer
				info.sender.ID										// playerID
			);
		}
		else
		{
			//Push us around the camera for added effect
			switch (Player.ControlType)
			{
				case ControlType.FirstPerson:
					FirstPersonCamera.Me.AddForce2(onHitCameraShakeForce);
					break;
				case ControlType.ThirdPerson:
					ThirdPersonCamera.Me.ActivateCameraShake(onHitCameraShakeTime, onHitCameraShakeForce);
					break;
			}
		}
	}
	
	/// <summary>
	/// Runs on every client. XP is awarded only on the client whose Photon player ID equals the
	/// killer's ID, and only when another player caused the death.
	/// </summary>
	[PunRPC]
	public void SendKill(bool isOtherPlayer, int playerID)
	{
		if (isDead)
		{
			return;
		}

		KillPlayer();

		// if someone else caused our death, award xp
		if (isOtherPlayer && PhotonNetwork.player.ID == playerID)
		{
			int xpAwardAmount = 25;
			PlayerXP.AddXP(xpAwardAmount);
		}
	}

	/// <summary>
	/// The owner writes hit points and then animator speed; the reader must take them in the same
	/// order and with the same types. A remote copy also dies when the synced hit points reach 0,
	/// independently of SendKill.
	/// </summary>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting == true)
		{
			// Sometimes Start() is delayed and PlayerHealth.Me's OnPhotonSerializeView is called before its Start() on the same script
			// Call it to be safe
			if (init == false)
			{
				Start();
			}
			
			stream.SendNext(hitPoints);
			
			// serialize the animator speed to allow remote movement
			stream.SendNext(playerMovement != null ? playerMovement.animator.speed : 0);
		}
		else
		{
			// The casts must match what the writer sends: an int first, then a float.
			hitPoints = (int)stream.ReceiveNext();

			float animatorSpeed = (float)stream.ReceiveNext();
			if (playerMovement != null)
			{
				playerMovement.animator.speed = animatorSpeed;
			}

			if (hitPoints <= 0 && isDead == false)
			{
				KillPlayer();
			}
		}
	}
}

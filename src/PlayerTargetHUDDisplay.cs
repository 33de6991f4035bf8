/*
 * Shows a target HUD for whatever the local player's camera is looking at: name, distance, health
 * and secondary bars, and a list of interaction options whose selected entry sends a message to
 * the target. A throttled look-up first casts a ray from the screen centre. If that fails, it
 * tests colliders in a sphere ahead of the camera by how close they lie to the view axis and
 * checks that nothing blocks them. Update drives a four-state machine (OFF, FADE_IN, ON,
 * FADE_OUT): ActivateHUD and DeactivateHUD start transitions and the fade updates finish them.
 * m_currentHUDComponent holds the shown target, and the old target's deactivate callbacks run
 * before a new one is set.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using Utilities;

/// <summary>
/// Marks an option as a hold action: ActivateCurrentOption sends its message on every call, not
/// only when the input was just activated.
/// </summary>
[System.Serializable]
public class HoldMenuOption : MenuOption
{
	public HoldMenuOption(string name, string msg) : base(name, msg) {}
	
	public override bool isHoldOption{
		get{return true;}
	}
}

public class PlayerTargetHUDDisplay : MonoBehaviour
{
	/// <summary>
	/// One row of the interaction menu. The container's active state shows whether the row is
	/// visible, its colour shows whether it is selected, and action holds the option that
	/// ActivateCurrentOption sends.
	/// </summary>
	[System.Serializable]
	public class InteractOption
	{
		public Image container;
		public Text name;
		public MenuOption action;
		
		public bool isActive{
			set{container.gameObject.SetActive(value);}
		}
		
		public Color color{
			set{container.color = value;}
		}
		
		public void Set(MenuOption menuOption)
		{
			name.text	= menuOption.menuName;
			action		= menuOption;	
		}
	};
	
	public enum HUDState{
		OFF,
		FADE_IN,
		ON,
		FADE_OUT
	};
	
	/// <summary>
	/// Set in Awake by the locally owned instance; remote copies destroy their own GameObject
	/// instead.
	/// </summary>
	public static PlayerTargetHUDDisplay Me;

	/// <summary>
	/// Seconds between target look-ups. The short interval while off lets a new target appear
	/// quickly, and the longer one applies while the HUD is showing.
	/// </summary>
	public float checkRateWhenOff = 0.1f;
	public float checkRateWhenOn = 0.5f;
	
	/// <summary>
	/// Maximum look-up range. It is also the overlap sphere's diameter and the scale for the
	/// distance-based dot threshold.
	/// </summary>
	public float targetDistance = 1000f;
	public float toolActivateDistance = 5f;
	
	public Smooth.SmoothType distanceSmoothType = Smooth.SmoothType.LINEAR;
	
	/// <summary>
	/// Minimum dot product between the camera's forward and the direction to a collider's centre in
	/// the sphere search. Smooth.Ease blends it between the near and far values using
	/// dist/targetDistance. A dot of 0.9 is about 26 degrees off axis and 0.985 about 10 degrees.
	/// </summary>
	public float nearTargetDotProductThreshold = 0.9f;
	public float farTargetDotProductThreshold = 0.985f;
	/// <summary>
	/// Bounds centre of the last collider examined, used for the distance text and the tool-mode
	/// range.
	/// </summary>
	private Vector3 m_targetPos = Vector3.zero;
	
	public LayerMask targetLayerMask;
	public LayerMask blockingLayerMask;
	
	/// <summary>
	/// True only while the HUD is not OFF and at least one interaction option is available.
	/// </summary>
	public static bool IsDisplayingInteractMenu {
		get {return Me != null && Me.hudState != HUDState.OFF && Me.m_actionCount > 0;}
	}
	
	private HUDState hudState			= HUDState.OFF;
	/// <summary>
	/// When false, switching targets while the HUD is visible skips the fade and goes straight to
	/// ON.
	/// </summary>
	public bool alwaysFadeInNewTarget	= true;
	
	private float currentOpacity{get;	set;}

	public float	fadeInTime			= 0.1f;
	public float	fadeOutTime			= 0.25f;
	private float m_fadeStartTime		= 0f;
	
	private float m_lastCheckTime		= 0f;
	
	public GameObject hudContainer;
	
	public Text	 textDistance;
	public Text	 textName;
	public Text	 textSubtitle;
	public Text	 ownerName;
	
	public Slider sliderHealth;
	public Image  sliderHealthBG;
	
	public Slider sliderSecondary;
	public Image  sliderSecondaryBG;
	
	public Color friendlyHealthColor = Color.green;
	public Color enemyHealthColor = Color.red;
	public Color neutralHealthColor = Color.grey;
	
	/// <summary>
	/// Result of the latest look-up, cleared at the start of every UpdateAnalyzeTarget call. Update
	/// compares it with m_currentHUDComponent, the target actually shown, to decide whether to
	/// switch.
	/// </summary>
	private IHUDable m_currentLookAtHUDTarget;
	private IHUDable m_currentHUDComponent;

	private bool hideHUD{get; set;}

	public bool toolMode{get; private set;}
	
	public InteractOption[] options;

	private Ray		ray;
	private RaycastHit hit;
	
	/// <summary>
	/// m_index is the highlighted option. m_actionCount is the number of available options, capped
	/// at options.Length, and 0 means no interaction is active.
	/// </summary>
	private int m_index = 0;
	private int m_actionCount = 0;

	#region Monobehaviour Functions
	void Awake()
	{
		if(GetComponentInParent<PhotonView>().isMine)
		{
			Me = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Finishing a fade-out at start puts the HUD in OFF with the container hidden and no target.
	/// </summary>
	void Start()
	{
		OnCompleteFadeOut ();
	}
	
	void Update()
	{
		// Any menu, the build panel, a mini-game or unavailable input hides the HUD at once
		// instead of fading it, and look-ups stop until these end.
		if(PlayerGUI.IsInMenu || BuildTreePanel.Me.isShowing || MiniGameController.IsActive || Player.InputState == InputState.UNAVAILABLE)
		{
			if(hudState != HUDState.OFF)
			{
				DeactivateHUD (true);
			}
			return;
		}
		
		switch(hudState)
		{
		// OFF: a fresh look-up that finds a target starts a fade-in on it. A throttled call
		// returns false and nothing changes.
		case HUDState.OFF:
			if(UpdateAnalyzeTarget (checkRateWhenOff))
			{
				if(m_currentLookAtHUDTarget != null)
				{
					ActivateHUD (m_currentLookAtHUDTarget);
				}
			}
			break;
			
		case HUDState.FADE_IN:
			// Updating during the fade keeps text and bars current, and lets a target that becomes
			// invalid start its fade-out before the fade-in ends.
			UpdateHUD ();//Important!
			UpdateFadeInHUD ();
			break;

		case HUDState.FADE_OUT:
			UpdateFadeOutHUD ();
			break;
		
		case HUDState.ON:
			UpdateHUD ();
			// ON: after a look-up, finding no target fades the HUD out, a different target
			// switches to it, and the same target leaves everything as it is.
			if(UpdateAnalyzeTarget(checkRateWhenOn))
			{
				if(m_currentLookAtHUDTarget == null)
				{
					DeactivateHUD(false);
				}
				else if(m_currentLookAtHUDTarget != m_currentHUDComponent)
				{
					ActivateHUD (m_currentLookAtHUDTarget);
				}
			}
			if(God.Cheat)
			{
				DebugInteractInput();
			}
			break;
		default:
			break;
		};
	}
	#endregion
	
	#region HUD Analysis Functions	
	private bool UpdateAnalyzeTarget(float checkRate)
	{
		// Clearing first means a throttled call leaves no stale target; callers act on it only
		// when this returns true.
		m_currentLookAtHUDTarget = null;
		
		// With checkRate 0.5 and a last check at t=3.0, every call before t=3.5 returns false.
		if(Time.time < m_lastCheckTime + checkRate)
		{
			return false;
		}
		
		m_lastCheckTime = Time.time;
		
		if(!AnalyzeTargetUsingRaycast ())
		{
			AnalyzeTargetUsingOverlapSphere ();
		}
		
		return true;
	}
	
	private bool AnalyzeTargetUsingRaycast()
	{
		ray = Player.Camera.ViewportPointToRay (new Vector3(0.5f, 0.5f, 0f));
		if(Physics.Raycast (ray,out hit, targetDistance, targetLayerMask))
		{
			// Colliders belonging to the player's own vehicle are skipped. A hit whose IHUDable
			// reports hudIsValid false counts as no target, which lets the sphere search run.
			if(Player.Vehicle == null || hit.collider.transform.IsChildOf(Player.Vehicle) == false)
			{
				m_targetPos = hit.collider.bounds.center;
				m_currentLookAtHUDTarget = hit.collider.gameObject.GetComponent<IHUDable>();
				
				if(m_currentLookAtHUDTarget != null && !m_currentLookAtHUDTarget.hudIsValid)
				{
					m_currentLookAtHUDTarget = null;
				}
				
				return m_currentLookAtHUDTarget != null;
			}
		}
		
		return false;
	}
	
	private void AnalyzeTargetUsingOverlapSphere()
	{
		// The sphere is centred halfway along the view direction with radius targetDistance/2, so
		// it spans from the camera to targetDistance ahead. With targetDistance 1000, that is a
		// 500-unit radius centred 500 units forward.
		Collider[] cols = Physics.OverlapSphere (Player.Camera.transform.position + (Player.Camera.transform.forward * targetDistance)/2f, targetDistance/2f, targetLayerMask);
		if(cols != null && cols.Length > 0)
		{
			PriorityQueue<Collider,float> queue = new PriorityQueue<Collider, float>(false);

			Vector3 dir;
			float dot;
			float dist;
			
			for(int i=0; i<cols.Length; i++)
			{
				if(Player.Vehicle != null && cols[i].transform.IsChildOf (Player.Vehicle))
				{
					continue;
				}

				dir		= cols[i].bounds.center - Player.Camera.transform.position;
				dist	= dir.magnitude;

				dir.Normalize ();
				
				dot		= Vector3.Dot (Player.Camera.transform.forward, dir);

				// Only colliders close enough to the view axis for their distance are queued,
				// keyed by their dot product.
				if(dot > Smooth.Ease (distanceSmoothType, nearTargetDotProductThreshold, farTargetDotProductThreshold, dist/targetDistance))
				{
					queue.Enqueue (cols[i], dot);
				}
			}
			
			ray.origin = Player.Camera.transform.position;
			
			// Candidates are taken from the queue one at a time. Invalid ones are dropped, and a
			// valid one is kept only if a ray to its centre hits nothing on the blocking layers or
			// hits the candidate first.
			while(!queue.IsEmpty())
			{
				Collider col = queue.Dequeue ();
				
				m_currentLookAtHUDTarget = col.gameObject.GetComponent<IHUDable>();
				if(m_currentLookAtHUDTarget != null)
				{
					
					if(!m_currentLookAtHUDTarget.hudIsValid)
					{
						m_currentLookAtHUDTarget = null;
					}
					else
					{
						//  Check to see if another collider is in front of this collider
						m_targetPos = col.bounds.center;					
						dir 	= m_targetPos - ray.origin;
						dist 	= dir.magnitude;
						
						// The ray is limited to the distance to the centre, so blockers behind the
						// candidate are not counted; Unity normalizes the assigned direction.
						ray.direction = dir;
						
						if(Physics.Raycast (ray, out hit, dist, blockingLayerMask, QueryTriggerInteraction.Ignore))
						{
							if(hit.collider != col){
								// Something else is in front, so this candidate is dropped and the
								// next one is tried. If the queue runs out, no target remains.
								m_currentLookAtHUDTarget = null;
							}
							else{
								break;
							}
						}
						else{
							break;
						}
					}
				}
			}
		}
	}
	#endregion
	
	#region Activate/Deactivate HUD
	private void ActivateHUD(IHUDable newTarget)
	{
		// Ends the previous target's interaction and HUD callbacks before replacing it, so each
		// target gets its deactivate calls.
		OnDeactivateInteraction ();
		OnDeactivateHUD ();
		
		m_currentHUDComponent = newTarget;
		
		// Resetting the count lets the next UpdateInteractMenu treat this as a fresh start and
		// call OnActivateInteraction for the new target's options.
		m_actionCount = 0;
		// Tool mode needs the weapon controller in tool mode and the target within
		// toolActivateDistance, measured the same way as the distance in UpdateHUD.
		toolMode = PlayerWeaponController.Me.isInToolMode && Vector3.Distance (Player.Transform.position.SetHeight (m_targetPos.y), m_targetPos) <= toolActivateDistance;
		
		HideHUD (false);
		OnActivateHUD ();
		
		// A fade-in starts again from zero opacity, because UpdateFadeInHUD measures time from
		// m_fadeStartTime.
		if(alwaysFadeInNewTarget || hudState == HUDState.OFF)
		{
			m_fadeStartTime = Time.time;
			hudState = HUDState.FADE_IN;
		}
		else
		{
			OnCompleteFadeIn();
		}
		
		hudContainer.SetActive (true);
		
		// Fills the HUD right away, so the new target's text shows on this frame rather than the
		// next.
		UpdateHUD ();
	}
	
	private void DeactivateHUD(bool deactivateImmediately = false)
	{	
		OnDeactivateInteraction();
		OnDeactivateHUD ();
		
		// Immediate mode jumps to OFF and drops the target. Otherwise the fade-out keeps the
		// target until OnCompleteFadeOut.
		if(deactivateImmediately)
		{
			SetHUDOpacity(0f);
			OnCompleteFadeOut();
		}
		else{
			hudState = HUDState.FADE_OUT;
			m_fadeStartTime = Time.time;
		}
	}
	#endregion
	
	#region Animate
	private void UpdateFadeInHUD ()
	{
		// Fraction of the fade that has passed, clamped to 0..1. With fadeInTime 0.1, 0.05 seconds
		// in gives opacity 0.5, and the state becomes ON once it reaches 1.
		float normalizedTime = Mathf.Clamp01 ((Time.time - m_fadeStartTime)/fadeInTime);
		SetHUDOpacity(normalizedTime);
		
		if(normalizedTime >= 1f)
		{
			OnCompleteFadeIn();
		}
	}
	
	private void UpdateFadeOutHUD()
	{
		// With fadeOutTime 0.25, 0.1 seconds in gives a fraction of 0.4 and an opacity of 0.6; OFF
		// follows once the fraction reaches 1.
		float normalizedTime = Mathf.Clamp01 ((Time.time - m_fadeStartTime)/fadeOutTime);
		SetHUDOpacity(1f - normalizedTime);
		
		if(normalizedTime >= 1f)
		{
			OnCompleteFadeOut ();
		}
	}
	
	#region UI Functions
	
	private void SetHUDOpacity(float opacity)
	{
		// Stored so UpdateHUD can tint the slider colours and the health background with the same
		// opacity.
		currentOpacity = opacity;
		
		textDistance.SetAlpha (currentOpacity);
		
		textName.SetAlpha (currentOpacity);
		textSubtitle.SetAlpha (currentOpacity);
		ownerName.SetAlpha (currentOpacity);
		
		sliderHealth.SetNormalAlpha (currentOpacity);
		sliderHealthBG.SetAlpha (currentOpacity);
		
		sliderSecondary.SetNormalAlpha (currentOpacity);
		sliderSecondaryBG.SetAlpha (currentOpacity);
	}
	
	private void HideHUD(bool value)
	{	
		// Only the text rows are toggled here; UpdateHUD reads hideHUD to hide the bars as well.
		hideHUD = value;
		textDistance.gameObject.SetActive (!hideHUD);
		
		textName.gameObject.SetActive (!hideHUD);
		textSubtitle.gameObject.SetActive (!hideHUD);
		ownerName.gameObject.SetActive (!hideHUD);
	}
	
	private void UpdateHUD ()
	{
		// A lost or invalid target starts a single fade-out. The guard keeps later frames from
		// restarting its timer while it fades.
		if(m_currentHUDComponent == null || !m_currentHUDComponent.hudIsValid){
			if(hudState != HUDState.FADE_OUT)
			{
				DeactivateHUD(false); 
			}

			sliderHealth.value = 0f;	
			return;
		}
		
		// Distance runs from the player position, passed through SetHeight with the target's
		// height, to the target centre. It is shown rounded, so 12.6 becomes 13m.
		float dist = Vector3.Distance (Player.Transform.position.SetHeight (m_targetPos.y), m_targetPos);
		
		// When the target asks for it, moving into or out of tool range re-runs its HUD callbacks
		// and resets the option count, so interactions are announced again.
		if(m_currentHUDComponent.refreshOnToolModeChange){
			if(PlayerWeaponController.Me.isInToolMode && dist <= toolActivateDistance)
			{
				if(!toolMode)
				{
					OnDeactivateInteraction();
					OnDeactivateHUD();

					toolMode = true;

					OnActivateHUD();

					m_actionCount = 0;
				}
			}
			else if(toolMode)
			{
				OnDeactivateInteraction();
				OnDeactivateHUD();

				toolMode = false;

				OnActivateHUD();
				
				m_actionCount = 0;
			}
		}
		
		//  Update Text
		textDistance.text	= Mathf.RoundToInt (dist) + "m";
		textName.text 		= m_currentHUDComponent.hudName;
		textSubtitle.text 	= m_currentHUDComponent.hudSubtitle;
		ownerName.text 		= m_currentHUDComponent.hudOwnerName;
		
		
		//  Update Health
		if(m_currentHUDComponent.hudShowHealth && !hideHUD)
		{
			sliderHealth.SetNormalColor (GetRelationshipColor (m_currentHUDComponent.hudRelationship), currentOpacity);
			sliderHealth.value = m_currentHUDComponent.hudHealthAmount;
			sliderHealth.gameObject.SetActive (true);

			sliderHealthBG.gameObject.SetActive (true);
			
			// An empty bar keeps its background at 75% of the current opacity, and a non-empty one
			// at full opacity.
			if(sliderHealth.value > 0f)
			{
				sliderHealthBG.SetAlpha (1f * currentOpacity);
			}
			else
			{
				sliderHealthBG.SetAlpha (0.75f * currentOpacity);
			}
		}
		else
		{
			sliderHealth.gameObject.SetActive (false);
			sliderHealthBG.gameObject.SetActive (false);
		}
		
		
		//  Update Secondary
		if(m_currentHUDComponent.hudHasSecondary && !hideHUD)
		{
			sliderSecondary.SetNormalColor (m_currentHUDComponent.hudSecondaryColor, currentOpacity);
			sliderSecondary.value = m_currentHUDComponent.hudSecondaryAmount;
			
			sliderSecondary.gameObject.SetActive (true);			
			sliderSecondaryBG.gameObject.SetActive (true);
		}
		else
		{
			sliderSecondary.gameObject.SetActive (false);
			sliderSecondaryBG.gameObject.SetActive (false);
		}
	
		//  Update Interact Menu
		UpdateInteractMenu (dist);
	}
	
	private void UpdateInteractMenu(float distanceToTarget)
	{
		if(m_currentHUDComponent.interactableComponent == null || Player.VehicleState != VehicleState.ON_FOOT)
		{
			for(int i=0; i<options.Length; i++)
			{
				options[i].isActive = false;
			}
			
			if(m_actionCount > 0)
			{
				OnDeactivateInteraction();
			}
			
			m_actionCount 	= 0;
			m_index 		= 0;
		}
		else
		{
			// Options are offered only within the interactable's interactDistance; beyond it the
			// list counts as empty.
			List<MenuOption> actions = distanceToTarget <= m_currentHUDComponent.interactableComponent.interactDistance?m_currentHUDComponent.interactableComponent.interactOptions :null;
			
			for(int i=0; i<options.Length; i++)
			{
				if(actions != null && i < actions.Count)
				{
					// Rows are shown only when there are two or more options. A single option is
					// announced through the action message instead.
					options[i].isActive = actions.Count > 1;
					options[i].Set (actions[i]);
					options[i].color = PlayerGUI.Me.inactiveMenuColor;
				}
				else
				{
					options[i].isActive = false;
				}
			}
			
			int nextCount = actions != null?actions.Count:0;
			
			// Interaction starts only when the count goes from none to some, and ends only when it
			// goes back, so the input request and messages are not repeated every frame.
			if(nextCount > 0 && m_actionCount <= 0)
			{
				OnActivateInteraction (nextCount == 1);
			}
			else if(nextCount <= 0 && m_actionCount > 0)
			{
				OnDeactivateInteraction ();
			}
			
			// Capped to the number of rows, so extra options cannot be selected. An index past the
			// new count resets to the first option before it is highlighted.
			m_actionCount = Mathf.Min (nextCount, options.Length);
		
			if(m_index >= m_actionCount)
			{
				m_index = 0;
			}
		
			options[m_index].color = PlayerGUI.Me.activeMenuColor;
			
			if(m_currentHUDComponent.interactableComponent.hudHideOnInteract)
			{
				// Text rows are hidden while options are available when the interactable asks for
				// it.
				HideHUD (m_actionCount > 0);
			}
		}
	}
	#endregion
	
	#region Swapping + Interacting
	public void SwapUp()
	{
		options[m_index].color = PlayerGUI.Me.inactiveMenuColor;
		
		// Moving up from the first option wraps to the last: with 3 options, index 0 becomes 2.
		if(m_index <= 0)
		{
			m_index = m_actionCount-1;
		}
		else
		{
			m_index--;
		}
		
		options[m_index].color = PlayerGUI.Me.activeMenuColor;
	}
	
	public void SwapDown()
	{
		options[m_index].color = PlayerGUI.Me.inactiveMenuColor;
		
		// Moving down wraps by modulo: with 3 options, index 2 becomes 0.
		m_index = (m_index+1)%m_actionCount;
		
		options[m_index].color = PlayerGUI.Me.activeMenuColor;
	}
	
	public void ActivateOption(bool justActivated, int id)
	{
		// Ids outside the available options are ignored. A valid id also becomes the highlighted
		// option.
		if(id < 0 || id >= m_actionCount){
			return;
		}
		
		m_index = id;
		ActivateCurrentOption(justActivated);
	}
	
	public void ActivateCurrentOption(bool justActivated)
	{
		// Hold options send their message on every call and others only when justActivated is
		// true. The message name goes to the interactable's messageObject through SendMessage.
		if(options[m_index].action.isHoldOption || justActivated)
		{
			m_currentHUDComponent.interactableComponent.messageObject.SendMessage (options[m_index].action.msgName);
		}
	}
	#endregion
	
	#region Hacking Options
	private void DebugInteractInput()
	{
		if(m_currentHUDComponent == null || !m_currentHUDComponent.hudIsValid || m_currentHUDComponent.interactableComponent == null)
		{
			return;
		}
		
		// Reached only while God.Cheat is set. Holding Right Shift and pressing End sends
		// DebugDestroyObject, and DontRequireReceiver means a target without that method raises no
		// error.
		if(Input.GetKey (KeyCode.RightShift) && Input.GetKeyDown (KeyCode.End))
		{
			m_currentHUDComponent.interactableComponent.messageObject.SendMessage("DebugDestroyObject", SendMessageOptions.DontRequireReceiver);
		}
	}
	#endregion
	
	#region Component Call-backs
	private void OnActivateHUD()
	{
		// Callbacks are skipped for a missing or invalid target, so ActivateHUD and the tool-mode
		// toggle can call them without checking first.
		if(m_currentHUDComponent == null || !m_currentHUDComponent.hudIsValid){
			return;
		}
		m_currentHUDComponent.OnActivateHUD();
	}
	
	private void OnDeactivateHUD()
	{
		if(m_currentHUDComponent == null || !m_currentHUDComponent.hudIsValid){
			return;
		}
		m_currentHUDComponent.OnDeactivateHUD();
	}
	
	private void OnActivateInteraction(bool showSingularMessage)
	{
		if(m_currentHUDComponent != null && m_currentHUDComponent.hudIsValid && m_currentHUDComponent.interactableComponent != null){
			m_currentHUDComponent.interactableComponent.OnActivateInteraction ();
		}
		
		// Input goes to the dynamic menu even when no interactable is present. With a single
		// option, that option's name is shown as the action message.
		PlayerControl.RequestInputControl(InputState.InDynamicMenuControl);
		
		if(showSingularMessage){
			PlayerGUI.Me.ShowActionMessage (options[0].name.text);
		}
	}
	
	private void OnDeactivateInteraction()
	{
		if(m_currentHUDComponent != null && m_currentHUDComponent.hudIsValid && m_currentHUDComponent.interactableComponent != null){
			m_currentHUDComponent.interactableComponent.OnDeactivateInteraction ();
		}
		
		// Input is returned only if the current state is InDynamicMenuControl, going by the arguments.
		PlayerControl.RequestInputControl(InputState.InPlayerControl, true, InputState.InDynamicMenuControl);
		
		// The action message is dismissed whether or not one was shown.
		PlayerGUI.Me.DismissActionMessage();
	}
	
	private void OnCompleteFadeIn(){
		hudState = HUDState.ON;
	}
	
	private void OnCompleteFadeOut(){
		hudState = HUDState.OFF;
		// With the target cleared, UpdateHUD does not run again until ActivateHUD sets a new one,
		// because the OFF state never calls it.
		m_currentHUDComponent = null;
		
		hudContainer.SetActive (false);
	}
	#endregion
	#endregion
	
	#region Utilities
	public Color GetRelationshipColor(Relationship relationship)
	{
		// FRIENDLY and ENEMY each get their own colour, and every other relationship uses the
		// neutral colour.
		switch(relationship)
		{
		case Relationship.FRIENDLY:
			return friendlyHealthColor;
			
		case Relationship.ENEMY:
			return enemyHealthColor;

		default:
			return neutralHealthColor;
		};
	}
	#endregion
}

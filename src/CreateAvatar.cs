/*
 * Runs the avatar-creation screen. UI handlers write gender, faction, class, colors, name and part
 * indices into the shared avatarSettings object, move a cursor onto the chosen button and push
 * changes to the AvatarViewer preview. OnEnable resets the choices to male, UNE and scientist and
 * opens the general-features panel. BringInSpecificFeaturesPanel then switches to the name, color
 * and part tabs. FinishCreateAvatar needs a non-empty name, then picks a path from the debug
 * option and MainMenu.CurrentGameMode: keep the avatar in UserStats and open the server screen,
 * save it locally, or run the SaveAvatar coroutine, which posts the settings and reads back a
 * numeric ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreateAvatar : MonoBehaviour, ICustomizable
//********************************************************************
{
	//********************************************************************
	public enum EDebugOption
	{
		/// <summary>
		/// With NONE, FinishCreateAvatar picks the save path from the game mode. With
		/// DONT_SAVE_TO_DATABASE, it skips every save path, stores the settings in UserStats and
		/// opens the server screen.
		/// </summary>
		NONE=0,
		DONT_SAVE_TO_DATABASE,
	}
	[Header("Debug")]
	public EDebugOption eDebugOption;

	
	//********************************************************************
	[Header("Runtime: Current Selections")]
	public AvatarSettings avatarSettings;
	/// <summary>
	/// These three properties read and write avatarSettings directly, so SetColor compares against
	/// the stored values. Glow has no property and is read and written through
	/// avatarSettings.glowColor.
	/// </summary>
	public int primaryColor		{ get { return avatarSettings.primaryColor; } 	 set { avatarSettings.primaryColor = value;}}
	public int secondaryColor	{ get { return avatarSettings.secondaryColor; }  set { avatarSettings.secondaryColor = value;}}
	public int detailColor		{ get { return avatarSettings.detailColor; }  	 set { avatarSettings.detailColor = value;}}
	
	//********************************************************************
	[Header("Main Menu")]
	public MainMenu mainMenu;

	//********************************************************************
	[Header("Main Panels")]
	public GameObject generalFeaturesPanel;
	/// <summary>
	/// BringInGeneralFeaturesPanel and BringInSpecificFeaturesPanel each activate one of these two
	/// panels and deactivate the other.
	/// </summary>
	public GameObject specificFeaturesPanel;


	//********************************************************************
	[Header("Avatar")]
	public AvatarViewer avatarViewer;
	public CharacterRotate characterRotate;

	//********************************************************************
	[Header("Gender")]
	public RectTransform genderCursor;
	/// <summary>
	/// These are anchor targets only: the gender setters copy their position onto genderCursor.
	/// </summary>
	public RectTransform genderMale;
	public RectTransform genderFemale;

	//********************************************************************
	[Header("Faction")]
	public GameObject factionDescriptionPanel;
	public Text text_factionDescriptionTitle;
	public Text text_factionDescription;
	/// <summary>
	/// The faction setters move this cursor onto the position of the selected faction button.
	/// </summary>
	public RectTransform factionCursor;
	public Button factionUNE;
	public Button factionOutlanders;

	//********************************************************************
	[Header("Class")]
	public GameObject classDescriptionPanel;
	public Text text_classDescriptionTitle;
	public Text text_classDescription;
	public RectTransform classCursor;
	public Button classScientist; // ID 0
	public Button classMarine; // ID 1
	public Button classEngineer; // ID 2
	public Button classRanger; // ID 3

	//********************************************************************
	[Header("Specific Features")]
	public InputField inputFieldName;
	/// <summary>
	/// Each BringInCustomization_ method moves this cursor onto one of the four tab markers below.
	/// </summary>
	public RectTransform customizeCursor;
	public RectTransform customizeColors;
	public RectTransform customizeHead;
	public RectTransform customizeMid;
	public RectTransform customizeLegs;
	/// <summary>
	/// Each BringInCustomization_ method deactivates all four panels and then activates one, so
	/// those calls leave exactly one of them open.
	/// </summary>
	public GameObject colorCustomizationPanel;
	public GameObject headCustomizationPanel;
	public GameObject midCustomizationPanel;
	public GameObject legsCustomizationPanel;

	//********************************************************************
	[Header("Color Buttons")]
	public UIColorSwatchButton colorPrimary;
	public UIColorSwatchButton colorSecondary;
	public UIColorSwatchButton colorDetail;
	public UIColorSwatchButton colorGlow;
	//********************************************************************


	//********************************************************************
	[Header("3D Camera")]
	public Vector3 normalCamPosition    = new Vector3 (100, 1.82f, -10.4f);
	public Vector3 faceCamPosition  	= new Vector3 (100, 3.76f, -2.85f);
	public Vector3 midCamPosition  		= new Vector3 (100, 2.33f, -2.85f);
	public Vector3 legsCamPosition  	= new Vector3 (100, 0.63f, -3.30f);
	public float camTransitionTime = 0.6f;
	public iTween.EaseType camTransitionEase = iTween.EaseType.easeInOutSine;


	//********************************************************************
	void OnEnable()
	{
		// The preview is refreshed from the stored settings first. The defaults applied below then
		// overwrite gender, faction, colors and class.
		avatarViewer.FullUpdate(avatarSettings);

		// These call the private setters, not the guarded public ones, so the defaults are
		// reapplied on every enable even when already selected. Faction runs before class so the
		// class step's FullUpdate sees the reset colors.
		SetMaleGenderFeatures();
		SetUNEFactionFeatures();
		SetScientistClassFeatures();

		// The preview is shown only while this screen is enabled; OnDisable hides it again.
		avatarViewer.gameObject.SetActive(true);

		BringInGeneralFeaturesPanel();
	}

	//********************************************************************
	void OnDisable()
	{
		// In Unity, == null is also true for a destroyed object, so this skips the viewer when it
		// is already gone at teardown.
		if (avatarViewer != null)
		{
			avatarViewer.gameObject.SetActive(false);
		}
	}

	//********************************************************************
	//********************************************************************
	//********************************************************************
	void SetMaleGenderFeatures()
	{
		// Gender changes only the settings and the cursor; no viewer update is made here.
		avatarSettings.gender = AvatarGender.MALE;
		genderCursor.position = genderMale.position;
	}

	//********************************************************************
	void SetFemaleGenderFeatures()
	{
		avatarSettings.gender = AvatarGender.FEMALE;
		genderCursor.position = genderFemale.position;
	}

	//********************************************************************
	void ResetColors()
	{
		// Called on every faction change, so color indices picked under one faction are never
		// carried over to the other.
		avatarSettings.primaryColor  	= 0;
		avatarSettings.secondaryColor  	= 0;
		avatarSettings.detailColor 		= 0;
		avatarSettings.glowColor 		= 0;
	}

	//********************************************************************
	void SetUNEFactionFeatures()
	{
		avatarSettings.faction = AvatarFaction.UNE;
		ResetColors();
		factionCursor.position = factionUNE.transform.position;
		// Only the faction value is passed to the viewer here, unlike class changes, which call
		// FullUpdate.
		avatarViewer.UpdateFaction(avatarSettings.faction);
	}

	//********************************************************************
	public void OnHoverUNEFaction()
	{
		factionDescriptionPanel.SetActive(true);
		// The description panel is lined up with the hovered button's y position.
		factionDescriptionPanel.transform.SetPositionY(factionUNE.transform.position.y);

		text_factionDescriptionTitle.text="United Nations of Earth";
		// For a non-interactable button, a red rich-text notice is prepended; otherwise the prefix
		// is an empty string.
		text_factionDescription.text 	= (factionUNE.interactable?string.Empty:"<color=red>Current Unavailable</color>\n\n")+
											"The United Nation of Earth is a globalized coalition of nations "+
											"cooperating to make mankind a multiplanetary species."+
											"\n\n"+
											"Members of the U.N.E. have access to the all the latest technology "+
											"and inheretly work together to colonize the Solar System.";
	}

	//********************************************************************
	void SetOutlandersFactionFeatures()
	{
		avatarSettings.faction = AvatarFaction.OUTLANDER;
		ResetColors();
		factionCursor.position = factionOutlanders.transform.position;
		avatarViewer.UpdateFaction(avatarSettings.faction);
	}

	//********************************************************************
	public void OnHoverOutlandersFaction()
	{
		factionDescriptionPanel.SetActive(true);
		factionDescriptionPanel.transform.SetPositionY(factionOutlanders.transform.position.y);

		text_factionDescriptionTitle.text="Outlanders";
		text_factionDescription.text 	= (factionOutlanders.interactable?string.Empty:"<color=red>Current Unavailable</color>\n\n")+
											"The Outlanders are a band of space pirates who treat space as an ungoverned, "+
											"lawless territory."+
											"\n\n"+
											"Outlanders are great at surviving on thier own or in small groups and are extremely "+
											"resourceful, especially with resource prospecting and domesticating indigeionous "+
											"alien species.";
	}

	//********************************************************************
	public void OnLeaveHoverFaction()
	{
		factionDescriptionPanel.SetActive(false);
	}

	//********************************************************************
	void SetMarineClassFeatures()
	{
		avatarSettings.avatarClass = AvatarClass.MARINE;
		classCursor.position = classMarine.transform.position;
		// A class change sends the whole settings object to the viewer.
		avatarViewer.FullUpdate(avatarSettings);
	}

	//********************************************************************
	public void OnHoverMarineClass()
	{
		classDescriptionPanel.SetActive(true);
		classDescriptionPanel.transform.SetPositionY(classMarine.transform.position.y);

		text_classDescriptionTitle.text="Marine";
		text_classDescription.text 	= (classMarine.interactable?string.Empty:"<color=red>Current Unavailable</color>\n\n")+
										"Marines are great at mowing down unsuspecting victims like a goddamn "+
										"tank on ecstasy."+
										"\n\n"+
										"While other players frolick through forests and tundras like rabbits in a garden, "+
										"you swoop in and [BAM!] ... Now they're dead!"+
										"\n\n"+
										"Semper Fi - WOOT WOOT!!";

	}

	//********************************************************************
	void SetEngineerClassFeatures()
	{
		avatarSettings.avatarClass = AvatarClass.ENGINEER;
		classCursor.position = classEngineer.transform.position;
		avatarViewer.FullUpdate(avatarSettings);
	}

	//********************************************************************
	public void OnHoverEngineerClass()
	{
		classDescriptionPanel.SetActive(true);
		classDescriptionPanel.transform.SetPositionY(classEngineer.transform.position.y);

		text_classDescriptionTitle.text="Engineer";
		text_classDescription.text 	= (classEngineer.interactable?string.Empty:"<color=red>Current Unavailable</color>\n\n")+
										"Engineers can craft vehicles and structures better and faster "+
										"than all the rest."+
										"\n\n"+
										"If your goal is to try and build everything possible, "+
										"this is the way to go."+
										"\n\n"+
										"We are, we are, we are the Engineers!";
	}

	//********************************************************************
	void SetScientistClassFeatures()
	{
		avatarSettings.avatarClass = AvatarClass.SCIENTIST;
		classCursor.position = classScientist.transform.position;
		avatarViewer.FullUpdate(avatarSettings);
	}

	//********************************************************************
	public void OnHoverScientistClass()
	{
		classDescriptionPanel.SetActive(true);
		classDescriptionPanel.transform.SetPositionY(classScientist.transform.position.y);

		text_classDescriptionTitle.text="Scientist";
		text_classDescription.text 	= (classScientist.interactable?string.Empty:"<color=red>Current Unavailable</color>\n\n")+
										"Scientists run the special technology industry."+
										"\n\n"+
										"If you want to focus on spacecraft and rockets, then this is your calling!";
	}

	//********************************************************************
	void SetRangerClassFeatures()
	{
		avatarSettings.avatarClass = AvatarClass.RANGER;
		classCursor.position = classRanger.transform.position;
		avatarViewer.FullUpdate(avatarSettings);
	}

	//********************************************************************
	public void OnHoverRangerClass()
	{
		classDescriptionPanel.SetActive(true);
		classDescriptionPanel.transform.SetPositionY(classRanger.transform.position.y);

		text_classDescriptionTitle.text="Ranger";
		text_classDescription.text 	= (classRanger.interactable?string.Empty:"<color=red>Current Unavailable</color>\n\n")+
										"Rangers are the explorers and scavenging specialists."+
										"\n\n"+
										"While everyone else requires the aid of droids and other technology for "+
										"large transport missions, you have the ability to carry it all yourself."+
										"\n\n"+
										"Only wimps take more than one trip!\n\n";
	}

	//********************************************************************
	public void OnLeaveHoverClass()
	{
		classDescriptionPanel.SetActive(false);
	}

	//********************************************************************
	void DeactivateAllCustomizationPanels()
	{
		// Each panel is deactivated only if it is currently active.
		if (colorCustomizationPanel.activeSelf) 	{ colorCustomizationPanel.SetActive(false); 	}
		if (headCustomizationPanel.activeSelf) 		{ headCustomizationPanel.SetActive(false); 	}
		if (midCustomizationPanel.activeSelf) 		{ midCustomizationPanel.SetActive(false);		}
		if (legsCustomizationPanel.activeSelf) 		{ legsCustomizationPanel.SetActive(false);		}
	}

	//********************************************************************
	void ZoomToNormal()
	{
	}

	//********************************************************************
	void ZoomInToFace()
	{
	}

	//********************************************************************
	void ZoomInToMid()
	{
	}

	//********************************************************************
	void ZoomInToLegs()
	{
	}

	//********************************************************************
	public void SaveLocalAvatar()
	{
		// A local save always uses ID 1 instead of an ID returned by a server.
		avatarSettings.ID = 1;
		// The local save is keyed by the avatar name and stores its localAvatarString.
		LocalSaveLoadUtility.SaveLocalPlayer(avatarSettings.name, avatarSettings.localAvatarString);
		UserStats.PlayerAvatar = avatarSettings;
		mainMenu.BringInUniverseOptions();
	}

	//********************************************************************
	public IEnumerator SaveAvatar()
	{
		// The loader is shown before the request, and each of the three exit paths below dismisses
		// it.
		mainMenu.BringInLoader("Saving New Avatar");

		string 	info = null;
		WWW 	info_get = null;
		// The settings travel as a query string appended to the PostAvatar address, with no form
		// body.
		string  url = Config.PHP.PostAvatar + "?" + avatarSettings.postAvatarString;
		print ("Fetching avatars - " + url);
		info_get = new WWW(url);
		// Yielding the WWW suspends the coroutine until the request has finished.
		yield return info_get;

		// On a network error, the menu returns to main and the avatar is not stored in UserStats.
		if (!string.IsNullOrEmpty(info_get.error))
		{
			print ("There was an error: " + info_get.error);
			mainMenu.DismissLoader();
			mainMenu.BringInMain();
			yield break;
		}
		else
		{
			print ("Returned " + info_get.text);
			info = info_get.text;
			// Trimming makes a whitespace-only reply count as empty, so it takes the error branch
			// below.
			info = info.Trim();
			if (info.Length == 0)
			{
				print ("Error retrieving new Avatar ID");
				mainMenu.DismissLoader();
				mainMenu.BringInMain();
				yield break;
			}

			try
			{
				// ulong.Parse throws on non-numeric text or on a value above ulong.MaxValue, and
				// the catch below handles it. For example, a reply of "42\n" trims to "42" and
				// gives ID 42.
				avatarSettings.ID = ulong.Parse(info);
				UserStats.PlayerAvatar = avatarSettings;
				// The avatar's planetName becomes the scene the main menu loads next.
				MainMenu.SceneToLoad = avatarSettings.planetName;

				mainMenu.DismissLoader();
				mainMenu.SelectPlayer();
				yield break;
			}
			catch (System.Exception e)
			{
				print ("Error parsing data: " + e);
				mainMenu.DismissLoader();
				mainMenu.BringInMain();
				yield break;
			}

		}
	}

	//********************************************************************
	public void BringInGeneralFeaturesPanel()
	{
		generalFeaturesPanel.SetActive(true);
		specificFeaturesPanel.SetActive(false);

		// Both hover description panels are hidden so none is left open when the general panel
		// returns.
		OnLeaveHoverFaction();
		OnLeaveHoverClass();

		ZoomToNormal();
	}

	//********************************************************************
	public void BringInSpecificFeaturesPanel()
	{
		generalFeaturesPanel.SetActive(false);
		specificFeaturesPanel.SetActive(true);
		// The color panel is deactivated first because BringInCustomization_Colors returns early
		// when it is already active. This forces the swatches to be reinitialized with the current
		// faction.
		colorCustomizationPanel.SetActive(false);
		BringInCustomization_Colors();
	}

	//********************************************************************
	public void FinishCreateAvatar()
	{
		// Null or empty names are rejected; a name made only of spaces passes this check.
		if (string.IsNullOrEmpty(avatarSettings.name))
		{
			MainMenu.Me.ShowWarning("Please enter name before proceeding");
			return;
		}

		switch(eDebugOption)
		{
			case EDebugOption.NONE:
				// A game mode not listed here makes FinishCreateAvatar do nothing.
				switch(MainMenu.CurrentGameMode)
				{
					case GameMode.ONLINE_CAMPAIGN:
						// The coroutine is started by its string name, so renaming SaveAvatar
						// breaks this call only at runtime.
						StartCoroutine("SaveAvatar");
						break;

					case GameMode.ONLINE_COLONYDEFENSE:
						UserStats.PlayerAvatar = avatarSettings;
						mainMenu.BringInServer();
						break;

					case GameMode.LOCAL_SINGLEPLAYER:
						SaveLocalAvatar();
						break;

					case GameMode.ONLINE_PRIVATEUNIVERSE:
						StartCoroutine("SaveAvatar");
						break;
				}
				break;

			case EDebugOption.DONT_SAVE_TO_DATABASE:
				UserStats.PlayerAvatar = avatarSettings;
				mainMenu.BringInServer();
				break;
		}
	}

	//********************************************************************
	//********************************************************************
	//********************************************************************
	//********************************************************************
	public void SetGender_Male()
	{
		// The guard makes a click on the current gender do nothing.
		if (avatarSettings.gender == AvatarGender.MALE) return;
		SetMaleGenderFeatures();
	}
	
	//********************************************************************
	public void SetGender_Female()
	{
		if (avatarSettings.gender == AvatarGender.FEMALE) return;
		SetFemaleGenderFeatures();
	}

	//********************************************************************
	public void SetFaction_UNE()
	{
		// The guard also keeps a click on the current faction from resetting all colors.
		if (avatarSettings.faction == AvatarFaction.UNE) return;
		SetUNEFactionFeatures();
	}

	//********************************************************************
	public void SetFaction_Outlanders()
	{
		if (avatarSettings.faction == AvatarFaction.OUTLANDER) return;
		SetOutlandersFactionFeatures();
	}
	
	//********************************************************************
	public void ActivateInitColor()
	{
	}

	//********************************************************************
	public void SetColor(ColorPacket colorPkt)
	{
		// Each case updates its index only when it changes, then sends the whole settings object
		// to the viewer. A color type not listed is ignored.
		switch (colorPkt.colorType)
		{
			case ColorType.Primary:				
				if (primaryColor != colorPkt.id)
				{
					primaryColor = colorPkt.id;
					avatarViewer.SetColors(avatarSettings);
				}
				break;

			case ColorType.Secondary:			
				if (secondaryColor != colorPkt.id)
				{
					secondaryColor = colorPkt.id;
					avatarViewer.SetColors(avatarSettings);
				}
				break;

			case ColorType.Detail:				
				if (detailColor != colorPkt.id)
				{
					detailColor = colorPkt.id;
					avatarViewer.SetColors(avatarSettings);
				}
				break;

			case ColorType.GLOW:				
				if (avatarSettings.glowColor != colorPkt.id)
				{
					avatarSettings.glowColor = colorPkt.id;
					avatarViewer.SetColors(avatarSettings);
				}
				break;
		}
	}

	//********************************************************************
	public void SetClass_Marine()
	{
		if (avatarSettings.avatarClass == AvatarClass.MARINE) return;
		SetMarineClassFeatures();
		// The animation plays only on an actual class change. The state name must exist in the
		// viewer's animator.
		avatarViewer.animator.Play("Fists2Idle");
	}

	//********************************************************************
	public void SetClass_Engineer()
	{
		if (avatarSettings.avatarClass == AvatarClass.ENGINEER) return;
		SetEngineerClassFeatures();
		avatarViewer.animator.Play("StrafeLeftStop_LU");
	}

	//********************************************************************
	public void SetClass_Scientist()
	{
		if (avatarSettings.avatarClass == AvatarClass.SCIENTIST) return;
		SetScientistClassFeatures();
		avatarViewer.animator.Play("Crouch2Idle");
	}

	//********************************************************************
	public void SetClass_Ranger()
	{
		if (avatarSettings.avatarClass == AvatarClass.RANGER) return;
		SetRangerClassFeatures();
		avatarViewer.animator.Play("JumpIdleLand");
	}

	//********************************************************************
	public void BringInCustomization_Colors()
	{
		// When the panel is already open this returns early, so the swatches keep their state.
		if (colorCustomizationPanel.activeSelf) return;
		DeactivateAllCustomizationPanels();
		customizeCursor.position = customizeColors.position;
		colorCustomizationPanel.SetActive(true);

		// Every swatch gets the faction along with its index, because ResetColors zeroes the
		// indices on each faction change.
		colorPrimary.Initialize(this, avatarSettings.faction, avatarSettings.primaryColor);
		colorSecondary.Initialize(this, avatarSettings.faction, avatarSettings.secondaryColor);
		colorDetail.Initialize(this, avatarSettings.faction, avatarSettings.detailColor);
		colorGlow.Initialize(this, avatarSettings.faction, avatarSettings.glowColor);

		ZoomToNormal();
	}

	//********************************************************************
	public void BringInCustomization_Head()
	{
		if (headCustomizationPanel.activeSelf) return;
		DeactivateAllCustomizationPanels();
		customizeCursor.position = customizeHead.position;
		headCustomizationPanel.SetActive(true);
		ZoomInToFace();
	}

	//********************************************************************
	public void BringInCustomization_Mid()
	{
		if (midCustomizationPanel.activeSelf) return;
		DeactivateAllCustomizationPanels();
		customizeCursor.position = customizeMid.position;
		midCustomizationPanel.SetActive(true);
		ZoomInToMid();
	}

	//********************************************************************
	public void BringInCustomization_Legs()
	{
		if (legsCustomizationPanel.activeSelf) return;
		DeactivateAllCustomizationPanels();
		customizeCursor.position = customizeLegs.position;
		legsCustomizationPanel.SetActive(true);
		ZoomInToLegs();
	}

	//********************************************************************
	public void RandomizeSpecialFeatures()
	{
		print ("RANDOMIZE SPECIAL FEATURES -- TO BE IMPLEMENTED");
	}

	//********************************************************************
	public void SetName(string newName)
	{
		// The name is stored exactly as given, with no trimming or validation; FinishCreateAvatar
		// checks it later.
		avatarSettings.name = newName;
	}

	//********************************************************************
	public void RandomizeName()
	{
		// The random name is written to the input field and stored in the settings, so the field
		// and the settings stay the same.
		string name = LocalSaveLoadUtility.LoadRandomCharacterName();
		inputFieldName.text = name;
		SetName(name);
	}

	//********************************************************************
	#region SPECIAL FEATURES
	//********************************************************************
	public void SetHelmet(float newValue)
	{
		// The cast truncates toward zero, so a value of 2.7 stores 2 and -0.5 stores 0. The other
		// part setters below store their values the same way.
		avatarSettings.helmet = (int)newValue;
		print ("SET HELMET TO " + newValue + " -- TO BE IMPLEMENTED");
	}

	//********************************************************************
	public void SetShoulderPads(float newValue)
	{
		avatarSettings.shoulderPads = (int)newValue;
		print ("SET SHOULDER PADS TO " + newValue + " -- TO BE IMPLEMENTED");
	}

	//********************************************************************
	public void SetBody(float newValue)
	{
		avatarSettings.body = (int)newValue;
		print ("SET BODY TO " + newValue + " -- TO BE IMPLEMENTED");
	}

	//********************************************************************
	public void SetBackpack(float newValue)
	{
		avatarSettings.backpack = (int)newValue;
		print ("SET BACKPACK TO " + newValue + " -- TO BE IMPLEMENTED");
	}

	//********************************************************************
	public void SetGloves(float newValue)
	{
		avatarSettings.gloves = (int)newValue;
		print ("SET GLOVES TO " + newValue + " -- TO BE IMPLEMENTED");
	}

	//********************************************************************
	public void SetLegs(float newValue)
	{
		avatarSettings.legs = (int)newValue;
		print ("SET LEGS TO " + newValue + " -- TO BE IMPLEMENTED");
	}

	//********************************************************************
	public void SetKneePads(float newValue)
	{
		avatarSettings.kneePads = (int)newValue;
		print ("SET KNEE PADS TO " + newValue + " -- TO BE IMPLEMENTED");
	}

	//********************************************************************
	public void SetBoots(float newValue)
	{
		avatarSettings.boots = (int)newValue;
		print ("SET BOOTS TO " + newValue + " -- TO BE IMPLEMENTED");
	}
	#endregion
}

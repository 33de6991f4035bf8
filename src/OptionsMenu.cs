/*
 * Runs an options screen for graphics, sound and camera settings. The settings are held in int and
 * float fields, filled from PlayerPrefs or from defaults, shown through Unity UI sliders, toggles
 * and labels, and written back to PlayerPrefs. Start calls InitializeOptions, which loads the
 * fields and pushes them into the controls; the Set methods are control callbacks that change one
 * field and its label. TestOptions applies the fields to the screen and QualitySettings without
 * saving, SaveOptions stores them, and CancelOptions reloads the saved copy. Display mode and
 * resolution are handled only outside the editor in the scene named "MainMenu", and texture size
 * only in that scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using OsirisNewDawn.Core;

public class OptionsMenu : MonoBehaviour 
{
	// Fields
	public AudioMixer masterMixer;
	/// <summary>
	/// Receives the glitch flag from SaveOptions and TestOptions through ToggleGlitch.
	/// </summary>
	public CameraFilterPack_FX_Glitch1 cameraFilterPack_FX_Glitch;
	
	[HeaderAttribute("Options Text")]
	public Text Text_Resolution;
	public Text Text_GraphicsQuality;
	public Text Text_TerrainDetail;
	public Text Text_ViewDistance;
	public Text Text_PostProcessing;
	public Text Text_Shadows;
	public Text Text_Textures;
	
	[HeaderAttribute("Options Enums")]
	public string[] Enum_GraphicsQuality;
	public string[] Enum_TerrainDetail;
	public string[] Enum_ViewDistance;
	public string[] Enum_PostProcessing;
	public string[] Enum_Shadows;
	public string[] Enum_Textures;
	public string[] Enum_GroundDetail;
	public string[] Enum_NetworkBandwidth;
	
	[HeaderAttribute("Graphics Options Controls")]
	public Toggle Toggle_Windowed;
	public Slider Slider_Resolution;
	public Slider Slider_GraphicsQuality;
	public Slider Slider_TerrainDetail;
	public Slider Slider_ViewDistance;
	public Slider Slider_Shadows;
	public Slider Slider_Textures;
	public Toggle Toggle_DirtyLense;
	public Toggle Toggle_AmbientOcclusion;
	public Toggle Toggle_DOF;
	public Toggle Toggle_AntiAliasing;
	
	[HeaderAttribute("Sound Options Controls")]
	public Slider Slider_MasterVolume;
	public Slider Slider_MusicVolume;
	public Slider Slider_SFXVolume;
	public Slider Slider_VoiceVolume;
	
	[HeaderAttribute("Camera Options Controls")]
	public Slider Slider_CameraShake;
	public Slider Slider_SensitivityX;
	public Slider Slider_SensitivityY;
	public Toggle Toggle_CameraBob;
	public Toggle Toggle_InvertY;
	public Toggle Toggle_GlitchFX;
	
	// Graphics Options Variables
	private int optionsWindowed;
	/// <summary>
	/// Index into resolutions, not a pixel size.
	/// </summary>
	private int optionsResolution;
	private int optionsGraphicsQuality;
	private int optionsTerrainDetail;
	private int optionsViewDistance;
	private int optionsPostProcessing;
	private int optionsShadows;
	private int optionsTextures;
	private int optionsMotionBlur;
	private int optionsDirtyLense;
	private int optionsAmbientOcclusion;
	private int optionsDOF;
	private int optionsAntiAliasing;
	
	// Sound Options Variables
	private float optionsMasterVolume;
	private float optionsMusicVolume;
	private float optionsSFXVolume;
	private float optionsVoiceVolume;

	// Controls Options Variables
	private int optionsInvertY;
	private int optionsGlitchFX;
	
	/// <summary>
	/// Awake fills this only outside the editor in "MainMenu"; elsewhere it stays null, and the
	/// code that indexes it sits behind the same two checks.
	/// </summary>
	private Resolution[] resolutions;
	
	// Awake
	public void Awake()
	{
		if (!Application.isEditor)
		{
			// Only the main menu handles display mode and resolution; the slider range below
			// depends on this list.
			if (SceneManager.GetActiveScene().name == "MainMenu")
			{
				
				resolutions = Screen.resolutions;
				
				foreach (Resolution res in resolutions)
				{
					// Logs each supported resolution as width x height.
					print( OsirisNewDawnCore.Concat(res.width, "x", res.height ));
				}
				
				print(resolutions.Length);
				
				if (Slider_Resolution)
				{
					// The slider then spans the indices of resolutions, so 6 entries give 0 to 5.
					Slider_Resolution.maxValue = resolutions.Length-1;
				}
			}
		}
	}
	
	// Start
	public void Start()
	{
		// Start runs after Awake, so resolutions is already filled when InitializeOptions reads
		// it.
		InitializeOptions();
	}
	
	// Set Windowed
	public void SetWindowed( bool value )
	{
		optionsWindowed = value ? 1 : 0;
	}
	
	// Set Resolution
	public void SetResolution( float value )
	{
		if (!Application.isEditor)
		{
			if (SceneManager.GetActiveScene().name == "MainMenu")
			{
				// Slider values arrive as floats. Truncating and clamping keeps the index inside
				// resolutions, so 7.0 with 6 entries becomes 5.
				optionsResolution = Mathf.Clamp( (int)value, 0, resolutions.Length - 1 );
				Text_Resolution.text = resolutions[optionsResolution].ToString();
			}
		}
	}
	
	// Set GraphicsQuality
	public void SetGraphicsQuality( float value )
	{
		// Values 3 down to 0 select a preset from Ultra to Low. Any other value only changes the
		// label, and only if Enum_GraphicsQuality has that index.
		optionsGraphicsQuality = (int)value;
		Text_GraphicsQuality.text = OsirisNewDawnCore.Concat("Graphics Quality: ", Enum_GraphicsQuality[(int)value] );
		
		// Ultra
		if( (int)value == 3 )
		{
			SetTerrainDetail( 2 );
			SetShadows( 3 ); 
			// Texture size is only offered in "MainMenu", so outside that scene the presets leave
			// it alone.
			if (SceneManager.GetActiveScene().name == "MainMenu")
			{
				SetTextures( 2 ); 
			}

			SetDirtyLense( true ); 
			SetAmbientOcclusion( true ); 
			SetDOF( true ); 
			SetAntiAliasing( true ); 
		}
		
		// High
		if( (int)value == 2 )
		{
			SetTerrainDetail( 1 );
			SetShadows( 2 ); 
			if (SceneManager.GetActiveScene().name == "MainMenu")
			{
				SetTextures( 2 ); 
			}
			SetDirtyLense( true ); 
			SetAmbientOcclusion( true ); 
			SetDOF( false ); 
			SetAntiAliasing( true ); 
		}
		
		// Medium
		if( (int)value == 1 )
		{
			SetTerrainDetail( 0 );
			SetShadows( 1 ); 
			if (SceneManager.GetActiveScene().name == "MainMenu")
			{
				SetTextures( 1 ); 
			}
			SetDirtyLense( false ); 
			SetAmbientOcclusion( false ); 
			SetDOF( false ); 
			SetAntiAliasing( true ); 
		}
		
		// Low
		if( (int)value == 0 )
		{
			SetTerrainDetail( 0 );
			SetShadows( 0 ); 
			if (SceneManager.GetActiveScene().name == "MainMenu")
			{
				SetTextures( 0 ); 
			}
			SetDirtyLense( false ); 
			SetAmbientOcclusion( false ); 
			SetDOF( false ); 
			SetAntiAliasing( false ); 
		}
		
		// The preset setters changed only fields and labels, so the sliders and toggles are moved
		// here to show the preset. For example, High leaves the terrain slider at 1, shadows at 2
		// and the DOF toggle off.
		Slider_TerrainDetail.value = optionsTerrainDetail;
		Slider_Shadows.value = optionsShadows;
		if (SceneManager.GetActiveScene().name == "MainMenu")
		{
			Slider_Textures.value = optionsTextures;
		}
		
		Toggle_DirtyLense.isOn = optionsDirtyLense==1 ? true : false;
		Toggle_AmbientOcclusion.isOn = optionsAmbientOcclusion==1 ? true : false; 
		Toggle_DOF.isOn = optionsDOF==1 ? true : false; 
		Toggle_AntiAliasing.isOn = optionsAntiAliasing==1 ? true : false; 
	}
	
	// Set Terrain Detail
	public void SetTerrainDetail( float value )
	{
		// Each slider setter follows the same pattern: truncate the float to an index, store it,
		// and show the label from the matching Enum array.
		optionsTerrainDetail = (int)value;
		Text_TerrainDetail.text = OsirisNewDawnCore.Concat("Terrain Detail: ", Enum_TerrainDetail[(int)value]);
	}

	// Set ViewDistance
	public void SetViewDistance( float value )
	{
		optionsViewDistance = (int)value;
		Text_ViewDistance.text = OsirisNewDawnCore.Concat("View Distance: ", Enum_ViewDistance[(int)value]);
	}
	
	// Set PostProcessing
	public void SetPostProcessing( float value )
	{
		optionsPostProcessing = (int)value;
		Text_PostProcessing.text = OsirisNewDawnCore.Concat("Screen FX: ", Enum_PostProcessing[(int)value]);
	}
	
	// Set Shadows
	public void SetShadows( float value )
	{
		optionsShadows = (int)value;
		Text_Shadows.text = OsirisNewDawnCore.Concat("Shadow Distance: ", Enum_Shadows[(int)value]);
	}
	
	// Set Textures
	public void SetTextures( float value )
	{
		optionsTextures = (int)value;
		Text_Textures.text = OsirisNewDawnCore.Concat("Texture Size: ", Enum_Textures[(int)value]);
	}
	
	// Set Motion Blur
	public void SetMotionBlur( bool value )
	{
		// Motion blur has no control refreshed in InitializeOptions; its value is only loaded,
		// saved and passed on by TestOptions.
		optionsMotionBlur = value ? 1 : 0;
	}
	
	// Set Dirty Lense
	public void SetDirtyLense( bool value )
	{
		optionsDirtyLense = value ? 1 : 0;
	}
	
	// Set Ambient Occlusion
	public void SetAmbientOcclusion( bool value )
	{
		optionsAmbientOcclusion = value ? 1 : 0;
	}
	
	// Set Depth of Field
	public void SetDOF( bool value )
	{
		optionsDOF = value ? 1 : 0;
	}
	
	// Set Anti Aliasing
	public void SetAntiAliasing( bool value )
	{
		optionsAntiAliasing = value ? 1 : 0;
	}
	
	// Toggle CameraY
	public void Toggle_CameraY( bool value )
	{
		// The value is only stored here; it reaches the player through SaveOptions or TestOptions.
		optionsInvertY = value ? 1 : 0;
	}

	// Toggle Glitch FX
	public void Toggle_GuiGlitchFX(bool value)
	{
		optionsGlitchFX = value ? 1 : 0;
	}
	
	// Initialize Options
	public void InitializeOptions()
	{
		// SaveOptions writes "FullScreen" only outside the editor in "MainMenu". Without an
		// earlier save there, GetDefaults runs on every initialization.
		if(  PlayerPrefs.HasKey( "FullScreen" ) )
		{
			GetSavedOptionSettings();
		}
		else
		{
			GetDefaults();
		}
		
		if (!Application.isEditor)
		{
			if (SceneManager.GetActiveScene().name == "MainMenu")
			{
				// Passing the loaded values through the setters refreshes the labels as well as
				// the fields before the controls are moved.
				SetWindowed( optionsWindowed==1 ? true : false  );
				if (Toggle_Windowed) { Toggle_Windowed.isOn = optionsWindowed==1 ? true : false; }
				SetResolution( optionsResolution );
				if( Slider_Resolution ) { Slider_Resolution.value = optionsResolution; }
			}
		}
		
		// Only the label is set here instead of calling SetGraphicsQuality, so no preset
		// overwrites the saved sub-settings below.
		Text_GraphicsQuality.text = OsirisNewDawnCore.Concat("Graphics Quality: ", Enum_GraphicsQuality[optionsGraphicsQuality]);
		Slider_GraphicsQuality.value = optionsGraphicsQuality;
		
		SetTerrainDetail( optionsTerrainDetail );
		Slider_TerrainDetail.value = optionsTerrainDetail;
		
		SetViewDistance( optionsViewDistance );
		Slider_ViewDistance.value = optionsViewDistance;
		
		SetShadows( optionsShadows );
		Slider_Shadows.value = optionsShadows;
		
		if (SceneManager.GetActiveScene().name == "MainMenu")
		{
			SetTextures( optionsTextures );
			Slider_Textures.value = optionsTextures;
		}
		
		// Set Post Processing Effects
		
		SetDirtyLense( optionsDirtyLense==1 ? true : false  );
		Toggle_DirtyLense.isOn = optionsDirtyLense==1 ? true : false;
		
		SetAmbientOcclusion( optionsAmbientOcclusion==1 ? true : false  );
		Toggle_AmbientOcclusion.isOn = optionsAmbientOcclusion==1 ? true : false;
		
		SetDOF( optionsDOF==1 ? true : false  );
		Toggle_DOF.isOn = optionsDOF==1 ? true : false;
		
		SetAntiAliasing( optionsAntiAliasing==1 ? true : false  );
		Toggle_AntiAliasing.isOn = optionsAntiAliasing==1 ? true : false;
		
		// Set Sound Options
		
		SetMasterVolume( optionsMasterVolume );
		Slider_MasterVolume.value = optionsMasterVolume;
		
		SetMusicVolume( optionsMusicVolume );
		Slider_MusicVolume.value = optionsMusicVolume;
		
		SetMasterSFXVolume( optionsSFXVolume );
		Slider_SFXVolume.value = optionsSFXVolume;
		
		SetMasterVoiceVolume( optionsVoiceVolume );
		Slider_VoiceVolume.value = optionsVoiceVolume;
		
		
		// Set Control Options
		Toggle_InvertY.isOn = optionsInvertY==1 ? true : false;
		Toggle_GlitchFX.isOn = optionsGlitchFX == 1 ? true : false;
	}
	
	// Get saved settings
	public void GetSavedOptionSettings()
	{
		// Load data
		optionsWindowed = PlayerPrefs.GetInt( "FullScreen" );
		optionsResolution = PlayerPrefs.GetInt( "ResolutionSetting" );
		optionsGraphicsQuality = PlayerPrefs.GetInt( "GraphicsQuality" );
		optionsShadows = PlayerPrefs.GetInt( "ShadowDistance" );
		optionsTextures = PlayerPrefs.GetInt( "MasterTextureLimit" );
		optionsTerrainDetail = PlayerPrefs.GetInt( "TerrainDetail" );
		optionsViewDistance = PlayerPrefs.GetInt( "ViewDistance" );
		optionsPostProcessing = PlayerPrefs.GetInt( "PostProcessing" );
		optionsDirtyLense = PlayerPrefs.GetInt( "DirtyLense" );
		optionsMotionBlur = PlayerPrefs.GetInt( "MotionBlur" );
		optionsAmbientOcclusion = PlayerPrefs.GetInt( "AO" );
		optionsDOF = PlayerPrefs.GetInt( "DOF" );
		optionsAntiAliasing = PlayerPrefs.GetInt( "AntiAliasing" );

		optionsMasterVolume = PlayerPrefs.GetFloat( "MasterVolume" );
		optionsMusicVolume = PlayerPrefs.GetFloat( "MusicVolume" );
		optionsSFXVolume = PlayerPrefs.GetFloat( "SFXVolume" );
		optionsVoiceVolume = PlayerPrefs.GetFloat( "VoiceVolume" );

		optionsInvertY = PlayerPrefs.GetInt("InvertY", 0);
		optionsGlitchFX = PlayerPrefs.GetInt("GlitchFX", 1);
	}
		
	// Retrieves the presets
	public void GetDefaults()
	{
		optionsWindowed = 1;
		if (resolutions != null)
		{
			// Picks the last entry of resolutions; when resolutions is null, the index keeps its
			// current value.
			optionsResolution = resolutions.Length - 1;
		}
		// These defaults match no preset exactly: quality reads High while shadows are 1, where
		// the High preset uses 2.
		optionsGraphicsQuality = 2;
		
		optionsShadows = 1;
		optionsTextures = 2;
		
		optionsTerrainDetail = 1;
		optionsViewDistance = 1;
		optionsPostProcessing = 1;
		
		optionsDirtyLense=1;
		optionsMotionBlur=0;
		optionsAmbientOcclusion=1;
		optionsDOF=0;
		optionsAntiAliasing=1;

		optionsMasterVolume = 1.0f;
		optionsMusicVolume = 1.0f;
		optionsSFXVolume = 1.0f;
		optionsVoiceVolume = 1.0f;

		optionsInvertY = 0;
		optionsGlitchFX = 1;
		
		// Defaults are saved right away, so a later InitializeOptions can find saved settings.
		SaveOptions();
	}
	
	
	// Save option settings
	public void SaveOptions()
	{
		if (!Application.isEditor)
		{
			if (SceneManager.GetActiveScene().name == "MainMenu")
			{
				// Display settings are stored only where resolutions exists. The width and height
				// saved beside the index are looked up in that list.
				PlayerPrefs.SetInt( "FullScreen", optionsWindowed );
				PlayerPrefs.SetInt( "ResolutionSetting", optionsResolution );
				PlayerPrefs.SetInt( "ScreenResWidth", resolutions[optionsResolution].width );
				PlayerPrefs.SetInt( "ScreenResHeight", resolutions[optionsResolution].height );
			}
		}

		PlayerPrefs.SetInt( "GraphicsQuality", optionsGraphicsQuality );
		PlayerPrefs.SetInt( "ShadowDistance", optionsShadows );
		if (SceneManager.GetActiveScene().name == "MainMenu")
		{
			// The texture limit is only saved from "MainMenu", so a save elsewhere keeps the
			// stored value.
			PlayerPrefs.SetInt( "MasterTextureLimit", optionsTextures );
		}
		PlayerPrefs.SetInt( "TerrainDetail", optionsTerrainDetail );
		PlayerPrefs.SetInt( "ViewDistance", optionsViewDistance );		
		PlayerPrefs.SetInt( "PostProcessing", optionsPostProcessing );

		PlayerPrefs.SetInt( "DirtyLense", optionsDirtyLense );
		PlayerPrefs.SetInt( "MotionBlur", optionsMotionBlur );
		PlayerPrefs.SetInt( "AO", optionsAmbientOcclusion );
		PlayerPrefs.SetInt( "DOF", optionsDOF );
		PlayerPrefs.SetInt( "AntiAliasing", optionsAntiAliasing );
		
		PlayerPrefs.SetFloat( "MasterVolume", optionsMasterVolume );
		PlayerPrefs.SetFloat( "MusicVolume", optionsMusicVolume );
		PlayerPrefs.SetFloat( "SFXVolume", optionsSFXVolume );
		PlayerPrefs.SetFloat( "VoiceVolume", optionsVoiceVolume );
		PlayerPrefs.SetInt( "InvertY", optionsInvertY);
		// Reads back the value just stored, so the live player matches the saved setting.
		if(PlayerInput.Me != null)
		{
			PlayerInput.Me.MouseLookInvert = PlayerPrefs.GetInt("InvertY") == 0 ? false : true;
		}
		PlayerPrefs.SetInt("GlitchFX", optionsGlitchFX);
		
		cameraFilterPack_FX_Glitch.ToggleGlitch(optionsGlitchFX);
		
		// Save writes PlayerPrefs to disk before the apply message is created.
		PlayerPrefs.Save();
		// The instance is not kept, so only its construction has any effect here.
		new MessageApplyGraphicsSettings();
	}
	
    
    // Test the current options settings on the PC
     public void TestOptions()
    {
		if (!Application.isEditor)
		{
			if (SceneManager.GetActiveScene().name == "MainMenu")
			{
				// Applies display settings immediately without saving them.
				Screen.fullScreen = optionsWindowed == 1 ? true : false ;
				Screen.SetResolution( resolutions[optionsResolution].width, resolutions[optionsResolution].height, optionsWindowed == 1 ? true : false  );
			}
		}
		
		// The option is shifted by two quality levels, so Low (0) uses level 2 and Ultra (3) uses
		// level 5. Passing true also applies the expensive changes.
		QualitySettings.SetQualityLevel( optionsGraphicsQuality+2, true );
		// Each shadow step adds 50 units: 0 gives 0 and 3 gives 150.
		QualitySettings.shadowDistance = optionsShadows * 50;
		if (SceneManager.GetActiveScene().name == "MainMenu")
		{
			// Turns the texture option into Unity's mip limit: option 2 gives 0 (full size), 1
			// gives 1 (half) and 0 gives 2 (quarter).
			QualitySettings.masterTextureLimit = Mathf.Abs( optionsTextures-2 );
		}
		if( PlayerInput.Me != null )
		{
			PlayerInput.Me.MouseLookInvert = optionsInvertY == 1 ? true : false;
		}
		cameraFilterPack_FX_Glitch.ToggleGlitch(optionsGlitchFX);
		// Passes on the post-processing and terrain values, which this class does not apply
		// itself.
		new MessageTestGraphicsSettings( optionsPostProcessing, optionsDirtyLense, optionsMotionBlur, optionsAmbientOcclusion, optionsTerrainDetail, optionsDOF, optionsAntiAliasing );
    }
    
    // Reset the options and save the new settings
     public void ResetOptions()
    {
		// GetDefaults already saves. InitializeOptions then reads the saved defaults back and
		// refreshes every control.
		GetDefaults();
		SaveOptions();
		InitializeOptions();
		new MessageApplyGraphicsSettings();
    }
    
    // Cancel the options and revert to last saved settings
     public void CancelOptions() 
    {
		// Reloads from PlayerPrefs, dropping any field changes made since the last save, and
		// refreshes the controls.
		InitializeOptions();
		new MessageApplyGraphicsSettings();
    }
    
    // Initialize Sound
	public void InitializeSound()
	{
		
		print("InitializeSound");
		
		// Initialize Audio
		if( PlayerPrefs.HasKey( "MasterVolume" ) )
		{
			optionsMasterVolume = PlayerPrefs.GetFloat( "MasterVolume" );
			optionsMusicVolume = PlayerPrefs.GetFloat( "MusicVolume" );
			optionsSFXVolume = PlayerPrefs.GetFloat( "SFXVolume" );
			optionsVoiceVolume = PlayerPrefs.GetFloat( "VoiceVolume" );
		}
		
		// Set Defaults
		else
		{
			optionsMasterVolume = 1.0f;
			optionsMusicVolume = 1.0f;
			optionsSFXVolume = 1.0f;
			optionsVoiceVolume = 1.0f;
		}
		
		// Initialize Audio
		SetMasterVolume( optionsMasterVolume );
		SetMusicVolume( optionsMusicVolume );
		SetMasterSFXVolume( optionsSFXVolume );
		SetMasterVoiceVolume( optionsVoiceVolume );
	}
	
	// Set Master Volume
	public void SetMasterVolume( float value )
	{
		// Values below 0.01 mute at -80 dB. Other values map linearly from -50 dB at 0 to 0 dB at
		// 1, so 0.5 gives -25 dB. Mathf.Lerp clamps its input, so values above 1 stay at 0 dB.
		masterMixer.SetFloat( "MasterVolume", value < 0.01f ? -80.0f : Mathf.Lerp( -50, 0, value ) );
		optionsMasterVolume = value;
	}
	
	// Set Volume
	public void SetMusicVolume( float value )
	{
		// Uses the same curve as SetMasterVolume, written to the soundtrack parameter.
		masterMixer.SetFloat( "MasterSoundTrackVolume", value < 0.01f ? -80.0f : Mathf.Lerp( -50, 0, value ) );
		optionsMusicVolume = value;
	}
	
	// Set Master SFX Volume
	public void SetMasterSFXVolume( float value )
	{
		masterMixer.SetFloat( "MasterSFXVolume", value < 0.01f ? -80.0f : Mathf.Lerp( -50, 0, value ) );
		optionsSFXVolume = value;
	}
	public void SetMasterVoiceVolume( float value )
	{
		masterMixer.SetFloat( "MasterVoiceVolume", value < 0.01f ? -80.0f : Mathf.Lerp( -50, 0, value ) );
		optionsVoiceVolume = value;
	}
}

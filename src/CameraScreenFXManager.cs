/*
 * Switches the camera's post-processing effects on or off from stored PlayerPrefs values or from
 * graphics messages. OnEnable finds each effect on this GameObject and applies the saved choices
 * at once. Start then registers with Messenger under "graphics". A test message sets the effects
 * from its own values without saving them, while an apply message rereads PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

public class CameraScreenFXManager : MonoBehaviour
{
	public FXAA AntiAliasing;
	public SESSAO ScreenSpaceAmbientOcclusion;
    public SENaturalBloomAndDirtyLens dirtyLense;
    public ScionEngine.ScionPostProcess Scion;

	public AmplifyMotionEffect CameraMotionBlur;

	public UnityStandardAssets.CinematicEffects.DepthOfField DOF;

	// Use this for initialization
	public void OnEnable ()
	{
		// Looks only on this GameObject; an absent effect stays null and every toggle below skips
		// it.
		CameraMotionBlur = GetComponent<AmplifyMotionEffect>();
		AntiAliasing = GetComponent<FXAA> ();
		ScreenSpaceAmbientOcclusion = GetComponent<SESSAO> ();
		dirtyLense = GetComponent<SENaturalBloomAndDirtyLens> ();
        DOF = GetComponent<UnityStandardAssets.CinematicEffects.DepthOfField>();
        Scion = GetComponent<ScionEngine.ScionPostProcess>();

        ApplySavedSettings ();
	}
		
		
	public void Start()
	{
        // When Messenger.use is null, registration is skipped and graphics messages never reach
        // this component.
        if (Messenger.use != null)
            Messenger.use.Listen("graphics", this);
    }
		
	/// <summary>
	/// A value above zero enables an effect, and zero or below disables it; PlayerPrefs stay
	/// untouched, so ApplySavedSettings can restore the saved state.
	/// </summary>
	private void _TestGraphicsSettings( MessageTestGraphicsSettings msg )
	{
		if (ScreenSpaceAmbientOcclusion != null) {
			if (msg.optionsAmbientOcclusion > 0) {
				ScreenSpaceAmbientOcclusion.enabled = true;
			} else {
				ScreenSpaceAmbientOcclusion.enabled = false;
			}
		}

		if (dirtyLense != null) {
			if (msg.optionsDirtyLense > 0) {
				dirtyLense.enabled = true;
			} else {
				dirtyLense.enabled = false;
			}
		}

		if (DOF != null) {
			if (msg.optionsDOF > 0) {
				DOF.enabled = true;
			} else {
				DOF.enabled = false;
			}
		}

		if (AntiAliasing != null) {
			if (msg.optionsAntiAliasing > 0) {
				AntiAliasing.enabled = true;
			} else {
				AntiAliasing.enabled = false;
			}
		}
	}
		
	private void _ApplyGraphicsSettings( MessageApplyGraphicsSettings msg)
	{
        ApplySavedSettings ();
    }


	public void ApplySavedSettings()
	{
		if (ScreenSpaceAmbientOcclusion != null) {
			// GetInt returns 0 for a missing key, so an effect with no saved value is switched
			// off.
			if (PlayerPrefs.GetInt ("AO") > 0) {
				ScreenSpaceAmbientOcclusion.enabled = true;
			} else {
				ScreenSpaceAmbientOcclusion.enabled = false;
			}
		}

		if (dirtyLense != null) {
			if (PlayerPrefs.GetInt ("DirtyLense") > 0) {
				dirtyLense.enabled = true;
			} else {
				dirtyLense.enabled = false;
			}
		}

		if (DOF != null) {
			if (PlayerPrefs.GetInt ("DOF") > 0) {
				DOF.enabled = true;
			} else {
				DOF.enabled = false;
			}
		}

		if (AntiAliasing != null) {
			if (PlayerPrefs.GetInt ("AntiAliasing") > 0) {
				AntiAliasing.enabled = true;
			} else {
				AntiAliasing.enabled = false;
			}
		}
	}

	/// <summary>
	/// Turns off only ambient occlusion and the lens effect and leaves preferences alone; a later
	/// ApplySavedSettings call can re-enable them.
	/// </summary>
	public void ApplyVRSettings()
	{
		if (ScreenSpaceAmbientOcclusion != null) {
			ScreenSpaceAmbientOcclusion.enabled = false;
		}

		if (dirtyLense != null) {
			dirtyLense.enabled = false;
		}
	}
}

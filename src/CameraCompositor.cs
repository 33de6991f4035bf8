/*
 * Composites the locally owned player's view. A background camera and a weapon camera each render
 * into a screen-sized texture owned here, and OnRenderImage blits the background texture to the
 * screen through PostProcessMaterial, with the weapon texture or a fallback bound as "_Weapon".
 * ActivateNewCamera swaps in the cameras for the current control mode, and OnRenderImage
 * reattaches the textures to whichever cameras are then set. Update rebuilds both textures on a
 * width change and eases the vignette and blur-focus effects toward targets picked by
 * Player.LocationType.
 */
using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraCompositor : MonoBehaviour
{
    private ScionEngine.ScionPostProcess m_Scion;

    public static CameraCompositor Me;

    public Material PostProcessMaterial;

    public int depth;

    public Camera BackgroundCamera;

    public Camera WeaponCamera;

    public RenderTexture backgroundRenderTexture;

    public RenderTexture weaponRenderTexture;

    /// <summary>
    /// Bound as "_Weapon" whenever useWeaponCam is false; OnEnable replaces a null value with a
    /// black texture.
    /// </summary>
    public Texture2D fallbackWeaponTexture;

    public VignetteAndChromaticAberration cameraFX_Vignette;

    public CameraFilterPack_Blur_Focus cameraFX_BlurFocus;

    public RenderTextureFormat RTFormat1 = RenderTextureFormat.DefaultHDR;

    public RenderTextureFormat RTFormat2 = RenderTextureFormat.DefaultHDR;

    public bool useWeaponCam = true;

    private void Awake()
    {
        m_Scion = GetComponent<ScionEngine.ScionPostProcess>();
        // Copies under remote players destroy themselves, so Me is only ever set to the local
        // player's compositor, which other scripts such as GunScope read.
        if (GetComponentInParent<PhotonView>().isMine)
        {
            Me = this;
        }
        else
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    private void OnEnable()
    {
        if (fallbackWeaponTexture == null)
        {
            fallbackWeaponTexture = Texture2D.blackTexture;
        }
        // Checked again because OnEnable still runs right after Awake on a remote copy, whose
        // Destroy only takes effect later; only the owner allocates textures.
        if (GetComponentInParent<PhotonView>().isMine)
        {
            CreateRenderTextures();
        }
    }

    /// <summary>
    /// Once a camera has a targetTexture it renders offscreen, so nothing reaches the screen until
    /// OnRenderImage blits the result.
    /// </summary>
    private void CreateRenderTextures()
    {
        backgroundRenderTexture = new RenderTexture(Screen.width, Screen.height, depth, RTFormat1);
        BackgroundCamera.targetTexture = backgroundRenderTexture;
        weaponRenderTexture = new RenderTexture(Screen.width, Screen.height, depth, RTFormat2);
        WeaponCamera.targetTexture = weaponRenderTexture;
    }

    /// <summary>
    /// This only repoints the fields. The new cameras get their textures when OnRenderImage finds
    /// their targetTexture null. In third person WeaponCamera keeps its previous camera, and the
    /// fallback texture is shown instead.
    /// </summary>
    public void ActivateNewCamera()
    {
        if (Player.ControlType == ControlType.FirstPerson)
        {
            BackgroundCamera = FirstPersonCamera.Me.mainCamera;
            WeaponCamera = FirstPersonCamera.Me.nearCamera;
            useWeaponCam = true;
        }
        else if (Player.ControlType == ControlType.ThirdPerson)
        {
            BackgroundCamera = ThirdPersonCamera.Me.mainCamera;
            useWeaponCam = false;
        }
    }

    private void DestroyRenderTextures()
    {
        // Each camera is detached before its texture is destroyed, so it is not left pointing at a
        // destroyed texture.
        if (BackgroundCamera != null)
        {
            BackgroundCamera.targetTexture = null;
            UnityEngine.Object.DestroyImmediate(backgroundRenderTexture);
        }
        if (WeaponCamera != null)
        {
            WeaponCamera.targetTexture = null;
            UnityEngine.Object.DestroyImmediate(weaponRenderTexture);
        }
    }

    public void SetVehicleState()
    {
        if (Player.VehicleState == VehicleState.Turret)
        {
            m_Scion.m_whitePoint = 10f;
        }
        else
        {
            m_Scion.m_whitePoint = 7f;
        }
    }

    private void OnDisable()
    {
        if (GetComponentInParent<PhotonView>().isMine)
        {
            DestroyRenderTextures();
        }
    }

    private void Update()
    {
        if (!(backgroundRenderTexture == null))
        {
            // Only the width is compared, so a change in height alone keeps the current textures.
            if (backgroundRenderTexture.width != Screen.width)
            {
                DestroyRenderTextures();
                CreateRenderTextures();
            }
            UpdateFX();
        }
    }

    private void UpdateFX()
    {
        // Each Lerp moves Time.deltaTime × rate of the remaining gap per frame. At 60 fps and rate
        // 5 that is about 8%, so values approach their targets smoothly.
        switch (Player.LocationType)
        {
            case LocationType.Planet:
            case LocationType.LowOrbit:
                // The blur shrinks toward 0.12 and is turned off once it is within 0.01 of that,
                // since Lerp alone only approaches it.
                if (cameraFX_BlurFocus.enabled)
                {
                    cameraFX_BlurFocus.ChangeSize = Mathf.Lerp(cameraFX_BlurFocus.ChangeSize, 0.12f, Time.deltaTime * 5f);
                    if (cameraFX_BlurFocus.ChangeSize <= 0.13f)
                    {
                        cameraFX_BlurFocus.enabled = false;
                    }
                }
                cameraFX_Vignette.intensity = Mathf.Lerp(cameraFX_Vignette.intensity, PlayerHealth.Me.vignetteIntensity, Time.deltaTime * 3f);
                cameraFX_Vignette.blur = Mathf.Lerp(cameraFX_Vignette.blur, PlayerHealth.Me.vignetteBlur, Time.deltaTime * 3f);
                cameraFX_Vignette.chromaticAberration = Mathf.Lerp(cameraFX_Vignette.chromaticAberration, PlayerHealth.Me.vignetteChromaticAberration, Time.deltaTime * 3f);
                break;
            case LocationType.SpaceEscape:
                cameraFX_Vignette.intensity = Mathf.Lerp(cameraFX_Vignette.intensity, ThirdPersonCamera.Me.exitAtmosphere.intensity, Time.deltaTime * 5f);
                cameraFX_Vignette.blur = Mathf.Lerp(cameraFX_Vignette.blur, ThirdPersonCamera.Me.exitAtmosphere.blur, Time.deltaTime * 5f);
                cameraFX_Vignette.chromaticAberration = Mathf.Lerp(cameraFX_Vignette.chromaticAberration, ThirdPersonCamera.Me.exitAtmosphere.chromaticAberration, Time.deltaTime * 5f);
                break;
            case LocationType.PlanetEscape:
                // On re-enable the blur restarts at 0.12, the size at which the Planet/LowOrbit branch
                // turns it off. It then grows toward 1.
                if (!cameraFX_BlurFocus.enabled)
                {
                    cameraFX_BlurFocus.enabled = true;
                    cameraFX_BlurFocus.ChangeSize = 0.12f;
                }
                cameraFX_BlurFocus.ChangeSize = Mathf.Lerp(cameraFX_BlurFocus.ChangeSize, 1f, Time.deltaTime * 5f);
                cameraFX_Vignette.intensity = Mathf.Lerp(cameraFX_Vignette.intensity, ThirdPersonCamera.Me.enterAtmosphere.intensity, Time.deltaTime * 5f);
                cameraFX_Vignette.blur = Mathf.Lerp(cameraFX_Vignette.blur, ThirdPersonCamera.Me.enterAtmosphere.blur, Time.deltaTime * 5f);
                cameraFX_Vignette.chromaticAberration = Mathf.Lerp(cameraFX_Vignette.chromaticAberration, ThirdPersonCamera.Me.enterAtmosphere.chromaticAberration, Time.deltaTime * 5f);
                break;
        }
        // At exactly 0.01 the enabled state stays as it was. Otherwise the vignette turns off when
        // nearly invisible and back on once the intensity rises above 0.01.
        if (cameraFX_Vignette.intensity < 0.01f && cameraFX_Vignette.enabled)
        {
            cameraFX_Vignette.enabled = false;
        }
        if (cameraFX_Vignette.intensity > 0.01f && !cameraFX_Vignette.enabled)
        {
            cameraFX_Vignette.enabled = true;
        }
    }

    [ImageEffectOpaque]
    protected void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // The incoming source is not used; the screen is filled from backgroundRenderTexture, so
        // if any reference is missing nothing is blitted this frame.
        if (!(PostProcessMaterial == null) && !(BackgroundCamera == null) && !(WeaponCamera == null) && !(backgroundRenderTexture == null) && !(weaponRenderTexture == null) && !(fallbackWeaponTexture == null))
        {
            // Cameras set by ActivateNewCamera start without a target and are attached here on the
            // first frame they are used.
            if (BackgroundCamera.targetTexture == null)
            {
                BackgroundCamera.targetTexture = backgroundRenderTexture;
            }
            if (WeaponCamera.targetTexture == null)
            {
                WeaponCamera.targetTexture = weaponRenderTexture;
            }
            if (useWeaponCam)
            {
                PostProcessMaterial.SetTexture("_Weapon", weaponRenderTexture);
            }
            else
            {
                PostProcessMaterial.SetTexture("_Weapon", fallbackWeaponTexture);
            }
            Graphics.Blit(backgroundRenderTexture, destination, PostProcessMaterial);
        }
    }
}

/*
 * Glow composite, also active in edit mode. MainCamera and BlurCamera render into screen-sized
 * textures owned here, and OnRenderImage combines them with the incoming image in pass 0 of
 * PostProcessMaterial, scaled by glowAmount. The textures are created on enable, destroyed on
 * disable and rebuilt on a width change. RemoveGlow and ActivateGlow toggle the effect through the
 * component's enabled state, which drives those same callbacks.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class GUIGlow : MonoBehaviour
{
    public static GUIGlow Me;

    public Material PostProcessMaterial;

    public int depth;

    public Camera MainCamera;

    public Camera BlurCamera;

    public RenderTexture mainRenderTexture;

    public RenderTexture blurRenderTexture;

    [Range(0f, 2f)]
    public float glowAmount = 1f;

    public int AA = 1;

    public RenderTextureFormat RTFormat1 = RenderTextureFormat.DefaultHDR;

    public RenderTextureFormat RTFormat2 = RenderTextureFormat.DefaultHDR;

    private void Awake()
    {
        // In edit mode the ownership check and Me are skipped, so the component stays on the
        // object while editing.
        if (Application.isPlaying)
        {
            if (GetComponentInParent<PhotonView>().isMine)
            {
                Me = this;
            }
            else
            {
                UnityEngine.Object.Destroy(base.gameObject);
            }
        }
    }

    private void OnEnable()
    {
        CreateRenderTextures();
    }

    public void RemoveGlow()
    {
        // Disabling runs OnDisable first, which detaches MainCamera from its texture, so it then
        // renders to the screen with depth-only clearing.
        base.enabled = false;
        MainCamera.clearFlags = CameraClearFlags.Depth;
        BlurCamera.enabled = false;
    }

    public void ActivateGlow()
    {
        BlurCamera.enabled = true;
        MainCamera.clearFlags = CameraClearFlags.Color;
        // Enabled last, so OnEnable recreates and attaches the textures after the blur camera is
        // back on.
        base.enabled = true;
    }

    private void CreateRenderTextures()
    {
        mainRenderTexture = new RenderTexture(Screen.width, Screen.height, depth, RTFormat1);
        MainCamera.targetTexture = mainRenderTexture;
        blurRenderTexture = new RenderTexture(Screen.width, Screen.height, depth, RTFormat2);
        BlurCamera.targetTexture = blurRenderTexture;
    }

    private void DestroyRenderTextures()
    {
        if (MainCamera != null)
        {
            MainCamera.targetTexture = null;
            UnityEngine.Object.DestroyImmediate(mainRenderTexture);
        }
        if (BlurCamera != null)
        {
            BlurCamera.targetTexture = null;
            UnityEngine.Object.DestroyImmediate(blurRenderTexture);
        }
    }

    private void OnDisable()
    {
        DestroyRenderTextures();
    }

    private void Update()
    {
        // Relies on OnEnable having created mainRenderTexture; only the width is compared.
        if (mainRenderTexture.width != Screen.width)
        {
            DestroyRenderTextures();
            CreateRenderTextures();
        }
    }

    protected void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (PostProcessMaterial == null)
        {
            return;
        }
        if (MainCamera == null || BlurCamera == null)
        {
            return;
        }
        if (mainRenderTexture == null || blurRenderTexture == null)
        {
            return;
        }
        PostProcessMaterial.SetFloat("_Strength", glowAmount);
        PostProcessMaterial.SetTexture("_BlurTex", blurRenderTexture);
        PostProcessMaterial.SetTexture("_GUITex", mainRenderTexture);
        Graphics.Blit(source, destination, PostProcessMaterial, 0);
    }
}

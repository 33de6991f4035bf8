/*
 * Image effect, also run in edit mode, that passes the camera image through a material from the
 * "Custom/ForceBackBuffer" shader, with sourceCamera's screen-sized offscreen render bound as
 * "_DistCamTex". OnRenderImage creates that texture lazily and rebuilds it on a width change;
 * without a material the image is copied unchanged. Disabling detaches and destroys a texture the
 * camera holds and destroys the material. Enabling recreates the material, and the next
 * OnRenderImage recreates the texture.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class ForceBackBuffer : MonoBehaviour
{
    public Shader blendBufferShader;

    public Camera sourceCamera;

    private RenderTexture distanceTexture;

    private Material blendBufferMaterial;

    public int depth = 24;

    public RenderTextureFormat RTFormat = RenderTextureFormat.DefaultHDR;

    private string ShaderName = "Custom/ForceBackBuffer";

    private void Start()
    {
        blendBufferShader = Shader.Find(ShaderName);
        if (blendBufferMaterial == null)
        {
            CreateMaterial();
        }
        if (sourceCamera != null)
        {
            ResetRenderTexture(createNew: true);
        }
        if (!SystemInfo.supportsImageEffects)
        {
            base.enabled = false;
        }
    }

    private void OnEnable()
    {
        if (sourceCamera != null)
        {
            ResetRenderTexture(createNew: true);
        }
        if (blendBufferMaterial == null)
        {
            CreateMaterial();
        }
    }

    private void OnDisable()
    {
        if (sourceCamera != null && sourceCamera.targetTexture != null)
        {
            ResetRenderTexture(createNew: false);
        }
        if ((bool)blendBufferMaterial)
        {
            UnityEngine.Object.DestroyImmediate(blendBufferMaterial);
        }
    }

    private void CreateMaterial()
    {
        blendBufferMaterial = new Material(blendBufferShader);
        // HideAndDontSave keeps this runtime material out of the hierarchy and from being saved
        // with the scene in edit mode.
        blendBufferMaterial.hideFlags = HideFlags.HideAndDontSave;
    }

    private void ResetRenderTexture(bool createNew)
    {
        // Acts only when the camera already has a target, so the first texture comes from
        // OnRenderImage rather than from Start or OnEnable.
        if (sourceCamera.targetTexture != null)
        {
            sourceCamera.targetTexture = null;
            UnityEngine.Object.DestroyImmediate(distanceTexture);
            if (createNew)
            {
                CreateRenderTexture();
            }
        }
    }

    private void CreateRenderTexture()
    {
        distanceTexture = new RenderTexture(Screen.width, Screen.height, depth, RTFormat);
        sourceCamera.targetTexture = distanceTexture;
    }

    private void Update()
    {
    }

    [ImageEffectOpaque]
    protected void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (distanceTexture == null)
        {
            CreateRenderTexture();
        }
        // Only the width is compared, so a height-only change keeps the current texture.
        if (distanceTexture.width != Screen.width)
        {
            ResetRenderTexture(createNew: true);
        }
        if (blendBufferMaterial != null)
        {
            blendBufferMaterial.SetTexture("_DistCamTex", distanceTexture);
            Graphics.Blit(source, destination, blendBufferMaterial);
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }
}

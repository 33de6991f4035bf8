/*
 * Image effect that makes the camera produce a depth texture and renders the image through a
 * material built from depthShader. It passes strength, contrast, colours, line width, five depth
 * values and an overlay texture. If the shader or depth support is missing, the image is copied
 * unchanged.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    [ExecuteInEditMode]
    public class DepthTexture : PostEffectsBase
    {
        public Shader depthShader;

        public Texture2D overlayTexture;

        public Color color = Color.white;

        public Color lineColor = Color.white;

        public float strength = 1f;

        public float contrast = 3f;

        public float lineWidth = 0.05f;

        public float[] depth = new float[5];

        private Material depthMaterial;

        public override bool CheckResources()
        {
            // These PostEffectsBase helpers set isSupported and reuse depthMaterial while it still
            // matches the shader; ReportAutoDisable reports the effect turning itself off.
            CheckSupport(needDepth: true);
            depthMaterial = CheckShaderAndCreateMaterial(depthShader, depthMaterial);
            SetCameraFlag();
            if (!isSupported)
            {
                ReportAutoDisable();
            }
            return isSupported;
        }

        private void SetCameraFlag()
        {
            // OR-ing keeps any other depth texture modes already requested on the camera.
            GetComponent<Camera>().depthTextureMode |= DepthTextureMode.Depth;
        }

        private void OnEnable()
        {
            SetCameraFlag();
        }

        [ImageEffectOpaque]
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (!CheckResources())
            {
                Graphics.Blit(source, destination);
                return;
            }
            depthMaterial.SetFloat("_Strength", strength);
            depthMaterial.SetFloat("_Contrast", contrast);
            depthMaterial.SetVector("_Color", color);
            depthMaterial.SetVector("_LineColor", lineColor);
            depthMaterial.SetFloat("_LineWidth", lineWidth);
            // depth must hold at least five entries, with index 0 feeding "_Depth1" through index
            // 4 feeding "_Depth5".
            depthMaterial.SetFloat("_Depth1", depth[0]);
            depthMaterial.SetFloat("_Depth2", depth[1]);
            depthMaterial.SetFloat("_Depth3", depth[2]);
            depthMaterial.SetFloat("_Depth4", depth[3]);
            depthMaterial.SetFloat("_Depth5", depth[4]);
            depthMaterial.SetTexture("_OverlayTex", overlayTexture);
            Graphics.Blit(source, destination, depthMaterial);
        }
    }
}

/*
 * Feeds the compositor's background render texture to a scope material as "_MainTex".
 */
using UnityEngine;

public class GunScope : MonoBehaviour
{
    public Material material;

    public RenderTexture worldCamRT;

    private void OnEnable()
    {
        if (CameraCompositor.Me != null)
        {
            worldCamRT = CameraCompositor.Me.backgroundRenderTexture;
        }
        if (material != null)
        {
            material.SetTexture("_MainTex", worldCamRT);
        }
    }

    private void Update()
    {
        // A destroyed texture compares equal to null, so after the compositor rebuilds its
        // textures this picks up the new one.
        if (worldCamRT == null)
        {
            worldCamRT = CameraCompositor.Me.backgroundRenderTexture;
            if (worldCamRT != null && material != null)
            {
                material.SetTexture("_MainTex", worldCamRT);
            }
        }
    }
}

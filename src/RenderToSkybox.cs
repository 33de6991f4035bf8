using UnityEngine;

/// <summary>
/// Render to skybox.
/// This setup is pretty nifty. I needed one of these at the time for rendering planets
/// to high-detail and taking a cubemap of it in that high-detail to use as the atmosphere in the atmosphere shader.
/// Otherwise the detail would be lost when the camera would look up into space.
/// </summary>
[RequireComponent (typeof (Camera))]
public class RenderToSkybox : MonoBehaviour {

    public PhotonView photonView;
    public Shader shader;
    public Camera cam;
    public int depth;
    public RenderTexture rt;
    public Material material;
    public RenderTextureFormat RTFormat = RenderTextureFormat.DefaultHDR;
    private bool createdRT;


    void OnEnable()
    {
        if (rt == null)
        {
            // A texture is created only when none is assigned and the view is local or absent.
            // Remote instances without an rt leave the material unchanged.
            if (photonView == null || photonView.isMine)
            {
                CreateRenderTexture();
            }
        }

        ApplyRenderTextureToMaterial();
    }

    /// <summary>
    /// Creates the render texture.
    /// </summary>
    void CreateRenderTexture()
    {
        // The size is taken from the screen when the texture is created and is not changed later.
        rt = new RenderTexture(Screen.width, Screen.height, depth, RTFormat);
        createdRT = true;
        cam.targetTexture = rt;
    }

    void OnDestroy()
    {
        if (createdRT && rt != null)
        {
            if (cam != null && cam.targetTexture == rt)
            {
                cam.targetTexture = null;
            }
            rt.Release();
            Destroy(rt);
            rt = null;
        }
    }

    /// <summary>
    /// Applies the render texture to material.
    /// </summary>
    void ApplyRenderTextureToMaterial()
    {
        if (material != null && rt != null)
        {
            material.SetTexture("_MainTex", rt);
        }
    }
}

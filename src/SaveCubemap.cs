using UnityEngine;

/// <summary>
/// A pretty straightforward rendering of the sky cubemap for the stations.
/// </summary>
public class SaveCubemap : MonoBehaviour {

    //variables
    public Camera renderCamera;
    public Cubemap cubemap;

    public GameObject sky;

    public void RenderCubemap()
    {
        //resize sky
        if (sky) {
            // The sky gets a fixed scale of 0.36, which stays set after the render.
            sky.transform.localScale = Vector3.one * 0.36f;
            sky.SetActive(true);
        }

        //activate object
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        //render over 1 frame
        renderCamera.RenderToCubemap(cubemap);

        print("Render Cubemap" + cubemap.name);

        //deactivate object
        gameObject.SetActive(false);

        //deactivate sky
        if (sky)
            sky.SetActive(false);
    }

}

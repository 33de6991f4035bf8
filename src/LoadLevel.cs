using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;
using UnityEngine.SceneManagement;

public class LoadLevel : MonoBehaviour
{
    public Slider Slider_Loading;
    public string LevelDestination;
    public GameObject FadeObj;
    public bool isFirstLevel = false;
    public Text Text_Debug;
    private AsyncOperation async;

    public static string LevelToLoad = "Game";

    /// <summary>
    /// Only the first scene applies the saved resolution; the FullScreen key stands for all three
    /// saved values. Without it the screen uses 1280x720 windowed.
    /// </summary>
    public void Awake()
    {
        if (isFirstLevel)
        {
            if (PlayerPrefs.HasKey("FullScreen"))
            {
                Screen.SetResolution(PlayerPrefs.GetInt("ScreenResWidth"), PlayerPrefs.GetInt("ScreenResHeight"), (PlayerPrefs.GetInt("FullScreen") == 1) ? true : false);
                Text_Debug.text = string.Empty + PlayerPrefs.GetInt("ScreenResWidth") + " " + PlayerPrefs.GetInt("ScreenResHeight") + " " + PlayerPrefs.GetInt("FullScreen");
            }
            else
            {
                Screen.SetResolution(1280, 720, false);
            }
        }
    }

    public void Start()
    {
        // Recenter at the beginning of the scene
        if (VRSettings.enabled)
            InputTracking.Recenter();

        StartCoroutine(LoadNewLevel());
    }

	/// <summary>
	/// A destination set in the Inspector wins over the static LevelToLoad.
	/// </summary>
	public IEnumerator LoadNewLevel ()
    {
        // Check for destination
        if (LevelDestination != string.Empty)
            async = SceneManager.LoadSceneAsync(LevelDestination);
        // Load the level is not loaded from another class
        else
            async = SceneManager.LoadSceneAsync(LevelToLoad);

        // Donot allow for the scene to activate all at once
        async.allowSceneActivation = false;

        // While Game is loading - Move the slider to indicate the progress and take it from there
        while (!async.isDone)
        {
            // 0.9f is the point where the level is ready
            Slider_Loading.value = async.progress + 0.1f;

            // Progress stops at 0.9 while activation is held, so without this break isDone would
            // never turn true.
            if (async.progress >= 0.9f)
                break;

            yield return null;
        }

        // Allow scene to Activate on next update
        async.allowSceneActivation = true;
	}
}

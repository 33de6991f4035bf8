/*
 * Drives a full-screen GUI overlay: a background image and location texts faded with
 * CrossFadeAlpha, plus a retry panel. Awake registers the static Me instance and makes everything
 * transparent, and a Dismiss call made before that is held in a static flag that Start consumes.
 * DismissLocationInfo reveals planet, orbit and day lines in turn, fades to an opaque background
 * and calls God.Me.CompleteCinematic, while isDismissingLocationInfo keeps any pending
 * TurnOffCamera from switching the camera off. LoadLevelAtCrashsite leaves the room, and a later
 * lobby or left-room callback starts LoadNewLevel, which loads the chosen scene asynchronously.
 */
using OsirisNewDawn.Core;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Narator : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; Dismiss checks it to decide whether to act now or defer to Start.
	/// </summary>
	public static Narator Me = null;

	public Camera guiCamera;
	public Text textAnnouncement;

	public GameObject LocationInfoPanel;
	public GameObject RetryPanel;

	public Image image_BG;

	public Text textZone;
	public Text textPlanet;
	public Text textDetail;
	public Text textPlayerDay;

	/// <summary>
	/// Seconds used by FadeIn, FadeOut and the closing fade of DismissLocationInfo.
	/// </summary>
	public float fadeDuration = 2;

	/// <summary>
	/// Set by LoadLevelAtCrashsite so OnJoinedLobby or OnLeftRoom knows to start LoadNewLevel;
	/// nothing here resets it.
	/// </summary>
	private bool loadCrashsiteOnLeaveRoom { get; set; }

	/// <summary>
	/// True only while DismissLocationInfo runs, so TurnOffCamera leaves the camera on during that
	/// sequence.
	/// </summary>
	private bool isDismissingLocationInfo { get; set; }
	/// <summary>
	/// Static so that a Dismiss made while no instance exists survives until Start.
	/// </summary>
	private static bool dismissOnStart { get; set; }

	public static void Dismiss ()
	{
		if (Narator.Me != null) {
			Narator.Me.DismissNarator ();
		} else {
			Narator.dismissOnStart = true;
		}
	}

	void Awake ()
	{
		Narator.Me = this;

		guiCamera.enabled = true;
		this.RetryPanel.SetActive (false);
		this.LocationInfoPanel.SetActive (true);

		image_BG.gameObject.SetActive (true);
		// A duration of 0 applies the alpha at once, so the overlay starts fully transparent.
		image_BG.CrossFadeAlpha (0, 0, true);

		textZone.CrossFadeAlpha (0, 0, true);
		textPlanet.CrossFadeAlpha (0, 0, true);
		textDetail.CrossFadeAlpha (0, 0, true);
		textPlayerDay.CrossFadeAlpha (0, 0, true);
	}

	// Use this for initialization
	void Start ()
	{
		if (Narator.dismissOnStart) {
			// Cleared before use so a deferred dismiss fires only once.
			Narator.dismissOnStart = false;
			this.DismissNarator ();
		}

		if (Messenger.use != null) {
			Messenger.use.Listen ("gameplay", this);
		}
	}

	public void DismissNarator ()
	{
		this.Invoke ("FadeIn", 1f);
	}

	public void Announce (String announcement)
	{
		this.textAnnouncement.text = announcement;
	}

	void _PlayerSpawned ()
	{
		this.Invoke ("FadeIn", 1f);
	}

	public void DisplayZoneInfo (String zoneName)
	{
		this.guiCamera.enabled = true;
		textZone.text = zoneName;
		textZone.CrossFadeAlpha (1, 2f, true);
		// The string form of StartCoroutine passes 6 as the duration: the zone name fades in over
		// 2 s and starts fading out 6 s after this call.
		StartCoroutine ("FadeOutText", 6f);
	}

	public void BringIn ()
	{	
		print ("BringIn");

	}

	public void FadeIn ()
	{
		this.image_BG.CrossFadeAlpha (0, fadeDuration, true);
		// The camera turns off once the background has finished fading, unless DismissLocationInfo
		// is running.
		StartCoroutine ("TurnOffCamera", fadeDuration);
	}

	public void FadeOut ()
	{
		this.image_BG.CrossFadeAlpha (1, fadeDuration, true);
	}

	public IEnumerator FadeOutText (float duration)
	{
		print ("FadeOutText");
		yield return new WaitForSeconds (duration);

		//its time to make the planet info disappear
		textZone.CrossFadeAlpha (0, 1f, true);
		textPlanet.CrossFadeAlpha (0, 1f, true);
		textDetail.CrossFadeAlpha (0, 1f, true);
		textPlayerDay.CrossFadeAlpha (0, 1f, true);
		StartCoroutine ("TurnOffCamera", 1f);
	}

	public IEnumerator TurnOffCamera (float duration)
	{
		print ("TurnOffCamera");

		yield return new WaitForSeconds (duration);
		
		// Prevents a fade started elsewhere from hiding the GUI mid-sequence.
		if (!isDismissingLocationInfo) {
			guiCamera.enabled = false;
		}
	}

	public void ActivateGUICamera (bool value)
	{
		this.guiCamera.enabled = value;
	}

	public void BringInRetry ()
	{
		gameObject.SetActive (true);
		guiCamera.enabled = true;
		this.RetryPanel.SetActive (true);
		// Unlocks and shows the cursor so the retry buttons can be clicked.
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
	}

	public void QuitToMain ()
	{
		print ("QuitToMain");
		RetryPanel.SetActive (false);
		this.Invoke ("ReturnToMainMenu", 0.25f);
	}

	private void ReturnToMainMenu ()
	{
		MultiplayerController.Me.ReturnToMainMenu ();
	}

	public void RespawnPlayer ()
	{
		print ("RespawnPlayer");
		RetryPanel.SetActive (false);
		this.image_BG.gameObject.SetActive (true);
		// Instantly opaque background hides the scene while the respawn runs 0.25 s later.
		this.image_BG.CrossFadeAlpha (1, 0, true);
		this.Invoke ("SpawnNewPlayer", 0.25f);
	}

	private void SpawnNewPlayer ()
	{
		God.Me.RespawnPlayer ();
	}

	/// <summary>
	/// With the default fadeDuration of 2, CompleteCinematic runs about 1 + 1 + 1.6 + 2 + 2 = 7.6 s
	/// after start.
	/// </summary>
	public IEnumerator DismissLocationInfo ()
	{
		this.isDismissingLocationInfo = true;
	
		yield return new WaitForSeconds (1f);

		this.textPlanet.text = World.CurrentWorld.celestialBodyName;
		this.textPlanet.CrossFadeAlpha (1, 0.5f, true);

		yield return new WaitForSeconds (1f);

		this.textDetail.text = World.CurrentWorld.celestialBodyOrbit;
		this.textDetail.CrossFadeAlpha (1, 0.5f, true);

		yield return new WaitForSeconds (1.6f);

		switch (MainMenu.CurrentGameMode) {
		case GameMode.ONLINE_COLONYDEFENSE:
			this.textPlayerDay.text = "Showdown";
			break;
		default:
			// D2 pads to two digits: daysSurvived 4 shows "Day 05".
			this.textPlayerDay.text = "Day " + (UserStats.PlayerAvatar.profile.daysSurvived + 1).ToString ("D2");
			break;
		}

		this.textPlayerDay.CrossFadeAlpha (1, 0.5f, true);

		yield return new WaitForSeconds (2f);

		this.textPlanet.CrossFadeAlpha (0, fadeDuration, true);
		this.textDetail.CrossFadeAlpha (0, fadeDuration, true);
		this.textPlayerDay.CrossFadeAlpha (0, fadeDuration, true);
		this.image_BG.CrossFadeAlpha (1, fadeDuration, true);

		yield return new WaitForSeconds (fadeDuration);

		God.Me.CompleteCinematic ();

		// In colony defense mode the GUI camera stays enabled after the cinematic.
		if (MainMenu.CurrentGameMode != GameMode.ONLINE_COLONYDEFENSE) {
			this.guiCamera.enabled = false;
		}

		this.isDismissingLocationInfo = false;
	}

	public void LoadLevelAtCrashsite ()
	{
		print ("Load Level At Crashsite");
		this.loadCrashsiteOnLeaveRoom = true;
		MultiplayerController.Me.LeaveRoom ();
	}

	public void OnJoinedLobby ()
	{
		if (this.loadCrashsiteOnLeaveRoom) {
			this.StartCoroutine ("LoadNewLevel");
		}
	}

	public void OnLeftRoom ()
	{
		// In offline mode loading starts on leaving the room; otherwise it waits for
		// OnJoinedLobby.
		if (PhotonNetwork.offlineMode && this.loadCrashsiteOnLeaveRoom) {
			this.StartCoroutine ("LoadNewLevel");
		}
	}

	IEnumerator LoadNewLevel ()
	{
		yield return new WaitForSeconds (0.2f);
		if (String.IsNullOrEmpty (MainMenu.SceneToLoad)) {
			MainMenu.SceneToLoad = "Proteus2";
		}
		// With universe "Server1" and scene "Proteus2" the room name is "Server1_Proteus2", the
		// form NetworkRoomButton matches against.
		MultiplayerController.Me.roomToJoin = MultiplayerController.Me.universe + "_" + MainMenu.SceneToLoad;

		print ("Joining Level: " + MainMenu.SceneToLoad);
	
		AsyncOperation async = SceneManager.LoadSceneAsync (MainMenu.SceneToLoad);
		// With activation disallowed, Unity holds progress at 0.9 and isDone stays false, so the
		// loop breaks on the progress check.
		async.allowSceneActivation = false;

		while (!async.isDone) {
			//we stop short so we can control the fade
			if (async.progress >= 0.9f) {
				break;
			}
			yield return null;
		}

		print ("Load Finished");

		
		async.allowSceneActivation = true;
	}
}

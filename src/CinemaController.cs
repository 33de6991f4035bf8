/*
 * Runs the camera and music before spawn and after death: one instance, stored in Me, keeps a
 * camera rig and audio listener on until the player spawns or Dismiss is called, and moves that
 * rig with iTween for an opening shot and a death shot. Music comes in layers (surface, cave,
 * space, combat, suspense, suffering, death), and each state method fades out the layers that
 * compete before starting its own. Time-of-day events play one-shot sounds.
 * currentlyPlayingSoundtrack picks the entry of soundtrackSurface that every music path shares.
 */
using SRNetworking;
using UnityEngine;
using UnityEngine.Audio;

public class CinemaController : MonoBehaviour {

	/// <summary>
	/// Set in Awake; Dismiss checks it to decide whether to act now or defer the request.
	/// </summary>
	public static CinemaController Me;

	public AudioMixer masterMixer;
	public AudioMixerSnapshot mixerSnapShotCinematic;
	public AudioMixerSnapshot mixerSnapShotDefault;

	[Header ("Camera")]
	public GameObject cameraRig;

	public AudioListener listener;

	public GameObject spaceCamera;

	public CameraFilterPack_TV_WideScreenHorizontal WideScreen;
	
	[Header ("Soundtrack")]	
	public AudioSource[] soundtrackPlanet;
	public SoundtrackHelper[] soundtrackSurface; //Array of surface selections of music
	public SoundtrackHelper soundtrackCave;
	public SoundtrackHelper soundtrackCombat;
	public SoundtrackHelper soundtrackSuspense;
	public SoundtrackHelper soundtrackSpace;
	public SoundtrackHelper soundtrackSuffering;
	public SoundtrackHelper soundtrackDeath;

	[Header ("Events")]	
	public AudioSource sunrise; //Plays at Sunrise
	public AudioSource sunset; //Plays at dusk
	public AudioSource newDay; //Plays at midnight

	public AudioSource death; //Plays when a player dies
	/// <summary>
	/// Index into soundtrackSurface. Only _WeatherChange changes it, copying msg.type, so weather
	/// types must be valid indices of that array.
	/// </summary>
	public int currentlyPlayingSoundtrack = 0;
	
	public bool isInSpectatorMode {get; private set;}

	/// <summary>
	/// These three are set together by KilledByWorm and read once by StartDeathSequences, which
	/// clears isWormKill.
	/// </summary>
	bool isWormKill { get; set; }
	Vector3 wormStartPosition { get; set; }
	Vector3 wormEndPosition { get; set; }
	/// <summary>
	/// Static so Dismiss can record a request before any instance exists; Start acts on it and then
	/// clears it.
	/// </summary>
	static bool dismissOnStart {get; set;}


	void Awake(){
		Me=this;
		// A zero-second transition switches the mixer to the cinematic snapshot at once.
		mixerSnapShotCinematic.TransitionTo(0f); 
		listener.enabled = true;
		cameraRig.SetActive(true);
	}

	void Start(){
		// ForceNoPlayer keeps the rig on even when a dismiss was deferred. The flag is cleared on
		// both paths, so a later instance does not inherit it.
		if(God.Me!=null && God.Me.ForceNoPlayer){
			cameraRig.SetActive(true);
		}else if(dismissOnStart){
			DismissCinemaController();
		}
		dismissOnStart = false;

		// These static event subscriptions are removed in OnDestroy; without that, the events
		// would keep calling a destroyed instance.
		TOD_Time.OnDay += OnDay;
		TOD_Time.OnSunrise += OnSunrise;
		TOD_Time.OnSunset += OnSunset;

		if(Messenger.use!=null){
			Messenger.use.Listen("gameplay", this);
		}
	}

	public static void Dismiss(){
		if(Me!=null){
			Me.DismissCinemaController();
		}else{
			dismissOnStart = true;
		}
	}

	public void DismissCinemaController(){
		cameraRig.SetActive(false);
		listener.enabled = false;
	}

	void OnDestroy(){
		TOD_Time.OnDay -= OnDay;
		TOD_Time.OnSunrise -= OnSunrise;
		TOD_Time.OnSunset -= OnSunset;
	}

	/// <summary>
	/// Turns off the cinematic camera and listener, then starts music for the location.
	/// </summary>
	void _PlayerSpawned(){
		iTween.Stop();
		listener.enabled = false;
		cameraRig.SetActive(false);

		print ("---CINEMATIC MANAGER - PLAYER SPAWNED "+currentlyPlayingSoundtrack);

		// Only Planet, Space and CAVE start music; other location types get none. Planet music
		// starts only if the current surface track is not already playing, while space and cave
		// tracks always restart.
		switch (Player.LocationType) {
		case LocationType.Planet:
			if(soundtrackSurface[currentlyPlayingSoundtrack].GetComponent<AudioSource>().isPlaying==false){
				soundtrackSurface[currentlyPlayingSoundtrack].PlayRandomSoundtrack(2, 5);
			}
			break;
		case LocationType.Space:
			soundtrackSpace.PlayRandomSoundtrack(2, 5);
			break;
		case LocationType.CAVE:
			soundtrackCave.PlayRandomSoundtrack(2, 5);
			break;
		}
	}

	public void OnDay(){
		print("---CINEMATIC MANAGER - NEW DAY---");
		newDay.Play();
	}

	public void OnSunrise(){
		print("---CINEMATIC MANAGER - SUNRISE---");
		sunrise.Play();
	}

	public void OnSunset(){
		print("---CINEMATIC MANAGER - SUNSET---");
		sunset.Play();
	}

	public void CombatStart(){
		print("---CINEMATIC MANAGER - COMBAT START---");

		if(soundtrackSurface[currentlyPlayingSoundtrack].GetComponent<AudioSource>().isPlaying==true){
			soundtrackSurface[currentlyPlayingSoundtrack].FadeOutSoundtrack(2);
		}

		if(soundtrackSuffering.GetComponent<AudioSource>().isPlaying==true){
			soundtrackSuffering.FadeOutSoundtrack(2);
		}

		if(soundtrackSuspense.GetComponent<AudioSource>().isPlaying==true){
			soundtrackSuspense.FadeOutSoundtrack(1, false);
		}

		soundtrackCombat.PlayRandomSoundtrack(0, 0);
	}

	public void SuspenseStart(){
		print("---CINEMATIC MANAGER - SUSPENSE START---");

		if(soundtrackSurface[currentlyPlayingSoundtrack].GetComponent<AudioSource>().isPlaying==true){
			soundtrackSurface[currentlyPlayingSoundtrack].FadeOutSoundtrack(2);	
		}

		if(soundtrackSuffering.GetComponent<AudioSource>().isPlaying==true){
			soundtrackSuffering.FadeOutSoundtrack(2);
		}

		if(soundtrackCombat.GetComponent<AudioSource>().isPlaying==true){
			soundtrackCombat.FadeOutSoundtrack(1, false);
		}

		soundtrackSuspense.PlayRandomSoundtrack(0, 0);
	}

	public void NormalStart(){
		print("---CINEMATIC MANAGER - NORMAL START---");

		if(soundtrackCombat.GetComponent<AudioSource>().isPlaying==true){
			soundtrackCombat.FadeOutSoundtrack(1, false);
		}

		if(soundtrackSuspense.GetComponent<AudioSource>().isPlaying==true){
			soundtrackSuspense.FadeOutSoundtrack(1, false);
		}

		// Returning to normal picks the suffering layer if the player is still suffering, and the
		// surface track otherwise.
		if(PlayerHealth.Me.IsSuffering()){
			soundtrackSuffering.PlayRandomSoundtrack(2, 2);
		}else{
			soundtrackSurface[currentlyPlayingSoundtrack].PlayRandomSoundtrack(2, 5);
		}
	}

	public void SufferingStart(){
		print("---CINEMATIC MANAGER - SUFFERING START---");

		// Combat music takes priority: suffering does not start while combat is playing.
		if(soundtrackCombat.GetComponent<AudioSource>().isPlaying==true){
			return;
		}

		if(soundtrackSurface[currentlyPlayingSoundtrack].GetComponent<AudioSource>().isPlaying==true){
			soundtrackSurface[currentlyPlayingSoundtrack].FadeOutSoundtrack(2);	
		}

		soundtrackSuffering.PlayRandomSoundtrack(0, 2);
	}

	public void SufferingEnd(){
		print("---CINEMATIC MANAGER - SUFFERING END---");

		// Fades suffering without checking whether it plays, then resumes the current surface
		// track.
		soundtrackSuffering.FadeOutSoundtrack(5, false);

		soundtrackSurface[currentlyPlayingSoundtrack].PlayRandomSoundtrack(0, 5);
	}

	public void PlayCinematic(Vector3 position, Quaternion rotation, float duration, float delay) {

		spaceCamera.SetActive(true);

		// Colony defense uses the rotated shot; other modes use the establishing shot unless the
		// player enters in a pod.
		switch(MainMenu.CurrentGameMode){
		case GameMode.ONLINE_COLONYDEFENSE:
				StartColonyDefenseShot(position, rotation, duration, delay);
			break;
		default:
			if (God.Me.enterInPod) {
				// Can't do a establishing shot when they start on an entry vehicle, just skip
				God.Me.CompleteCinematic ();
			} else {
				StartEstablishingShot(position, duration, delay);
			}
			break;
		}
	}

	void StartColonyDefenseShot(Vector3 position, Quaternion rotation, float duration, float delay) {

			soundtrackPlanet[0].Play();
			// The camera is raised 10 to 20 units and pulled back 10 to 20 units along the given
			// rotation, then drifts another 10 units back over the duration.
			position += new Vector3(0, Random.Range(10f, 20f), 0f);
			transform.position = position;
			transform.rotation = rotation;
			transform.position -= transform.forward * Random.Range(10f, 20f);

			iTween.MoveTo(gameObject, iTween.Hash("position", 
						transform.position - transform.forward * 10 , "time", duration, "delay", delay, "easetype", "easeInOutSine"));
	
			Narator.Me.Invoke("FadeIn", 0.4f);
			Narator.Me.StartCoroutine("DismissLocationInfo");
	}

	void StartEstablishingShot(Vector3 spawnPosition, float duration, float delay) {

		soundtrackPlanet[0].Play();

		// Raised 10 to 50 units, turned toward the "Sun" object with pitch and roll zeroed and yaw
		// offset by -50 to -25 degrees, then backed off 100 to 200 units. A GameObject named "Sun"
		// must exist, or the .transform access throws.
		spawnPosition = spawnPosition + (Vector3.up * Random.Range (10f, 50f));
		transform.position = spawnPosition;
		
		Transform target = GameObject.Find ("Sun").transform;
		transform.LookAt (target);
		transform.localEulerAngles = new Vector3 (0f, transform.localEulerAngles.y+ Random.Range (-50f, -25f), 0f);
		transform.position -= transform.forward * Random.Range(100f, 200f);
		
		RaycastHit hit;

		// Casting down from 20 units above snaps the camera to the ground plus 10 to 50 units;
		// with no hit, the position stays unsnapped.
		if(Physics.Raycast(transform.position+(Vector3.up*20),-Vector3.up,out hit)){
			transform.position = hit.point+(Vector3.up*Random.Range(10f,50f));
		}

		// The end point lies within 10 units of the start and is snapped to the ground the same
		// way.
		Vector3 destination = transform.position+Random.onUnitSphere*10;
		if(Physics.Raycast(destination+(Vector3.up*20),-Vector3.up,out hit)){
			destination = hit.point+(Vector3.up*Random.Range(10f,50f));
		}
		
		iTween.MoveTo(gameObject, iTween.Hash("position", 
						destination, "time", duration, "delay", delay, "easetype", "easeInOutSine"));

		Narator.Me.Invoke("FadeIn", 0.4f);
		Narator.Me.StartCoroutine("DismissLocationInfo");
	}

	/// <summary>
	/// Must be called before StartDeathSequences for the worm shot to be used.
	/// </summary>
	public void KilledByWorm(Vector3 wormStartPosition, Vector3 wormEndPosition ) {
		isWormKill = true;
		this.wormStartPosition = wormStartPosition;
		this.wormEndPosition = wormEndPosition;
	}

	public void StartDeathSequences(){

		// Turns the rig and listener back on after _PlayerSpawned turned them off.
		gameObject.SetActive(true);
		cameraRig.SetActive(true);
		listener.enabled = true;

		if(soundtrackSurface[currentlyPlayingSoundtrack].GetComponent<AudioSource>().isPlaying==true){
			soundtrackSurface[currentlyPlayingSoundtrack].FadeOutSoundtrack(0.5f, false);
		}

		if(soundtrackCombat.GetComponent<AudioSource>().isPlaying==true){
			soundtrackCombat.FadeOutSoundtrack(0.5f, false);
		}

		death.Play();
		soundtrackDeath.PlayRandomSoundtrack(0.5f, 0f);

		// Colony defense hands control to a SpectatorCameraController on the same GameObject and
		// disables this component instead of running a death shot.
		if (MainMenu.CurrentGameMode == GameMode.ONLINE_COLONYDEFENSE) {
			isInSpectatorMode = true;
			base.enabled = false;
			SpectatorCameraController cameraController = GetComponent<SpectatorCameraController>();
			cameraController.enabled = true;
			cameraController.Activate(Player.Transform, 10);
			Narator.Me.ActivateGUICamera(true);

		} else {
			if (isWormKill) {
				isWormKill = false;				

				// The camera sits 150 units out from a point 80% along the worm path, in the path
				// direction turned 35 degrees toward horizontal sideways, 40 units up. It faces
				// back toward that point, tilted down, and drifts 50 units farther out over 20
				// seconds.
				Vector3 direction = Vector3.Normalize(wormEndPosition - wormStartPosition);
				Vector3 cross = Vector3.Cross(Vector3.up, direction);
				Vector3 target = Vector3.Lerp(wormStartPosition, wormEndPosition, 0.8f);
				Vector3 up = -Vector3.RotateTowards(direction, cross, 35f * Mathf.Deg2Rad, 0f);
				transform.position = target - (up * 150f) + (Vector3.up * 40f);
				transform.forward = up - Vector3.up * 0.2f;
				
				iTween.MoveTo(gameObject, iTween.Hash("position", transform.position - (up * 50), "time", 20f, "delay", 2d,
									"easetype", "easeInOutSine"));
			} else {
				// Other deaths put the camera 8 to 10 units above the player, looking down; it
				// rises 10 units and rolls slightly.
				Vector3 lookAtOrigin = Player.Transform.position + Vector3.up * Random.Range(8f,10f);
				transform.position = lookAtOrigin;
				transform.LookAt(Player.Transform);
				iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + new Vector3(0,10,0), "time", 20f, "delay", 2d,
									"easetype", "easeInOutSine"));
				iTween.RotateBy(gameObject, iTween.Hash("amount", Vector3.forward * Vector2Extensions.RandomFromRange(new Vector2(0.02f, 0.125f), true), "time", 20f, "delay", 2d,
									"easetype", "easeInOutSine"));
			}
			
			// The letterbox size eases from 0.8 to 0.5 over 2 seconds through UpdateLetterBox.
			iTween.ValueTo(gameObject, iTween.Hash("from", 0.8f, "to", 0.5f, "time", 2f,  "easetype", "easeOutSine", "onupdate", "UpdateLetterBox"));
			
			// Retry appears at 10 seconds and the fade-out starts at 18, before the 2-second delay
			// plus 20-second moves end.
			Narator.Me.Invoke ("FadeOut", 18f);
			Narator.Me.Invoke ("BringInRetry", 10f);
		}
	}

	public void UpdateLetterBox(float value) {
		WideScreen.Size = value;
	}

	public void _WeatherChange( MessageWeatherChange msg  ){
		// Weather music applies only when both the player and the world are on a planet.
		if(Player.LocationType!=LocationType.Planet || World.CurrentWorld.locationType!=LocationType.Planet){
			return;
		}

		print ("---CINEMATIC MANAGER - WEATHER CHANGE "+msg.type);
		
		// Weather changes never interrupt the suffering, combat or suspense layers.
		if(soundtrackSuffering.GetComponent<AudioSource>().isPlaying==true || soundtrackCombat.GetComponent<AudioSource>().isPlaying==true || 
		   soundtrackSuspense.GetComponent<AudioSource>().isPlaying==true){
			return;
		}

		// Switching takes two calls. With track 0 playing and type 1 arriving, the first call only
		// fades track 0 and keeps the index at 0. A later type-1 call, once track 0 has stopped,
		// plays track 1 and sets the index to 1. A matching type while that track plays falls to
		// the else branch and restarts the track.
		if(soundtrackSurface[currentlyPlayingSoundtrack].GetComponent<AudioSource>().isPlaying==true && msg.type!=currentlyPlayingSoundtrack){
			soundtrackSurface[currentlyPlayingSoundtrack].FadeOutSoundtrack(10, false);
		}else{
			soundtrackSurface[msg.type].PlayRandomSoundtrack(10, 5);
			currentlyPlayingSoundtrack = msg.type;
		}
	}

}

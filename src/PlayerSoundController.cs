/*
 * Plays the local player's audio: footsteps picked by surface tag and sprint state, breathing
 * picked by vital state, random voice emotes, UI clicks, and a heartbeat whose volume eases toward
 * a target set from outside. Each frame it also scans for nearby creatures and moves a three-state
 * soundtrack mode between normal, suspense and combat, calling CinemaController.Me on each change.
 * It also sets the mixer's indoor and outdoor levels from whether the player is in a pressurized
 * structure. Public calls switch the mixer snapshots for helmet, default, vehicle and menu. Only
 * the instance owned by the local PhotonView stays enabled and is published as Me.
 */
using UnityEngine;
using UnityEngine.Audio;


public class PlayerSoundController : MonoBehaviour
{

    /// <summary>
    /// Set in Awake only by the instance whose PhotonView is owned locally; remote copies never
    /// assign it.
    /// </summary>
    public static PlayerSoundController Me;

    public enum SoundtrackMode
    {
        NORMAL,
        SUSPENSE,
        COMBAT
    };
    /// <summary>
    /// Current soundtrack state. UpdateTestSorroundings changes it when the engaged-creature result
    /// (0, 1 or 2) names a different mode, and then calls the matching CinemaController start
    /// method.
    /// </summary>
    public SoundtrackMode soundtrackMode;

    #region AudioSources

    public AudioSource playerMouth;

    [Header("Mixer")]
    public AudioMixer masterMixer;
    public AudioMixerSnapshot mixerSnapShotDefault;
    public AudioMixerSnapshot mixerSnapShotHelmet;
    public AudioMixerSnapshot mixerSnapShotVehicle;
    public AudioMixerSnapshot mixerSnapShotMenu;

    public PlayerControl playerControl;
    public PlayerHealth playerHealth;

    [Header("Soundtrack")]
    public float checkForCreaturesRate = 2.0f;
    public float checkRadius = 200.0f;
    /// <summary>
    /// Only colliders on these layers within checkRadius of this transform are checked for a
    /// LandCreatureBrain.
    /// </summary>
    public LayerMask creatureLayerMask;
    private float m_nextCheckForEngagedCreatures = 0.0f;

    #region UI
    [Header("UI")]
    public AudioSource soundButton;
    public AudioSource soundPickUp;
    #endregion

    #region Footsteps
    [Header("Footstep")]
    public AudioSource footstepLeft;
    public AudioSource footstepRight;

    public AudioClip[] footStepWalk_Dirt;
    public AudioClip[] footStepSprint_Dirt;

    public AudioClip[] footStepWalk_Metal;
    public AudioClip[] footStepSprint_Metal;

    public AudioClip[] footStepWalk_Stone;
    public AudioClip[] footStepSprint_Stone;
    #endregion

    #region Breath
    [Header("Breath")]
    public AudioSource mouth;
    public AudioClip[] breathSlow;
    public AudioClip[] breathNormal;
    public AudioClip[] breathFast;
    public AudioClip[] breathFear;
    #endregion

    #region HeartBeat
    [Header("HeartRate")]
    public AudioSource heartRate;
    /// <summary>
    /// Volume that the heartbeat source eases toward every frame; set through
    /// SetTargetHeartRateVolume.
    /// </summary>
    private float targetHeartRateVolume = 0.0f;
    #endregion

    /// <summary>
    /// Index of the last breath clip played, shared by all breath arrays, so the same index is not
    /// chosen twice in a row.
    /// </summary>
    private int previousBreath;

    #region Emotes
    [Header("Emotes")]
    public AudioClip[] hurt;
    public AudioClip[] grunt;
    public AudioClip[] relief;
    public AudioClip[] cough;
    public AudioClip[] die;
	#endregion

    #endregion

    /// <summary>
    /// Disabling non-local copies keeps Start and Update from running on them, so only the owner's
    /// player makes these sounds and drives the soundtrack and mixer. A missing PhotonView also
    /// disables the component.
    /// </summary>
    void Awake()
    {
        PhotonView photonView = GetComponentInParent<PhotonView>();
        if (photonView != null && photonView.isMine)
        {
            Me = this;
        }
        else
        {
            enabled = false;
        }
    }

    // Use this for initialization
    void Start()
    {
        // The heartbeat source is started once and never stopped by this class; how loud it is
        // comes only from UpdatePlayerHeartRate.
        heartRate.Play();
    }

    #region Footsteps
    /// <summary>
    /// Last footstep index played, shared by both feet and by the walk and sprint arrays, so the
    /// no-repeat check compares indices across all of them.
    /// </summary>
    private int previousFootstep;

    /// <summary>
    /// Picks clip arrays by the tag of the hit object. Terrain reuses the dirt clips and any other
    /// tag plays nothing. footID 0 plays on the left source and any other value on the right.
    /// </summary>
    public void FootStep(GameObject hitObj, Vector3 soundPos, int footID)
    {
        switch (hitObj.tag)
        {
            case "Dirt":
                PlayRandomFootSound(footStepWalk_Dirt, footStepSprint_Dirt, footID);
                break;
            case "Metal":
                PlayRandomFootSound(footStepWalk_Metal, footStepSprint_Metal, footID);
                break;
            case "Stone":
                PlayRandomFootSound(footStepWalk_Stone, footStepSprint_Stone, footID);
                break;
            case "Terrain":
                PlayRandomFootSound(footStepWalk_Dirt, footStepSprint_Dirt, footID);
                break;
        }
    }

    private void PlayRandomFootSound(AudioClip[] walk, AudioClip[] sprint, int footID)
    {
        int footstepRange = 0;
        int randomIndx = 0;

        if (playerControl != null)
        {
            // While sprinting, the sprint array's length sets the index range. Without a
            // PlayerControl the walk clips are used.
            footstepRange = playerControl.IsSprinting() ? sprint.Length : walk.Length;
        }
        else
        {
            footstepRange = walk.Length;
        }

        
        randomIndx = Random.Range(0, footstepRange);

        // Avoids repeating the last clip by stepping to the next index and wrapping: with 3 clips
        // and a previous index of 2, a roll of 2 becomes 3 and then wraps to 0.
        if(randomIndx == previousFootstep)
        {
            randomIndx++;
            if (randomIndx >= footstepRange)
            {
                randomIndx = 0;
            }
        }
        previousFootstep = randomIndx;

        if(footID == 0)
        {
            if (playerControl != null)
            {
                footstepLeft.PlayOneShot(playerControl.IsSprinting() ? sprint[randomIndx] : walk[randomIndx]);
            }
            else
            {
                footstepLeft.PlayOneShot(walk[randomIndx]);
            }
        }
        else
        {
            if (playerControl != null)
            {
                footstepRight.PlayOneShot(playerControl.IsSprinting() ? sprint[randomIndx] : walk[randomIndx]);
            }
            else
            {
                footstepRight.PlayOneShot(walk[randomIndx]);
            }
        }
    }
    #endregion

    #region Breath
    /// <summary>
    /// RELAXED and NORMAL share the normal clips at half amplitude. TENSE uses the fast clips and
    /// PANIC the fear clips, both at full amplitude. Any other state plays nothing.
    /// </summary>
    public void Breath(EVitalState vitalState, float breathAmplitude)
    {
        switch(vitalState)
        {
            case EVitalState.RELAXED:
               PlayerRandomBreath(breathNormal, breathAmplitude*0.5f);
               break;
            case EVitalState.NORMAL:
                PlayerRandomBreath(breathNormal, breathAmplitude*0.5f);
                break;
            case EVitalState.TENSE:
                PlayerRandomBreath(breathFast, breathAmplitude);
                break;
            case EVitalState.PANIC:
                PlayerRandomBreath(breathFear, breathAmplitude);
                break;
        }
    }

    private void PlayerRandomBreath(AudioClip[] breath, float breathAmplitude)
    {
        int randomIndx = 0;
        randomIndx = Random.Range(0, breath.Length);
        
        // Same no-repeat step as for footsteps: a repeated index moves to the next one and wraps
        // to 0 past the end.
        if (randomIndx == previousBreath)
        {
            randomIndx++;
            if (randomIndx >= breath.Length)
            {
                randomIndx = 0;
            }
        }
        previousBreath = randomIndx;

        if (mouth != null)
        {
            // Amplitude is read on a 0 to 100 scale and clamped to a 0 to 1 volume. NORMAL with
            // amplitude 80 passes 40 and plays at 0.4, PANIC with 80 plays at 0.8, and anything
            // above 100 plays at 1.
            mouth.PlayOneShot(breath[randomIndx], Mathf.Clamp01(breathAmplitude / 100.0f));
        }
        
    }
    #endregion

    // Update is called once per frame
    void Update()
    {
        UpdatePlayerHeartRate();
        UpdateTestSorroundings();
        UpdateHelmet();
    }

    private void UpdateSoundtrack()
    {

    }

    private void UpdateWeatherSound()
    {

    }

    public void SetTargetHeartRateVolume(float value)
    {
        targetHeartRateVolume = value;
    }

    private void UpdatePlayerHeartRate()
    {
        // Each frame moves the volume by a deltaTime*0.3 fraction of the remaining gap, so it
        // approaches the target gradually rather than at a fixed rate. At 60 fps that is 0.5% per
        // frame, so a climb from 0 toward 1 reaches about 0.26 after one second.
        heartRate.volume = Mathf.Lerp(heartRate.volume, targetHeartRateVolume, Time.deltaTime*0.3f);
    }

    private void UpdateTestSorroundings()
    {
        // No mode changes are checked while the player is dead, so the soundtrack keeps whatever
        // mode it had.
        if(Player.IsDead)
        {
            return;
        }

        // Each branch scans only after the throttle time has passed and changes mode only when the
        // result names another mode. A result equal to the current mode falls to default and does
        // nothing.
        switch (soundtrackMode){
            case SoundtrackMode.NORMAL:
                if(Time.time > m_nextCheckForEngagedCreatures)
                {
                    int crashedCreatures = CheckForEngagedCreatures();
                    switch (crashedCreatures)
                    {
                        case 1:
                            soundtrackMode = SoundtrackMode.SUSPENSE;
                            CinemaController.Me.SuspenseStart();
                            break;
                        case 2:
                            soundtrackMode = SoundtrackMode.COMBAT;
                            CinemaController.Me.CombatStart();
                            break;
                        default:
                            break;
                    }
                }
                break;


            case SoundtrackMode.SUSPENSE:
                 //   check to change from suspense to combat
                //   check to change from suspense to normal
                if(Time.time > m_nextCheckForEngagedCreatures)
                {
                    int crashedCreatures = CheckForEngagedCreatures();
                    switch (crashedCreatures)
                    {
                        case 0:
                            soundtrackMode = SoundtrackMode.NORMAL;
                            CinemaController.Me.NormalStart();
                            break;
                        case 2:
                            soundtrackMode = SoundtrackMode.COMBAT;
                            CinemaController.Me.CombatStart();
                            break;
                        default:
                            break;
                    }
                }
             
                break;
            case SoundtrackMode.COMBAT:
                //   check to change from combat to suspense
                //   check to change from combat to normal
                if(Time.time > m_nextCheckForEngagedCreatures){

                    int crashedCreatures = CheckForEngagedCreatures();
                    switch (crashedCreatures)
                    {
                        case 0:
                            soundtrackMode = SoundtrackMode.NORMAL;
                            CinemaController.Me.NormalStart();
                            break;
                        case 1:
                            soundtrackMode = SoundtrackMode.SUSPENSE;
                            CinemaController.Me.SuspenseStart();
                            break;
                        default:
                            break;
                    }
                }

                
                break;
        }
    }

    private int CheckForEngagedCreatures()
    {
        // The next scan time is moved forward before scanning, so the throttle still applies when
        // the scan returns early.
        m_nextCheckForEngagedCreatures = Time.time + checkForCreaturesRate;

        Collider[] engagedCreatures = Physics.OverlapSphere(transform.position, checkRadius, creatureLayerMask);
        if (engagedCreatures != null && engagedCreatures.Length > 0)
        {
            bool foundEngaged = false;

            foreach (Collider creature in engagedCreatures)
            {
                LandCreatureBrain brain = creature.GetComponent<LandCreatureBrain>();

                // A creature counts only while it is engaging prey. One that has also attacked
                // returns 2 at once and ends the loop, while creatures that are only engaging
                // leave the result at 1. Colliders without a LandCreatureBrain are ignored.
                if (brain != null && brain.isEngagingPrey)
                {
                    foundEngaged = true;
                    if (brain.hasAttacked)
                    {
                        return 2; //has found creature but has been attacked so combat mode
                    }
                }
            }

            return foundEngaged == true ? 1 : 0;
        }
        else
        {
            return 0;
        }
    }

    #region Structure
    private void UpdateHelmet()
    {
        // Runs every frame and rewrites both mixer parameters each time, so entering or leaving a
        // structure takes effect on the next frame without needing an event.
        if (Player.IsInPressurizedStructure)
        {
            SetInsideStructure();
        }
        else
        {
            SetOutsideStructure();
        }
    }


    public void EnterVehicle()
    {
        // Blends to the vehicle snapshot over 0.1 seconds. It stays until another snapshot's
        // TransitionTo is called, for example through SetControlType.
        mixerSnapShotVehicle.TransitionTo(0.1f);
    }

    public void EnterPlayerMenu()
    {
        // The menu snapshot blends in over 0.3 seconds. ExitPlayerMenu then picks the helmet or
        // default snapshot again from the current control type.
        mixerSnapShotMenu.TransitionTo(0.3f); 
    }

    public void ExitPlayerMenu()
    {
        if(Player.ControlType == ControlType.FirstPerson)
        {
            SetInsideHelmet();
        }
        else
        {
            SetOutsideHelmet();
        }
    }


    public void FireEmote(int emoteID)
    {
        // The integer is cast straight to PlayerEmote. A value that matches no case below leaves
        // the clip null, and nothing plays.
        FireEmote((PlayerEmote)(emoteID));
    }

    public void FireEmote(PlayerEmote newEmote)
    {
        AudioClip auxClip = null;

        switch (newEmote)
        {
            case PlayerEmote.HURT:

                if (hurt != null && hurt.Length > 0)
                {
                    // Emote clips are picked at random with no repeat check, unlike footsteps and
                    // breath. Null or empty arrays are skipped.
                    auxClip = hurt[Random.Range(0, hurt.Length)];
                }
                break;
            case PlayerEmote.GRUNT:

                if (grunt != null && grunt.Length > 0)
                {
                    auxClip = grunt[Random.Range(0, grunt.Length)];
                }
                break;
            case PlayerEmote.RELIEF:
                if (relief != null && relief.Length > 0)
                {
                    auxClip = relief[Random.Range(0, relief.Length)];
                }
                break;
            case PlayerEmote.COUGH:
                if (cough != null && cough.Length > 0)
                {
                    auxClip = cough[Random.Range(0, cough.Length)];
                }
                break;
            case PlayerEmote.DIE:
                if (die != null && die.Length > 0)
                {
                    auxClip = die[Random.Range(0, die.Length)];
                }
                break;
        }

        if(auxClip != null)
        {
            playerMouth.PlayOneShot(auxClip);
        }
    }


    /// <summary>
    /// First-person control uses the helmet snapshot and any other control type uses the default
    /// one. ExitPlayerMenu follows the same rule.
    /// </summary>
    public void SetControlType()
    {
        if(Player.ControlType == ControlType.FirstPerson)
        {
            SetInsideHelmet();
        }
        else
        {
            SetOutsideHelmet();
        }
    }

    public void SetInsideHelmet()
    {
        mixerSnapShotHelmet.TransitionTo(0.1f);
    }

    public void SetOutsideHelmet()
    {
        mixerSnapShotDefault.TransitionTo(0.1f);
    }

    public void SetInsideStructure()
    {
        // Inside a structure, indoor sounds play at 0 dB and outdoor sounds drop to -24 dB, about
        // one sixteenth of the amplitude. SetOutsideStructure swaps the two levels.
        masterMixer.SetFloat("IndoorVolume", 0.0f);
        masterMixer.SetFloat("OutdoorVolume", -24.0f);
    }

    public void SetOutsideStructure()
    {
        masterMixer.SetFloat("IndoorVolume", -24.0f);
        masterMixer.SetFloat("OutdoorVolume", 0.0f);
    }
    #endregion

    #region UISound

    /// <summary>
    /// Plays the preassigned UI sources directly, and any other SoundType is ignored. Because Play
    /// restarts a source, a quick second click cuts off the first.
    /// </summary>
    public void PlaySound(SoundType soundType)
    {
        switch (soundType)
        {
            case SoundType.BUTTON:
                soundButton.Play();
                break;
            case SoundType.PICK_UP:
                soundPickUp.Play();
                break;
        }
    }
    #endregion
}

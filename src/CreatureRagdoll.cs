/*
 * Runs a dead creature's corpse once Activate is called: it shows a HUD and highlight, fidgets by
 * firing random torque impulses at its segment rigidbodies, and ends either when a player raids it
 * or when its lifetime runs out. Raiding and timing out share one guard flag, and both hand off to
 * the RemoveCorpse coroutine. That coroutine waits, turns off the segments' physics, sinks the
 * root body and lets the owning client destroy it over Photon. The raided flag is written to and
 * read from the Photon stream, so a raid on one client starts the same sinking on the others
 * without giving them the prize.
 */
using UnityEngine;
using Utilities;
using System.Collections.Generic;

public class CreatureRagdoll : MonoBehaviour, IHUDable, IInteractable
{
    #region Properties

    [System.Serializable]
    public class RagdollProperties
    {
        /// <summary>
        /// Passed to ItemPrize.GetPrize when the corpse is raided; the returned type and amount go
        /// into the local player's inventory.
        /// </summary>
        public ItemPrize[] prizes;             //prize objects
        public float ragdollLifetimeInSeconds = 1.0f; // the lifetime of the corpse in seconds
        /// <summary>
        /// Also returned as interactDistance, so it sets how close a player must be to raid.
        /// </summary>
        public float triggerRadius = 2;
        
        //fidget
        public float fidgetDuration = 30.0f;    //how long it fidgets for
        /// <summary>
        /// Segments nudged per fidget at activation; the count falls linearly to 1 by the end of
        /// fidgetDuration.
        /// </summary>
        public int maxFidgetSegments = 3;    //max number of fidget segments to fidget at a time
        /// <summary>
        /// x is the base gap at activation and y the gap at the end of fidgetDuration;
        /// FidgetRagdoll interpolates between them by elapsed time.
        /// </summary>
        public Vector2 fidgetInterval = new Vector2(0.1f, 5);  //interval between fidgets
        public float torqueOnFidget = 50;
        /// <summary>
        /// Impulse spun onto the root Rigidbody when the corpse is raided, whether locally or as
        /// received over the network.
        /// </summary>
        public float torqueOnRaid = 100.0f;
        /// <summary>
        /// After a raid, sinking starts removeLifetime plus a random 0.5x to 2x of it later, so 5
        /// gives 7.5 to 15 seconds; the corpse is then destroyed removeLifetime + 10 seconds after
        /// sinking starts.
        /// </summary>
        public float removeLifetime = 5;

        /// <summary>
        /// Downward speed set once on the root body when sinking starts.
        /// </summary>
        public float sinkSpeed = 2;
    }
    public RagdollProperties properties;   // settings for ragdoll
   
    #endregion

    #region Fields

    /// <summary>
    /// Starts at 0, so the first FixedUpdate after Activate fidgets at once.
    /// </summary>
    float m_nextFidgetTime;
    float m_startTime;                      //the time creature becomes an active ragdoll
    PhotonView m_photonView;                // photon view
    /// <summary>
    /// Set by both a raid and a timeout, which turns whichever comes second into a no-op. It also
    /// hides the HUD through hudIsValid and is sent to other clients.
    /// </summary>
    bool m_hasBeenRaided;
    CreatureHealth m_creatureHealth; 

    #endregion

    #region Unity Inspector Variables

    /// <summary>
    /// List of observed rigidbodies that make up this ragdoll
    /// </summary>
    public List<Rigidbody> observedRigidbodies = new List<Rigidbody>();

    bool m_fidgetEnabled = true;               //is the fidget enabled

    #endregion

    #region Unity Functions

    /// <summary>
    /// Creature HP
    /// </summary>
    CreatureHealth creatureHealth
    {
        get
        {
            // Looked up lazily and cached; hudName and hudSubtitle read through here.
            if (m_creatureHealth == null)
            {
                m_creatureHealth = GetComponent<CreatureHealth>();
            }

            return m_creatureHealth;
        }
    }

    public HighlightingSystem.Highlighter highlighter { get; private set; }

    /// <summary>
    /// Active
    /// </summary>
    bool active { get; set; }

    //IHUDable and IInteractable
    #region IHUDable and IInteractable

    public bool hudIsValid
    {
        get
        {
            // this != null uses Unity's overloaded comparison, so it turns false once the
            // component is destroyed.
            return this != null && creatureHealth != null && !m_hasBeenRaided;
        }
    }
    public string hudName
    {
        get
        {
            return creatureHealth.creatureDisplayName;
        }
    }
    public string hudSubtitle
    {
        get
        {
            // D2 pads to two digits: level 7 shows as "Level 07".
            return "Level " + creatureHealth.creatureLevel.ToString("D2");
        }
    }
    public string hudOwnerName
    {
        get
        {
            return string.Empty;
        }
    }
    public bool hudShowHealth
    {
        get
        {
            return true;
        }
    }
    public float hudHealthAmount
    {
        get
        {
            return 0;
        }
    }
    public Relationship hudRelationship
    {
        get
        {
            return Relationship.NEUTRAL;
        }
    }
    public bool hudHasSecondary
    {
        get
        {
            return false;
        }
    }
    public Color hudSecondaryColor
    {
        get
        {
            return Color.white;
        }
    }
    public float hudSecondaryAmount
    {
        get
        {
            return 0;
        }
    }
    public bool refreshOnToolModeChange
    {
        get
        {
            return false;
        }
    }
    public IInteractable interactableComponent
    {
        get
        {
            return this;
        }
    }
    public GameObject messageObject
    {
        get
        {
            return gameObject;
        }
    }
    public List<MenuOption> interactOptions
    {
        get
        {
           List<MenuOption> opt = new List<MenuOption>();
            // Built fresh on each read; the action string matches the name of the private
            // RaidCreature method.
            opt.Add(new MenuOption("Raid Dead Creature", "RaidCreature"));

            return opt;
        }
    }
    public float interactDistance
    {
        get
        {
            return properties.triggerRadius;
        }
    }
    public bool hudHideOnInteract
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Relies on the highlighter that Activate adds; before Activate it is null.
    /// </summary>
    public void OnActivateHUD()
    {
        //highlight this
        highlighter.ConstantOn(FXManager.Me.validColor, FXManager.Me.highlightFadeTime);
    }
    public void OnDeactivateHUD()
    {
        highlighter.ConstantOff(FXManager.Me.highlightFadeTime);
    }
    public void OnActivateInteraction()
    {
        
    }
    public void OnDeactivateInteraction()
    {
        
    }
    #endregion
    
    // Use this for initialization
    public void Activate()
    {
        // Must run first: FixedUpdate idles while active is false, and the HUD callbacks and
        // RemoveCorpse use the highlighter and PhotonView set up here.
        active = true;                               //ragdoll active
        m_startTime = Time.time;                     //start time
        m_photonView = GetComponent<PhotonView>();   //photon view

        //add highlighter
        highlighter = gameObject.AddComponent<HighlightingSystem.Highlighter>();

        HUDRerouter hr = null;

        foreach (Rigidbody rb in observedRigidbodies)  //add component
        {
            // Each segment's object gets a rerouter pointed at this object and component, so
            // aiming at any limb can reach this corpse's HUD and interaction.
            hr = rb.gameObject.AddComponent<HUDRerouter>();
            hr.ForceRerouteObject(gameObject, this);
        }
    }

    void FixedUpdate()
    {
        if (active)
        {
            if (!m_fidgetEnabled)
            {
                // Once fidgeting is off, this return also skips the lifetime check below, so
                // TimeOut is reached only while fidgeting is still on. With the defaults, the 1
                // second lifetime trips long before the 30 second fidget window ends.
                return;  //don't do any more fidgeting routines...
            }

            //FIDGET module
            if (m_fidgetEnabled && Time.time > m_nextFidgetTime)  //fidget enabled and fidget timer
            {
                //fidget code
                FidgetRagdoll();

                //disable fidget
                if(Time.time > m_startTime + properties.fidgetDuration)
                {
                    // Checked only after a fidget, so the last fidget lands just past
                    // fidgetDuration.
                    m_fidgetEnabled = false;
                }
            }

            //KILL
            if (Time.time > m_startTime + properties.ragdollLifetimeInSeconds)  //start time + lifetime
            {
                TimeOut();
            }
        }
    }

    #endregion

    #region Variable Member Functions

    /// <summary>
    /// Mathf.Lerp clamps its t to 0..1, so past fidgetDuration both the interval and the segment
    /// count hold at their end values (y and 1).
    /// </summary>
    void FidgetRagdoll()
    {
        //reroll next fidget time
        m_nextFidgetTime = Time.time + Helpers.RandomTolerance(Mathf.Lerp(properties.fidgetInterval.x, properties.fidgetInterval.y,(Time.time - m_startTime) / properties.fidgetDuration), 0.5f);

        //number of segments to fidget
        int cnt = Mathf.RoundToInt(Mathf.Lerp(properties.maxFidgetSegments, 1, (Time.time - m_startTime) / properties.fidgetDuration));

        // With maxFidgetSegments 3 and a 30 second duration, at 6 seconds t is 0.2, so Lerp gives
        // 2.6 and this rounds to 3 segments.
        for (int i = 0; i < cnt; i ++)
        {
            // The max is exclusive, so every index is valid; the same segment can be picked more
            // than once in one fidget.
            int idx = Random.Range(0, observedRigidbodies.Count);

            observedRigidbodies[idx].AddTorque(Random.onUnitSphere * properties.torqueOnFidget, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Raid the creature
    /// </summary>
    void RaidCreature ()
    {
        // Returns if the corpse was already raided or timed out, so the prize is given at most
        // once on this client.
        if (m_hasBeenRaided)
        {
            return;
        }

        // Clearing active stops fidgeting and the timeout check in FixedUpdate.
        active = false;

        m_hasBeenRaided = true;

        // The root spin and the delayed removal match what OnPhotonSerializeView does when a raid
        // arrives from another client.
        GetComponent<Rigidbody>().AddTorque(Random.onUnitSphere * properties.torqueOnRaid, ForceMode.Impulse);
        StartCoroutine("RemoveCorpse", true);

        OnDeactivateHUD();
        // The prize and audio happen only where RaidCreature runs; other clients learn of the raid
        // through the serialized flag, whose path skips both.
        ItemPair count = ItemPrize.GetPrize(properties.prizes);

        //play audio and fx
        PlayerGUI.Me.PlayRaidAudio();

        //give prize
        PlayerInventory.Me.AddInventory(count.type, count.amount, true);
    }

    /// <summary>
    /// Reaches the same end state as a raid, but with no prize or torque, and sinking starts at
    /// once instead of after the random delay.
    /// </summary>
    void TimeOut ()
    {
        if (m_hasBeenRaided)
        {
            return;
        }

        active = false;

        m_hasBeenRaided = true;
        OnDeactivateHUD();

        StartCoroutine("RemoveCorpse", false);
    }

    /// <summary>
    /// Sinks the corpse and removes it
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator RemoveCorpse (bool waitForDelay)
    {
        //delay the start of the sink
        if (waitForDelay)
        {
            yield return new WaitForSeconds(properties.removeLifetime + Random.Range(properties.removeLifetime * 0.5f, properties.removeLifetime * 2));
        }

        //disable collider
        foreach (Rigidbody rb in observedRigidbodies)
        {
            // Expects a Collider on each observed body. Turning collisions, gravity, drag and
            // velocity off means nothing holds the segments up or slows them.
            rb.GetComponent<Collider>().enabled = false;
            rb.useGravity = false;
            rb.velocity = Vector3.zero;
            rb.drag = 0;
            rb.angularDrag = 0;
        }
        
        //body must sink
        Rigidbody bodyRB = this.GetComponent<Rigidbody>();
        // Set after the loop, so zeroing the segment velocities cannot overwrite it if the root is
        // also listed.
        bodyRB.velocity = -Vector3.up * properties.sinkSpeed;

        //delay 
        yield return new WaitForSeconds(properties.removeLifetime + 10);

        //remove the corpse
        if (m_photonView.isMine)
        {
            // Only the owning client calls PhotonNetwork.Destroy; m_photonView comes from
            // Activate.
            PhotonNetwork.Destroy(gameObject);
        }
    }



    #endregion 

    #region Network

    /// <summary>
    /// Photon Serialize
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="info"></param>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting) //SEND
        {
            // Receivers read in this same order: flag first, then start time.
            stream.SendNext(m_hasBeenRaided);
            stream.SendNext(m_startTime);
        }
        else
        {
            bool raided = (bool)stream.ReceiveNext();
            stream.ReceiveNext(); // start time stays on the local clock set in Activate

            // Reacts only to the first true. A timed-out corpse also sends true, so receivers run
            // this raid-style path for it too.
            if (raided && !m_hasBeenRaided)
            {
                active = false;
                m_hasBeenRaided = true;

                GetComponent<Rigidbody>().AddTorque(Random.onUnitSphere * properties.torqueOnRaid, ForceMode.Impulse);
                StartCoroutine("RemoveCorpse", true);
                OnDeactivateHUD();
            }
        }
    }

    #endregion
}

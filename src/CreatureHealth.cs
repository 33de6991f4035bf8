/*
 * Tracks a creature's per-segment health, applies its level-based stats and randomized colors, and
 * carries out its death as either a ragdoll or a burst of gore, all kept in step over Photon.
 * Damage enters through TakeSegmentDamage, which broadcasts an RPC; only the owning client (or an
 * offline game) applies it in SendTakeSegmentDamage. Destroying a vital segment, or enough limbs,
 * sends SendKill to every client, which sets isDead and runs KillCreature. OnPhotonSerializeView
 * streams behaviour, leg, level, scale, color, segment health and death state from the owner to
 * observers, reading back in exactly the written order. The owner rolls level values in
 * SetupCreatureWithNewLevel and observers reapply the received ones in ReplicateCreatureSetup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Utilities;
using Ext;
using ExplorerPlayer;

using OsirisNewDawn.Core;

public class CreatureHealth : MonoBehaviour {

    /// <summary>
    /// Guards Start so it runs once, because OnPhotonSerializeView may call Start before Unity
    /// does.
    /// </summary>
    bool init { get; set; }

    [Header("Design")]
    public CreatureSpecies[] species;
    public CustomizationSet[] highlightCustomizationSet;
    public CustomizationSet[] shadowCustomizationSet;
    public CustomizationSet[] specularCustomizationSet;
    public CustomizationSet[] ambientCustomizationSet;
    public CustomizationSet[] specialCustomizationSet;

    [Header("Stats")]
    public string creatureName = "Monster";
    public int creatureLevel = 1;
    public float xpExponential = 3f;
    public float defaultScale = 1f;
    public Color highlightDefaultColor = Color.white;
    public Color shadowDefaultColor = Color.white;
    public Color specularDefaultColor = Color.white;
    public Color ambientDefaultColor = Color.black;
    public float colorRange = 0.1f;
    public Color specialDefaultColor = Color.white;
    public float hitReactionForce = 10f;
    public float hitReactionDelay = 0.5f;
    public float continuousRootForceTime = 0.2f;
    public float continuousRootForce = 4000f;

    /// <summary>
    /// Set once level stats have been applied; it is streamed so that each observer runs
    /// ReplicateCreatureSetup a single time.
    /// </summary>
    bool creatureLevelInit { get; set; }

    [Header("Health Info")]
    public CreatureSegment[] segments;

    [Header("Hit Reaction")]
    public Rigidbody hitReactionRigidbody;
    public bool addHitForceToRoot = false;
    /// <summary>
    /// Time of the last hit reaction; it both throttles new reactions and bounds how long
    /// HitReactionCoroutine pushes.
    /// </summary>
    private float m_lastHitReaction = 0f;
    
    [Header("Ragdoll Death")]
    public bool ragdollKill = true;
    /// <summary>
    /// Number of inactive segments at which losing a non-vital limb kills the creature; it is only
    /// consulted when ragdollKill is true.
    /// </summary>
    public int numDestroyedLimbsToRagdoll = 2;
    public string ragdollLayer = "EnemyCol";
    public bool destroyAttackableSegmentGameObjects = true;
    public CreatureRagdoll ragdollManager;
    public Collider ragdollBodyCollider;
    public Joint[] jointRoots;
    public Component[] componentsToRemove;
    public MonoBehaviour[] behavioursToDisable;
    public GameObject[] gameObjectsToRemove;
    public GameObject[] gameObjectsToClean;
    public float ragdollBodyMass = 2f;
    public float ragdollBodyForceOnKilled = 200f;

    [Header("Gore Death")]
    public ItemPrize[] prizes;
    public Transform[] Gore;
    /// <summary>
    /// Read as a min/max float range and truncated. With (1, 3) the count is 1 or 2, and 3 only
    /// when the roll lands exactly on 3.
    /// </summary>
    public Vector2 numPrizes = new Vector2(1, 3);
    public Vector2 explosionForce = new Vector2(10f, 50f);
    public Vector2 explosionTorque = new Vector2(10f, 50f);

    PhotonView m_photonView;
    LandCreatureBrain m_brain;
    LandCreatureMovementController m_movement;
    /// <summary>
    /// Looked up on first use and cached, so callers may use brain and movement before Start has
    /// run.
    /// </summary>
    public LandCreatureBrain brain { get { if (m_brain == null) m_brain = GetComponent<LandCreatureBrain>(); return m_brain; } }
    public LandCreatureMovementController movement { get { if (m_movement == null) m_movement = GetComponent<LandCreatureMovementController>(); return m_movement; } }

    /// <summary>
    /// Levels are 1-based: level 1 reads species[0], and setters clamp the level to
    /// 1..species.Length.
    /// </summary>
    public CreatureSpecies creatureSpecies { get { return species[creatureLevel - 1]; } }
    /// <summary>
    /// For a dead creature whose species is named "Giant" and creatureName "Monster", this gives
    /// "Dead Giant Monster"; an empty species name gives "Dead Monster".
    /// </summary>
    public string creatureDisplayName { get { return (isDead ? "Dead " : string.Empty) + (!string.IsNullOrEmpty(creatureSpecies.name) ? creatureSpecies.name + " " : string.Empty) + creatureName; } }

    private float instanceScale { get; set; }
    private Color highlightColorInstance { get; set; }
    private Color shadowColorInstance { get; set; }
    private Color specularColorInstance { get; set; }
    private Color ambientColorInstance { get; set; }

    /// <summary>
    /// Judges only the first segment, true below 30 percent of its health.
    /// </summary>
    public bool isLowOnHealth { get { return segments[0].IsHealthBelowPercentage(0.3f); } }

    public bool isTamed { get { if (brain != null) { return brain.isTamed; } return false; } }

    /// <summary>
    /// Counts segments that are no longer active, which KillCreatureSegment compares against
    /// numDestroyedLimbsToRagdoll.
    /// </summary>
    int numDestroyedLimbs { get { int n = 0; foreach (CreatureSegment segment in segments) { if (!segment.isActive) { ++n; } } return n; } }

    public bool isDead { get; private set; }

    // Use this for initialization
    void Start () {
        if (init) return;
        init = true;
        m_photonView = GetComponent<PhotonView>();
        InitializeSegments();
    }

    void OnDestroy() {
        if (!Application.isPlaying) { return; }
        // clean up any leftover bone copies
        if (GetComponent<CreatureSlither>() != null) { GetComponent<CreatureSlither>().DestroyBones(); }
    }

    public void SetCreatureLevel(int newLevel) {
        // Out-of-range input is clamped: with four species, 0 becomes 1 and 10 becomes 4.
        creatureLevel = Mathf.Clamp(newLevel, 1, species.Length);
        SetupCreatureWithNewLevel();
    }

    public void RandomizeCreature() {
        // Rerolls scale and color variation at the current level without changing the level.
        SetupCreatureWithNewLevel();
    }

    void SetupCreatureWithNewLevel() {
        creatureLevelInit = true;
        // update health of segments
        foreach (CreatureSegment segment in segments) {
            // For example, base 100, healthMod 1.5 and a multiplier of 2 give a maxHealth of 300;
            // current health is not touched here.
            segment.maxHealth = Mathf.RoundToInt(segment.baseHealth * creatureSpecies.healthMod * UniverseOptionsManager.AlienHealthMultiplier);
        }
        // update damage of attack
        brain.attackDamage = Mathf.RoundToInt(brain.baseAttackDamage * creatureSpecies.damageMod * UniverseOptionsManager.AlienAttackMultiplier);

        // Kept in instanceScale so the owner can stream the exact value to observers.
        instanceScale = creatureSpecies.randomScale;
        transform.localScale = Vector3.one * instanceScale;
        movement.walkSpeed = creatureSpecies.walkSpeed;
        movement.runSpeed = creatureSpecies.runSpeed;

        // Create random generated color variation here
        Vector3 hsv = creatureSpecies.highlightColor.GetHSV();
        // Only the hue is shifted, by up to ±colorRange; saturation and value stay. A hue of 0.5
        // with range 0.1 lands between 0.4 and 0.6.
        highlightColorInstance = Color.HSVToRGB(hsv.x + Random.Range(-colorRange, colorRange), hsv.y, hsv.z);
        for (int i = 0; i < highlightCustomizationSet.Length; ++i) {
            highlightCustomizationSet[i].Set(highlightColorInstance);
            // Each highlight set receives both the rolled color and the species texture at its own
            // index.
            highlightCustomizationSet[i].Set(creatureSpecies.GetTexture(i));
        }
        hsv = creatureSpecies.shadowColor.GetHSV();
        shadowColorInstance = Color.HSVToRGB(hsv.x + Random.Range(-colorRange, colorRange), hsv.y, hsv.z);
        foreach (CustomizationSet customizationSet in shadowCustomizationSet) {
            customizationSet.Set(shadowColorInstance);
        }
        hsv = creatureSpecies.specColor.GetHSV();
        specularColorInstance = Color.HSVToRGB(hsv.x + Random.Range(-colorRange, colorRange), hsv.y, hsv.z);
        foreach (CustomizationSet customizationSet in specularCustomizationSet) {
            customizationSet.Set(specularColorInstance);
        }
        hsv = creatureSpecies.ambientColor.GetHSV();
        ambientColorInstance = Color.HSVToRGB(hsv.x + Random.Range(-colorRange, colorRange), hsv.y, hsv.z);
        foreach (CustomizationSet customizationSet in ambientCustomizationSet) {
            customizationSet.Set(ambientColorInstance);
        }
        
        // The special color is used unrandomized, which is why it is not part of the streamed
        // state.
        foreach (CustomizationSet customizationSet in specialCustomizationSet) {
            customizationSet.Set(creatureSpecies.specialColor);
        }
    }

    /// <summary>
    /// Same stat application as SetupCreatureWithNewLevel, but reuses the scale and colors received
    /// from the owner instead of rolling new ones, so observers match the owner's look.
    /// </summary>
    void ReplicateCreatureSetup() {
        creatureLevelInit = true;
        // update health of segments
        foreach (CreatureSegment segment in segments) {
            segment.maxHealth = Mathf.RoundToInt(segment.baseHealth * creatureSpecies.healthMod * UniverseOptionsManager.AlienHealthMultiplier);
        }
        // update damage of attack
        brain.attackDamage = Mathf.RoundToInt(brain.baseAttackDamage * creatureSpecies.damageMod * UniverseOptionsManager.AlienAttackMultiplier);
        
        transform.localScale = Vector3.one * instanceScale;
        movement.walkSpeed = creatureSpecies.walkSpeed;
        movement.runSpeed = creatureSpecies.runSpeed;

        for (int i = 0; i < highlightCustomizationSet.Length; ++i) {
            highlightCustomizationSet[i].Set(highlightColorInstance);
            highlightCustomizationSet[i].Set(creatureSpecies.GetTexture(i));
        }
        foreach (CustomizationSet customizationSet in shadowCustomizationSet) {
            customizationSet.Set(shadowColorInstance);
        }
        foreach (CustomizationSet customizationSet in specularCustomizationSet) {
            customizationSet.Set(specularColorInstance);
        }
        foreach (CustomizationSet customizationSet in ambientCustomizationSet) {
            customizationSet.Set(ambientColorInstance);
        }

        foreach (CustomizationSet customizationSet in specialCustomizationSet) {
            customizationSet.Set(creatureSpecies.specialColor);
        }
    }

    /// <summary>
    /// Restores level 1 base health, base damage, default scale, default colors and the first
    /// species' textures. It leaves speeds, the instance color fields and creatureLevelInit as they
    /// were.
    /// </summary>
    public void ResetCreature() {
        creatureLevel = 1;
        foreach (CreatureSegment segment in segments) {
            segment.maxHealth = segment.baseHealth;
        }
        brain.attackDamage = brain.baseAttackDamage;
        transform.localScale = Vector3.one * defaultScale;
        for (int i = 0; i < highlightCustomizationSet.Length; ++i) {
            highlightCustomizationSet[i].Set(highlightDefaultColor);
            highlightCustomizationSet[i].Set(species[0].GetTexture(i));
        }
        foreach (CustomizationSet customizationSet in shadowCustomizationSet) {
            customizationSet.Set(shadowDefaultColor);
        }
        foreach (CustomizationSet customizationSet in specularCustomizationSet) {
            customizationSet.Set(specularDefaultColor);
        }
        foreach (CustomizationSet customizationSet in ambientCustomizationSet) {
            customizationSet.Set(ambientDefaultColor);
        }

        foreach (CustomizationSet customizationSet in specialCustomizationSet) {
            customizationSet.Set(specialDefaultColor);
        }
    }

    /// <summary>
    /// Each segment receives its array index, which is the segmentID used by damage RPCs.
    /// </summary>
    void InitializeSegments() {
        for (int i = 0; i < segments.Length; ++i) {
            segments[i].Initialize(this, i);
        }
    }

    public float OverallHealthPercentage() {
        if (isDead) return 0f;
        int currHealth = 0, maxHealth = 0;
        foreach (CreatureSegment segment in segments) {
            currHealth += segment.m_currentHealth;
            maxHealth += segment.maxHealth;
        }
        // Health is pooled across segments: 30 of 50 plus 0 of 50 gives 30/100 = 0.3.
        return (((float)currHealth) / ((float)maxHealth));
    }

    void DestroyAttackableSegments() {
        foreach (CreatureSegment segment in segments) {
            segment.DestroyAttackableSegments(destroyAttackableSegmentGameObjects);
        }
    }

    /// <summary>
    /// Only range-checks and broadcasts; the damage itself is applied in SendTakeSegmentDamage, on
    /// the owner alone.
    /// </summary>
    public void TakeSegmentDamage(int segmentID, DamagePacket pkt) {
        if (isDead) return;

        if (segmentID >= 0 && segmentID < segments.Length) {

            // Sends the attacker's view ID so the owner can direct aggro; -1 is sent when the
            // packet has no owner.
            int id = pkt.owner != null ? pkt.owner.GetComponent<PhotonView>().viewID : -1;

            if (m_photonView != null) {
                m_photonView.RPC("SendTakeSegmentDamage", PhotonTargets.All, new object[] { segmentID, pkt.damage, pkt.position, pkt.heading, id });
            }
        }
    }

    void BigBloodHitFX(Vector3 position, Vector3 heading) {
        if (FXManager.Me == null) { return; }

        // The position and heading are packed into one ArrayList because SendMessage carries a
        // single argument.
        ArrayList list = new ArrayList();
        list.Add(position);
        list.Add(heading);

        FXManager.Me.SendMessage("BigBloodHit", list, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Runs on every client, via SendKill or the serialized death flag, and tells the creature's
    /// zone that it is gone.
    /// </summary>
    public void KillCreature(Vector3 position, Vector3 heading) {
        if (brain != null && brain.creatureZone != null) {
            brain.creatureZone.OnCreatureDestroyed();
        }

        // Only the owner or an offline game triggers the blood effect.
        if (!PhotonNetwork.connected || m_photonView.isMine) {
            BigBloodHitFX(position, heading);    
        }
        
        // Notifies any component on this object that handles CreatureDead; none is required.
        gameObject.SendMessage("CreatureDead", SendMessageOptions.DontRequireReceiver);
        if (ragdollKill) {
            ActivateRagdoll(position, heading);
        } else {
            SpawnGore(heading);
        }
    }

    /// <summary>
    /// Reached only on the owner's side. It deactivates the segment and returns true once the
    /// destroyed count meets the threshold: with a threshold of 2, the first lost limb returns
    /// false and the second returns true.
    /// </summary>
    public bool KillCreatureSegment(int segmentID, Vector3 position, Vector3 heading) {
        if (!PhotonNetwork.connected || m_photonView.isMine) {
            BigBloodHitFX(position, heading);
        }
        segments[segmentID].Deactivate();

        return (ragdollKill && numDestroyedLimbs >= numDestroyedLimbsToRagdoll);
    }

    /// <summary>
    /// Strips and disables the listed parts first, then frees the root body and the intact joint
    /// chains, pushes the root, and hands control to ragdollManager.
    /// </summary>
    void ActivateRagdoll(Vector3 hitPosition, Vector3 hitDirection) {
        for (int i = 0; i < componentsToRemove.Length; ++i) {
            Destroy(componentsToRemove[i]);
        }
        for (int j = 0; j < behavioursToDisable.Length; ++j) {
            behavioursToDisable[j].enabled = false;
        }
        for(int k = 0; k < gameObjectsToRemove.Length; ++k) {
            Destroy(gameObjectsToRemove[k]);
        }
        for(int l = 0; l < gameObjectsToClean.Length; ++l) {
            CleanGameObject(gameObjectsToClean[l]);
        }

        Rigidbody rootBody = GetComponent<Rigidbody>();
        rootBody.constraints = RigidbodyConstraints.None;
        rootBody.mass = ragdollBodyMass;
        // Velocities are zeroed so that the single impulse below sets the direction of the fall.
        rootBody.velocity = Vector3.zero;
        rootBody.angularVelocity = Vector3.zero;
        ActivateRagdollJoint(rootBody, ragdollBodyCollider);
        gameObject.layer = LayerMask.NameToLayer(ragdollLayer);
        ragdollManager.observedRigidbodies.Add(rootBody);
        // clean up any leftover bone copies
        if (GetComponent<CreatureSlither>() != null) { GetComponent<CreatureSlither>().RevertBones(); }

        foreach (Joint joint in jointRoots) {
            // Joints with no AttackableSegment, or with one still active, join the ragdoll; the
            // children of severed ones are stripped instead.
            if (joint.GetComponent<AttackableSegment>() == null || joint.GetComponent<AttackableSegment>().isActive) {
                joint.connectedBody = rootBody;
                Rigidbody[] rigidbodies = joint.GetComponentsInChildren<Rigidbody>();
                foreach (Rigidbody rb in rigidbodies) {
                    rb.velocity = Vector3.zero;
                    rb.angularVelocity = Vector3.zero;
                    rb.gameObject.layer = LayerMask.NameToLayer(ragdollLayer);
                    ragdollManager.observedRigidbodies.Add(rb);
                    ActivateRagdollJoint(rb, rb.GetComponent<Collider>());
                }
            } else {
                Transform[] objects = joint.GetComponentsInChildren<Transform>();
                foreach (Transform t in objects) {
                    CleanGameObject(t.gameObject);
                }
            }
        }
        // An impulse at the hit point, e.g. a unit heading times 200 gives a push of 200 along it.
        rootBody.AddForceAtPosition(hitDirection * ragdollBodyForceOnKilled, hitPosition, ForceMode.Impulse);

        DestroyAttackableSegments();

        // Disables this component before the ragdoll manager takes over.
        enabled = false;
        ragdollManager.Activate();
    }

    /// <summary>
    /// Removes every component except Transform in two steps: all others first, then the Rigidbody
    /// in a separate call.
    /// </summary>
    void CleanGameObject(GameObject go) {
        Component[] components = go.GetComponents<Component>();
        foreach (Component comp in components) {
            if (comp is Transform || comp is Rigidbody) {
                continue;
            }
            Destroy(comp);
        }
        if (go.GetComponent<Rigidbody>() != null) {
            Destroy(go.GetComponent<Rigidbody>());
        }
    }

    /// <summary>
    /// Every client spawns its own gore pieces; only the owner spawns prizes and destroys the
    /// networked object.
    /// </summary>
    void SpawnGore(Vector3 heading) {
        // clean up any leftover bone copies
        if (GetComponent<CreatureSlither>() != null) { GetComponent<CreatureSlither>().RevertBones(); }

        for (int i = 0; i < Gore.Length; i++) {
            Transform gore = (Transform) Instantiate(Gore[i], transform.position + (Vector3.up * 2f) + (Random.insideUnitSphere * 2f), Quaternion.identity);
			// The heading is tilted upward before scaling: heading (1,0,0) with a force of 20
			// gives (20,20,0).
			Vector3 explosionDirection = (heading + new Vector3(0, 1, 0)) * Random.Range(explosionForce.x, explosionForce.y); 
			gore.GetComponent<Rigidbody>().AddForce(explosionDirection, ForceMode.Impulse);
			gore.GetComponent<Rigidbody>().AddTorque(Random.onUnitSphere * Random.Range(explosionTorque.x, explosionTorque.y), ForceMode.Impulse);
        }

		if (m_photonView.isMine) {
            if (prizes != null && prizes.Length > 0) {
                // The prize is chosen once, so every spawned copy has the same type and amount.
                ItemPair prize = ItemPrize.GetPrize(prizes);

                int numToSpawn = (int) Random.Range(numPrizes.x, numPrizes.y);
                for (int i = 0; i < numToSpawn; ++i) {
                    God.Me.SpawnNewItem(prize.type, transform.position + (Vector3.up * 2f) + (Random.insideUnitSphere * 0.5f), Random.rotation, prize.amount, 1f, string.Empty, true, false);
                }
            } 

			PhotonNetwork.Destroy(gameObject);
		}
    }

    /// <summary>
    /// Makes the body physically simulated and its collider solid.
    /// </summary>
    void ActivateRagdollJoint(Rigidbody rb, Collider col) {
        rb.isKinematic = false;
        col.enabled = true;
        col.isTrigger = false;
    }

    [PunRPC]
    public void SendTakeSegmentDamage(int segmentID, int damageAmount, Vector3 position, Vector3 heading, int aggroObjectViewID, PhotonMessageInfo info) {
        if (isDead) return;
        if (segmentID < 0 || segmentID >= segments.Length) return;

        if (!PhotonNetwork.connected || m_photonView.isMine) {
            segments[segmentID].TakeDamage(damageAmount);

            if (segments[segmentID].IsDestroyed()) {
                // A destroyed vital segment kills immediately, whatever the limb count.
                if (segments[segmentID].isVital) {
                    // Dead
                    m_photonView.RPC("SendKill", PhotonTargets.All, new object[] { info.sender.ID, position, heading });
                }
                else if (KillCreatureSegment(segmentID, position, heading)) { 
                    // Dead
                    m_photonView.RPC("SendKill", PhotonTargets.All, new object[] { info.sender.ID, position, heading });
                } else {
                    // A lost limb below the threshold still counts as a hit for aggro and hit
                    // reaction.
                    CreatureJustTookDamage(aggroObjectViewID, position, heading);
                }
            } else {
                // hit and no deactivated segments
                CreatureJustTookDamage(aggroObjectViewID, position, heading);
            }
        }
    }

    /// <summary>
    /// isDead makes repeated kills ignored, so the death runs and XP is granted only once per
    /// client.
    /// </summary>
    [PunRPC]
    public void SendKill(int playerID, Vector3 position, Vector3 heading) {
        if (isDead) return;

        isDead = true;

        KillCreature(position, heading);

        if (PhotonNetwork.player.ID == playerID) {
            // XP depends on the creature's level and xpExponential; only the client whose player
            // ID matches is credited.
            int xp = Utilities.Helpers.GetCreatureKillXP(creatureLevel, xpExponential);
            PlayerXP.AddXP(xp);
        }
    }

    /// <summary>
    /// Finds the attacker's view for aggro; the message uses default SendMessage options, so Unity
    /// reports an error if no component handles it.
    /// </summary>
    public void CreatureJustTookDamage(int aggroObjectViewID, Vector3 position, Vector3 heading) {
        PhotonView playerToAttack = PhotonView.Find(aggroObjectViewID);
        if (playerToAttack != null) {
            gameObject.SendMessage("CreatureTookDamageFromPlayer", playerToAttack.gameObject);
        }

        // Throttled: with a delay of 0.5, a reaction at time 10.0 blocks new ones until after
        // 10.5.
        if (hitReactionRigidbody != null && Time.time > m_lastHitReaction + hitReactionDelay) {
            m_lastHitReaction = Time.time;
            hitReactionRigidbody.AddForce(hitReactionForce * heading, ForceMode.Impulse);
            if (addHitForceToRoot) {
                // Restarting by name keeps a single push coroutine running, fed by the newest
                // heading.
                StopCoroutine("HitReactionCoroutine");
                StartCoroutine("HitReactionCoroutine", heading);
            }
        }
    }

    IEnumerator HitReactionCoroutine(Vector3 heading) {
        // Adds force every frame until continuousRootForceTime has passed since the last reaction,
        // e.g. 0.2 seconds of pushing.
        while (Time.time < m_lastHitReaction + continuousRootForceTime) {
            hitReactionRigidbody.AddForce(continuousRootForce * heading);
            yield return null;
        }
    }

    #region network mechanics
    /// <summary>
    /// The owner writes a fixed sequence; placeholders stand in for a missing brain or leg hub, so
    /// the reader's value count always matches.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            if (!init) { Start(); }

            if (brain != null) {
                stream.SendNext((int)brain.eBehaviourState);
                stream.SendNext(brain.hasAttacked);
                stream.SendNext(brain.zoneId);
                stream.SendNext(brain.creatureChipMount != null ? brain.creatureChipMount.isMounted : false);
            } else {
                stream.SendNext(0);
                stream.SendNext(false);
                stream.SendNext(0);
                stream.SendNext(false);
            }

            if (movement != null && movement.proceduralLegHub != null) {
                stream.SendNext((int)movement.proceduralLegHub.currentMoveState);
                stream.SendNext(movement.proceduralLegHub.inFreeFallMode);
            } else {
                stream.SendNext(0);
                stream.SendNext(false);
            }

            stream.SendNext(creatureLevelInit);
            stream.SendNext(creatureLevel);
            stream.SendNext(instanceScale);
            stream.SendNext(highlightColorInstance);
            stream.SendNext(shadowColorInstance);
            stream.SendNext(specularColorInstance);
            stream.SendNext(ambientColorInstance);

            // One health value per segment, so both sides must have the same number of segments.
            for (int i = 0; i < segments.Length; ++i) {
                stream.SendNext(segments[i].m_currentHealth);
            }

            stream.SendNext(isDead);
        } else {
            // All values are read even when brain or movement is missing, keeping the stream
            // aligned for later reads.
            LandCreatureBrain.EBehaviourState e_behaviourState = (LandCreatureBrain.EBehaviourState)(int)stream.ReceiveNext();
            bool hasAttacked = (bool)stream.ReceiveNext();
            int zoneId = (int)stream.ReceiveNext();
            bool isMounted = (bool)stream.ReceiveNext();

            if (brain != null) {
                brain.eBehaviourState = e_behaviourState;
                brain.hasAttacked = hasAttacked;
                brain.zoneId = zoneId;
                if (brain.creatureChipMount != null) {
                    brain.creatureChipMount.isMounted = isMounted;
                }
            }

            ELegMoveState e_moveState = (ELegMoveState)(int)stream.ReceiveNext();
            bool inFreeFallMode = (bool)stream.ReceiveNext();

            if (movement != null && movement.proceduralLegHub != null) {
                movement.proceduralLegHub.currentMoveState = e_moveState;
                movement.proceduralLegHub.inFreeFallMode = inFreeFallMode;
            }

            bool levelInit = (bool)stream.ReceiveNext();

            // The received level is clamped the same way as in SetCreatureLevel.
            creatureLevel = Mathf.Clamp((int)stream.ReceiveNext(), 1, species.Length);
            instanceScale = (float)stream.ReceiveNext();
            highlightColorInstance = (Color)stream.ReceiveNext();
            shadowColorInstance = (Color)stream.ReceiveNext();
            specularColorInstance = (Color)stream.ReceiveNext();
            ambientColorInstance = (Color)stream.ReceiveNext();

            // Runs once, after scale and colors have been read, since ReplicateCreatureSetup
            // applies those received values.
            if (!creatureLevelInit && levelInit) {
                ReplicateCreatureSetup();
            }
            // Start follows setup so that segments are initialized before their health is written
            // below.
            if (!init) { Start(); }

            for (int i = 0; i < segments.Length; ++i) {
                segments[i].m_currentHealth = (int)stream.ReceiveNext();
                // Observers never run KillCreatureSegment, so destroyed segments are deactivated
                // here from the streamed health.
                if (segments[i].IsDestroyed()) {
                    segments[i].Deactivate();
                }
            }

            bool isDeadReceived = (bool)stream.ReceiveNext();
            // Kills locally if the stream reports death before, or without, a SendKill, using the
            // creature's own position and a zero heading.
            if (!isDead && isDeadReceived) {
                isDead = true;
                KillCreature(transform.position, Vector3.zero);
            }
        }
    }
    #endregion
}

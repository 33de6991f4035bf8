/*
 * Keeps a networked corpse lootable for a while and then removes it. Activate starts the lifetime
 * clock, reroutes the HUD from each observed rigidbody to this object and its health, and goes
 * straight to removal if the inventory is already empty. Removal also starts when the lifetime in
 * minutes runs out, when saving finds the inventory empty, or when serialized state from another
 * client says the corpse was raided. RemoveCorpse turns off physics on the limbs, sinks the body
 * and lets only the owning client destroy it over the network. Until then, one interaction option
 * opens the inventory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerRagdoll : MonoBehaviour, IInteractable
{
    [Serializable]
    public class RagdollProperties
    {
        public float ragdollLifetimeInMinutes = 5f;
        public float triggerRadius = 2f;
        public float removeLifetime = 5f;
        public float sinkSpeed = 2f;
    }

    public RagdollProperties properties;

    public List<Rigidbody> observedRigidbodies = new List<Rigidbody>();
    private float m_startTime;
    private ObjectInventory m_objectInventory = null;
    private bool m_hasBeenRaided = false;
    /// <summary>
    /// Assigned in Activate and read when RemoveCorpse decides whether this client destroys the
    /// object.
    /// </summary>
    public PhotonView photonView { get; private set; }

    private ObjectInventory objectInventory {
        get {
            // The inventory component is looked up on first use and cached.
            if(m_objectInventory == null) {
                m_objectInventory = GetComponent<ObjectInventory>();
            }
            return m_objectInventory;
        }
    }

    /// <summary>
    /// The lifetime is checked only while this is true; it is cleared when removal begins, so
    /// TimeOut fires once.
    /// </summary>
    private bool active = false;

    public void Activate() {
        active = true;
        m_startTime = Time.time;

        photonView = GetComponent<PhotonView>();

        PlayerHealth ph = GetComponent<PlayerHealth>();

        HUDRerouter hudr = null;
        foreach(var rb in observedRigidbodies) {
            hudr = rb.gameObject.AddComponent<HUDRerouter>();
            hudr.ForceRerouteObject(gameObject, ph);
        }

        if(string.IsNullOrEmpty(objectInventory.GetInventory())) {
            active = false;
            m_hasBeenRaided = true;
            StartCoroutine("RemoveCorpse", true);
        }
    }

    void FixedUpdate() {
        if(active) {
            // The lifetime is set in minutes, so the default of 5 times out after 300 seconds.
            if(Time.time > m_startTime + (properties.ragdollLifetimeInMinutes * 60f)) {
                TimeOut();
            }
        }
    }

    void TimeOut() {
        active = false;
        m_hasBeenRaided = true;
        StartCoroutine("RemoveCorpse", false);
    }





    /// <summary>
    /// IINTERACTABLE STUFF
    /// </summary>
    public GameObject messageObject {
        get {
            return gameObject;
        }
    }

    private void RaidPlayer() {
        // Reached through the menu option built in interactOptions, which names this method.
        objectInventory.OpenInventory();
    }

    public void SaveInventoryToDatabase() {
        // Once the corpse is marked raided, saving does nothing more.
        if(m_hasBeenRaided) {
            return;
        }

        //Check length of inventory. If inventory is empty, enter the remove-state.
        if(string.IsNullOrEmpty(objectInventory.GetInventory())) {
            //Player GUI raid event
            PlayerGUI.Me.PlayRaidAudio();
            
            active = false;
            m_hasBeenRaided = true;
            StartCoroutine("RemoveCorpse", true);
        }
    }

    IEnumerator RemoveCorpse(bool waitForDelay) {
        if(waitForDelay) {
            // Waits removeLifetime plus a random 0.5 to 2 times it; at the default of 5 that is
            // 7.5 to 15 seconds in all.
            yield return new WaitForSeconds(properties.removeLifetime + UnityEngine.Random.Range(properties.removeLifetime * 0.5f, properties.removeLifetime * 2f));
        }
        foreach(var rb in observedRigidbodies) {
            rb.GetComponent<Collider>().enabled = false;
            rb.useGravity = false;
            rb.velocity = Vector3.zero;
            rb.drag = 0f;
            rb.angularDrag = 0f;
        }

        // Only the first listed rigidbody is given downward speed, so the list must not be empty.
        observedRigidbodies[0].velocity = -Vector3.up * properties.sinkSpeed;

        yield return new WaitForSeconds(properties.removeLifetime + 10f);

        // Only the owning client destroys the networked object.
        if(photonView.isMine) {
            PhotonNetwork.Destroy(gameObject);
        }   
    }

    public float interactDistance {
        get {
            return properties.triggerRadius;
        }
    }

    public List<MenuOption> interactOptions {
        get {
            if(m_hasBeenRaided) {
                // Returns null once raided, so no option is offered.
                return null;
            }
            List<MenuOption> mo = new List<MenuOption>();
            mo.Add(new MenuOption("Raid Dead Astronaut", "RaidPlayer"));
            return mo;
        }
    }

    public bool hudHideOnInteract {
        get {
            return false;
        }
    }

    public void OnActivateInteraction() {
    }

    public void OnDeactivateInteraction() {
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if(stream.isWriting) {
            // The write order, raided flag then start time, must match the read order below.
            stream.SendNext(m_hasBeenRaided);
            stream.SendNext(m_startTime);
        }
        else {
            bool raided = (bool)stream.ReceiveNext();
            stream.ReceiveNext(); // start time stays on the local clock set in Activate

            // A raided flag from the remote side starts local removal only once, guarded by the
            // local flag.
            if(raided && !m_hasBeenRaided) {
                active = false;
                m_hasBeenRaided = true;
                StartCoroutine("RemoveCorpse", true);
            }
        }
    }
}

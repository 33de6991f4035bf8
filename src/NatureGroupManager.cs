using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A container for all of the nature objects. Manages the syncing of data pertinent to the nature objects with surrounding connections.
/// Object handles its own destruction events and by propigating delayed events tells the NatureGroupManager to check for reparation by a certain time.
/// </summary>
[RequireComponent (typeof (PhotonView))]
public class NatureGroupManager : MonoBehaviour {

    public string type;
    public Transform container;
    public bool destroyOnRemoveFromDatabase;

    PhotonView m_photonView;

    public float repairTime = 20f;
    public float updateRate = 10f;
    public float chunkRate = 3f;
    public int[] mineralWeights = new int[12];

    public Dictionary<int, NatureObject> natureObjects = new Dictionary<int, NatureObject>();
    List<NatureObject> m_destroyedObjects = new List<NatureObject>();

    public Transform Container {
        get { return container == null ? transform : container; }
    }

    /// <summary>
    /// Awake assigns IDs before any RPC can arrive, so ID lookups on incoming messages need this to
    /// have run first.
    /// </summary>
    void Awake() {
        m_photonView = GetComponent<PhotonView>();
        SetCustomIDs();
    }

    /// <summary>
    /// Each ID is the object's index in GetComponentsInChildren order. IDs sent between clients
    /// match only while every client has the same child order under Container.
    /// </summary>
    void SetCustomIDs() {
        NatureObject[] objs = Container.GetComponentsInChildren<NatureObject>();
        for (int i = 0; i < objs.Length; i++) {
            objs[i].Init(this, i);
        }
    }

    /// <summary>
    /// When a fragment is destroyed send a message to all of the other clients.
    /// </summary>
    /// <param name="natureObjectID">Nature object identifier.</param>
    /// <param name="fragmentID">Fragment identifier.</param>
    public void FragmentDestroyed(int natureObjectID, int fragmentID) {
        // Sent to Others only, so this client never receives its own fragment message back.
        m_photonView.RPC("SendNatureFragmentDestroyed", PhotonTargets.Others, natureObjectID, fragmentID);
    }

    /// <summary>
    /// RepairNatureObject is called from NatureObject scripts that have any fragment that were destroyed for a specific amount of time.
    /// </summary>
    /// <param name="natureObjectID">Nature object identifier.</param>
    public void RepairNatureObject(int natureObjectID) {
        // Sent to All, so the client that triggers the repair also repairs through
        // SendNatureObjectRepair.
        m_photonView.RPC("SendNatureObjectRepair", PhotonTargets.All, natureObjectID);
    }

    /// <summary>
    /// Updates the status of the destroyed nature objects for the remote clients.
    /// </summary>
    void UpdateNatureStatusChunks() {
        NatureObjectState[] naStates = new NatureObjectState[m_destroyedObjects.Count];

        for (int i = 0; i < m_destroyedObjects.Count; i++) {
            naStates[i] = new NatureObjectState(m_destroyedObjects[i]);
        }

        // Wire format: an int count, then for each destroyed object an int id and a uint fragment
        // mask. It is Base64-encoded so it can travel as a string RPC argument.
        MemoryStream ms = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(ms);
        writer.Write(naStates.Length);
        foreach (NatureObjectState naState in naStates) {
            writer.Write(naState.id);
            writer.Write(naState.fragmentStates);
        }
        writer.Flush();

        m_photonView.RPC("SendNatureStatusChunk", PhotonTargets.Others, System.Convert.ToBase64String(ms.ToArray()));
    }

    /// <summary>
    /// Receives the nature status chunk.
    /// </summary>
    /// <param name="chunk">Chunk.</param>
    void ReceiveNatureStatusChunk(string chunk) {
        MemoryStream ms = new MemoryStream(System.Convert.FromBase64String(chunk));
        BinaryReader reader = new BinaryReader(ms);
        int count = reader.ReadInt32();
        // Each record is 8 bytes (int id plus uint mask), so count cannot exceed the remaining
        // bytes divided by 8. For example, 16 bytes after the count allow at most 2 records. A
        // negative or larger count drops the whole chunk.
        if (count < 0 || count > (ms.Length - ms.Position) / (sizeof(int) + sizeof(uint)))
            return;
        NatureObjectState[] naStates = new NatureObjectState[count];
        for (int i = 0; i < count; i++) {
            int id = reader.ReadInt32();
            uint states = reader.ReadUInt32();
            naStates[i] = new NatureObjectState(id, states);
        }

        foreach (NatureObjectState naState in naStates) {
            NatureObject natureObject;
            // IDs that are not in natureObjects are skipped without logging.
            if (naState != null && natureObjects.TryGetValue(naState.id, out natureObject)) {
                naState.ReceiveStatusUpdate(natureObject);
            }
        }
    }

    /// <summary>
    /// Used for updating check invoked from within.
    /// </summary>
    void UpdateCheck() {
        for (int i = 0; i < m_destroyedObjects.Count; i++) {
            // RemoveDestroyedObject(int) removes the entry at i, which shifts later entries down
            // one place. The i-- makes the loop revisit that slot so the next entry is not
            // skipped.
            if (HasReachedRepairTime(m_destroyedObjects[i].lastDestructionTime)) {
                RemoveDestroyedObject(i--);
            }
        }
    }

    public bool HasReachedRepairTime(DateTime timeStamp) {
        // The result is in minutes of local clock time. For example, repairTime 20 with a
        // multiplier of 1.5 means 30 minutes after the last destruction.
        return (DateTime.Now - timeStamp).TotalMinutes >= repairTime * UniverseOptionsManager.ResourceRechargeMultiplier;
    }

    /// <summary>
    /// Called when a nature object has been destroyed in its entirety. Check lastDestructionTime to see when the Nature object was last destroyed.
    /// </summary>
    /// <param name="destroyedNatureObject">Destroyed nature object.</param>
    public void AddDestroyedObject(NatureObject destroyedNatureObject) {
        // The Contains check keeps each object in the list at most once, so it is repaired and
        // broadcast only once.
        if (!m_destroyedObjects.Contains(destroyedNatureObject)) {
            print("Added Nature Object " + destroyedNatureObject.gameObject.name + " " + destroyedNatureObject.ID + " to destroyed list of NatureGroupManager");
            m_destroyedObjects.Add(destroyedNatureObject);
            // The IsInvoking guards keep a single repeating schedule for each method. Chunks go
            // out every chunkRate seconds (3 by default) and repair checks run every updateRate
            // seconds (10 by default).
            if (!IsInvoking("UpdateNatureStatusChunks")) {
                InvokeRepeating("UpdateNatureStatusChunks", chunkRate, chunkRate);
            }
            if (!IsInvoking("UpdateCheck")) {
                InvokeRepeating("UpdateCheck", updateRate, updateRate);
            }
        } else
            print("Nature Object " + destroyedNatureObject.gameObject.name + " " + destroyedNatureObject.ID + " already exists in destroyed list of NatureGroupManager");
    }

    /// <summary>
    /// Removes the destroyed object.
    /// </summary>
    /// <param name="restoredNatureObject">Restored nature object.</param>
    public void RemoveDestroyedObject(NatureObject restoredNatureObject) {
        print("Removing Nature Object " + restoredNatureObject.gameObject.name + " " + restoredNatureObject.ID + " from destroyed list of NatureGroupManager.");
        RepairNatureObject(restoredNatureObject.ID);
        m_destroyedObjects.Remove(restoredNatureObject);
        // Both repeating invokes stop once nothing is left to broadcast or repair.
        // AddDestroyedObject restarts them.
        if (m_destroyedObjects.Count <= 0) {
            if (IsInvoking("UpdateNatureStatusChunks")) {
                CancelInvoke("UpdateNatureStatusChunks");
            }
            if (IsInvoking("UpdateCheck")) {
                CancelInvoke("UpdateCheck");
            }
        }
    }


    /// <summary>
    /// Removes the destroyed object.
    /// </summary>
    /// <param name="idx">Index of NatureObject to remove.</param>
    public void RemoveDestroyedObject(int idx) {
        // An out-of-range index is ignored instead of throwing.
        if (idx < 0 || idx >= m_destroyedObjects.Count)
            return;

        print("Removing Nature Object " + m_destroyedObjects[idx].gameObject.name + " " + m_destroyedObjects[idx].ID + " from destroyed list of NatureGroupManager.");
        RepairNatureObject(m_destroyedObjects[idx].ID);
        m_destroyedObjects.RemoveAt(idx);
        if (m_destroyedObjects.Count <= 0) {
            if (IsInvoking("UpdateNatureStatusChunks")) {
                CancelInvoke("UpdateNatureStatusChunks");
            }
            if (IsInvoking("UpdateCheck")) {
                CancelInvoke("UpdateCheck");
            }
        }
    }

    /// <summary>
    /// Sends the nature fragment destroy message that the client has received from a remote client.
    /// </summary>
    /// <param name="natureObjectID">Nature object identifier.</param>
    /// <param name="fragmentID">Fragment identifier.</param>
    [PunRPC]
    public void SendNatureFragmentDestroyed(int natureObjectID, int fragmentID) {
        // Unknown IDs are logged and ignored, for example when clients differ in their child
        // hierarchy.
        if (!natureObjects.ContainsKey(natureObjectID)) {
            Debug.LogError("The Nature Object with ID " + natureObjectID + " was not found in " + type + " NatureGroupManager.");
            return;
        }

        natureObjects[natureObjectID].ReceivedFragmentDestroyFromOtherClient(fragmentID);
    }

    /// <summary>
    /// Sends the nature object repair message to the client. 
    /// </summary>
    /// <param name="natureObjectID">Nature object identifier.</param>
    [PunRPC]
    public void SendNatureObjectRepair(int natureObjectID) {
        if (!natureObjects.ContainsKey(natureObjectID)) {
            Debug.LogError("The Nature Object with ID " + natureObjectID + " was not found in " + type + " NatureGroupManager.");
            return;
        }

        natureObjects[natureObjectID].RepairObject();
    }

    /// <summary>
    /// Pass the signal to recieve the nature status chunk to the server/clients.
    /// </summary>
    /// <param name="chunk">Chunk.</param>
    [PunRPC]
    public void SendNatureStatusChunk(string chunk) {
        ReceiveNatureStatusChunk(chunk);
    }

    /// <summary>
    /// Handled by NatureObject scripts
    /// </summary>
    /// <param name="stream">Stream.</param>
    /// <param name="info">Info.</param>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
    }

    [System.Serializable]
    public class NatureObjectState {
        public int id;
        /// <summary>
        /// Fragment states is a bitmask of 32-bit integers.
        /// </summary>
        public uint fragmentStates;

        public NatureObjectState (NatureObject natureObject) {
            id = natureObject.ID;
            fragmentStates = 0;
            for (int i = 0; i < natureObject.natureFragment.Length; i++) {
                if (natureObject.natureFragment[i].isAlive) {
                    // Fragment i sets bit (Length - i). With 3 fragments, fragment 0 sets bit 3,
                    // fragment 1 sets bit 2 and fragment 2 sets bit 1, so bit 0 stays unused.
                    fragmentStates |= ((uint)1 << ((natureObject.natureFragment.Length - i) & 31));
                }
            }
        }

        public NatureObjectState (int id, uint fragmentStates) {
            this.id = id;
            this.fragmentStates = fragmentStates;
        }

        public void ReceiveStatusUpdate (NatureObject natureObject) {
            for (int i = 0; i < natureObject.natureFragment.Length; i++) {
                // This reads the same bit positions the constructor writes.
                bool fragmentState = ((fragmentStates & ((uint)1 << (natureObject.natureFragment.Length - i))) == 0) ? false : true;
                // A cleared bit destroys a live fragment, and a set bit restores a fragment with
                // no health. Any other fragment is left as it is.
                if (natureObject.natureFragment[i].isAlive && !fragmentState) {
                    natureObject.natureFragment[i].Destroy();
                } else if (natureObject.natureFragment[i].hasNoHealth && fragmentState) {
                    natureObject.natureFragment[i].Restore();
                }
            }
        }
    }
}

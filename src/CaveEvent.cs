/*
 * When Messenger.use exists at Start, it listens on the "gameplay" channel. The enter-cave handler
 * deactivates every object in objectsToTurnOffInCave, and the exit-cave handler reactivates them
 * all.
 */
using UnityEngine;

public class CaveEvent : MonoBehaviour
{
    public GameObject[] objectsToTurnOffInCave;

    void Start()
    {
        if (Messenger.use != null)
            Messenger.use.Listen("gameplay", this);
    }

    private void _EnterCave(MessageEnterCave msg)
    {
        for (int i = 0; i < objectsToTurnOffInCave.Length; i++)
            objectsToTurnOffInCave[i].SetActive(false);
    }

    private void _ExitCave(MessageExitCave msg)
    {
        for (int i = 0; i < objectsToTurnOffInCave.Length; i++)
            objectsToTurnOffInCave[i].SetActive(true);
    }
}

using UnityEngine;


[RequireComponent(typeof(SphereCollider))]

public class CaveTrigger : MonoBehaviour
{
    public bool isInTrigger = false;

    public TerrainCollider terrain; //terrain with cave

    void Start()
    {
        // Unlike CaveEvent this assumes Messenger.use exists when Start runs.
        Messenger.use.Listen("gameplay", this);
    }

    private void _ExitCave(MessageExitCave msg)
    {
        isInTrigger = true;
    }

    public void OnTriggerEnter(Collider other)
    {
        // A trigger collider (the player's feet) never rests on the terrain; it would only take
        // the one isInTrigger flag from the body that does.
        if (Player.IsInCave || other.isTrigger)
            return;

        if (isInTrigger == true)
            return;

        isInTrigger = true;
        // Collider is off briefly so the ignore-collision change settles before another trigger
        // event; re-enabled after 0.05 s.
        GetComponent<SphereCollider>().enabled = false;
        // Lets the entering collider pass through the terrain surface into the cave.
        Physics.IgnoreCollision(other, terrain);
        print("ENTER CAVE SPHERE");
        Invoke("ActiveTrigger", 0.05f);
    }



    public void OnTriggerExit(Collider other)
    {
        if (Player.IsInCave || other.isTrigger)
            return;


        if (isInTrigger == false)
            return;


        // Restores terrain collision for that collider on leaving the sphere.
        Physics.IgnoreCollision(other, terrain, false);
        isInTrigger = false;
        print("EXIT CAVE SPHERE");

    }

    void ActiveTrigger()
    {
        GetComponent<SphereCollider>().enabled = true;
    }
}

/*
 * Lets the local player ride a land creature. The interaction menu offers Mount only while the
 * creature is unmounted, and MountCreature hands that request to PlayerControl. EnterVehicle and
 * ExitVehicle switch collision, player placement, camera, network ownership and the creature's
 * cage between riding and parked states. While mounted, ChipFixedUpdate turns player input into
 * steering targets for the creature's brain, and isMounted is the shared flag that gates both the
 * menu and MountCreature.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

//-------------------------------------------------
// Mounted Creature Chip
//-------------------------------------------------

public class CreatureChipMount : MonoBehaviour, IInteractable
{
    public LandCreatureBrain brain;
    public SyncAICharacter sync;
    protected SteeringBehaviours steeringBehaviours;
    public Collider collisionObject;
    public Transform mountTransform;
    public Transform playerMountTarget;
    public Transform playerExitTarget;
    public ThirdPersonCamera.CameraSettings vehicleCameraSettings;

    public GameObject messageObject { get { return gameObject; } }
    public float interactThreshold = 5f;

    /// <summary>
    /// Built fresh on each read; while mounted the list is empty, so no option is offered.
    /// </summary>
    public List<MenuOption> interactOptions
    {
        get
        {
            List<MenuOption> interactOptionsList = new List<MenuOption>();
            if (!isMounted)
            {
                interactOptionsList.Add(new MenuOption("Mount", "MountCreature"));
            }
            return interactOptionsList;
        }
    }

    public float interactDistance
    {
        get { return interactThreshold; }
    }

    public bool hudHideOnInteract
    {
        get { return false; }
    }

    public bool isMounted { get; set; }

    void Awake()
    {
        // Falls back to a LandCreatureBrain on this object or a parent when none is assigned in
        // the inspector.
        if (brain == null)
        {
            brain = GetComponentInParent<LandCreatureBrain>();
        }
    }

    public void ChipFixedUpdate(SteeringBehaviours steeringBehaviours)
    {
        Vector2 input = PlayerInput.InputMove();
        // Maps stick input into the creature's frame: input (0, 1) becomes the creature's forward
        // direction and (1, 0) its right.
        var movement = brain.transform.TransformDirection(new Vector3(input.x, 0, input.y));
        // Sprint applies only while the stick points mostly forward (y above 0.5), and the seek
        // target is then 10 units along the camera's forward instead of the stick direction.
        if (PlayerInput.RewiredPlayer.GetButton("Sprint") && input.y > 0.5f)
        {
            steeringBehaviours.Seek(brain, brain.transform.position + Player.Camera.transform.forward * 10f, true);
        }
        else
        {
            steeringBehaviours.Seek(brain, brain.transform.position + movement, brain.transform.position + Player.Camera.transform.forward * 10f);
        }
    }

    public void OnActivateInteraction()
    {
    }

    public void OnDeactivateInteraction()
    {
    }

    public void MountCreature()
    {
        if (isMounted)
        {
            return;
        }
        PlayerControl.Me.EnterVehicle(gameObject, VehicleState.MountedCreature);
    }

    public void EnterVehicle()
    {
        isMounted = true;
        // Turns off physics contacts between the player's collider and the creature's, so the two
        // do not collide while the player sits at the mount point.
        Physics.IgnoreCollision(Player.Transform.GetComponent<Collider>(), collisionObject);

        // Teleport player to mount position and make player a child of mount
        Player.GameObject.GetComponent<PlayerControl>().TeleportToPosition(playerMountTarget.position, playerMountTarget.rotation, GetComponentInParent<PhotonView>().viewID);

        ThirdPersonCamera.Me.EnterVehicle(vehicleCameraSettings);

        // Hands the creature's network ownership to the riding player.
        sync.EnterMountCreature(Player.PhotonOwnerId);

        // Deactivate cage
        if (brain.cage != null)
        {
            brain.cage.DeactivateCage();
        }
    }

    public void ExitVehicle()
    {
        isMounted = false;
        Physics.IgnoreCollision(Player.Transform.GetComponent<Collider>(), collisionObject, false);

        // Teleport player back to original location and deparent player from mount
        Player.GameObject.GetComponent<PlayerControl>().TeleportToPosition(playerExitTarget.position, playerExitTarget.rotation, -1);

        sync.ExitMountCreature(Player.PhotonOwnerId);

        if (brain.cage != null)
        {
            brain.cage.ParkCreature(brain.transform);
        }
    }
}

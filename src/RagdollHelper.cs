using UnityEngine;

/// <summary>
/// RagdollHelper was used in the Character Modeling scenes to show how ragdolling of the armor would work as part of an after effect of being killed.
/// </summary>
public class RagdollHelper : MonoBehaviour {

    //List of components to disable when ragdolled
    public MonoBehaviour[] behavioursToDisable;
    //The space ragdoll
    public GameObject ragdollBody;
    //Using left-mouse button to test ragdolls in the scene
    public bool isRagdoll;
    //Configurable forces for space/arm ragdolls
    public float ragdollForceBody = 200f, ragdollForceArm = 80f;

    /// <summary>
    /// Using left-mouse button to test ragdolls in the scene.
    /// </summary>
    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(ray, out hit)) {
                if (hit.rigidbody != null) {
                    Ragdoll(hit.rigidbody, hit.point, -hit.normal, IsBody(hit.rigidbody));
                }
            }
        }
    }

    /// <summary>
    /// Determines if we've hit the space suit or not.
    /// </summary>
    /// <returns><c>true</c>, if hit body, <c>false</c> otherwise.</returns>
    /// <param name="rb">Rigidbody</param>
    bool IsBody(Rigidbody rb) {
        // A hit on the root or ragdollBody rigidbody counts as the body. Any other rigidbody gets
        // the smaller arm force.
        return rb == GetComponent<Rigidbody>() || rb == ragdollBody.GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Ragdoll the specified rigidbody after a hit, release all other constraints/components on "living-suit."
    /// </summary>
    /// <param name="rb">Rigidbody to hit</param>
    /// <param name="hitPosition">Hit position.</param>
    /// <param name="hitDirection">Hit direction.</param>
    void Ragdoll(Rigidbody rb, Vector3 hitPosition, Vector3 hitDirection, bool isBody) {
        // Only the first hit switches the character to ragdoll. Later hits only add force.
        if (!isRagdoll) {
            DestroyComponents();
            SetKinematic(false);
            isRagdoll = true;
        }

        if (isBody) {
            // The force is an impulse along the reversed surface normal, so the hit pushes into
            // the surface.
            ragdollBody.GetComponent<Rigidbody>().AddForceAtPosition(hitDirection * ragdollForceBody, hitPosition, ForceMode.Impulse);
        } else {
            rb.AddForceAtPosition(hitDirection * ragdollForceArm, hitPosition, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Disables the components.
    /// </summary>
    void DestroyComponents() {
        // These components are disabled, not destroyed. The root rigidbody is made kinematic and
        // its collider turned off so they do not act alongside the ragdoll parts.
        foreach (MonoBehaviour script in behavioursToDisable) {
            script.enabled = false;
        }
        GetComponent<Animator>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;
        GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// Sets the kinematic value of all rigidbodies and component colliders.
    /// </summary>
    /// <param name="newValue">New value.</param>
    void SetKinematic(bool newValue) {
        Rigidbody[] bodies = ragdollBody.GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody rb in bodies) {
            rb.isKinematic = newValue;
            // Every rigidbody under ragdollBody is expected to have a Collider on the same
            // GameObject.
            rb.GetComponent<Collider>().enabled = true;
        }
    }
}

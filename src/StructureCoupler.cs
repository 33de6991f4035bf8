/*
 * Tracks a coupler's state as 0 for disabled, 1 for joint or 2 for open, and hides the object only
 * in the joint state.
 */
using UnityEngine;

public class StructureCoupler : MonoBehaviour {

    public int state;

    public void SetCouplerState(int newState)
    {
        // Any value other than 0, 1 or 2 leaves both the state and the visibility unchanged.
        switch (newState)
        {
            case 0: // Disabled
                gameObject.SetActive(true);
                state = 0;
                break;
            case 1: // Joint
                gameObject.SetActive(false);
                state = 1;
                break;
            case 2: // Open
                gameObject.SetActive(true);
                state = 2;
                break;
        }
    }

    /// <summary>
    /// Has the same effect as SetCouplerState(1).
    /// </summary>
    public void ChangeCapToJoint()
    {
        gameObject.SetActive(false);
        state = 1;
    }
}

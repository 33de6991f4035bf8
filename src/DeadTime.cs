using System;

public class DeadTime : UnityEngine.MonoBehaviour
{
    #region Fields

    /// <summary>
    /// The time before the object will be destroyed.
    /// </summary>
    public float deadTime = 1.5f;

    /// <summary>
    /// Whether the object to delete is pointed to the root transform, or is the same object as this behaviour.
    /// True if the object is pointed to the root transform
    /// </summary>
    public bool destroyRoot = false;

    #endregion Fields

    #region Methods

    /// <summary>
    /// Destroy is scheduled once here, so later changes to deadTime or destroyRoot have no effect.
    /// </summary>
    private void Awake()
    {
        if (destroyRoot == false)
        {
            UnityEngine.Object.Destroy(base.gameObject, deadTime);
        }
        else
        {
            // The root is this object itself when it has no parent.
            UnityEngine.Object.Destroy(base.transform.root.gameObject, deadTime);
        }
    }

    #endregion Methods
}

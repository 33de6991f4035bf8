using UnityEngine;

/// <summary>
/// Makes this transform trail a target with spring-driven offsets. Springs are stepped in
/// FixedUpdate and applied in LateUpdate.
/// </summary>
public class SpringMovement : MonoBehaviour
{	
	// the update mode (The position of the spring follows what kind of time, normal deltaTime or fixedDeltaTime)
	public vp_Spring.UpdateMode PositionUpdateMode;
	protected vp_Spring m_PositionSpring = null;
	public vp_Spring.UpdateMode RotationUpdateMode;
	protected vp_Spring m_RotationSpring = null;
	public Transform target;

	[Header("Position Spring")]
    // offset that needs to be added to anchor for position
	public Vector3 PositionOffset = Vector3.zero;
	[Range(0, 0.1f)]
	public float PositionSpringStiffness = 0.01f;		// how fast the spring reacts to velocity changes
	[Range(0, 1f)]
	public float PositionSpringDamping = 0.25f;			// how much the spring is used to its rest state over time
	// amount of weapon sway from input, higher = more sway
	[Range(0, 10)]
	public float PositionInputVelocityScale = 1f;
	// maximum weapon sway from input
	public float PositionMaxInputVelocity = 25f;

	[Header("Rotation Spring")]
	// offset that needs to be added to anchor for rotation
	public Vector3 RotationOffset = Vector3.zero;
	[Range(0, 0.1f)]
	public float RotationSpringStiffness = 0.01f;		// how fast the spring reacts to velocity changes
	[Range(0, 1f)]
	public float RotationSpringDamping = 0.25f;			// how much the spring is used to its rest state over time
	// amount of weapon sway from input, higher = more sway
	[Range(0, 10)]
	public float RotationInputVelocityScale = 1f;
	// maximum weapon sway from input
	public float RotationMaxInputVelocity = 15f;
    
	[Header("Forces")]
    // test forces, "V", "B", "N" and "M" activate them in the game 
	public Vector3 positionalForce = Vector3.up;
	public int positionalDuration = 10;
	public Vector3 angularForce = Vector3.right;
	public int angularDuration = 10;
	
	public void Start () 
	{
		m_PositionSpring = new vp_Spring(transform, vp_Spring.UpdateMode.Position, true);
		m_PositionSpring.RestState = PositionOffset;

		m_RotationSpring = new vp_Spring(transform, vp_Spring.UpdateMode.Rotation, true);
		m_RotationSpring.RestState = RotationOffset;

		// Snap before Refresh. Snap zeroes state and motion, then Refresh pushes the inspector
		// stiffness and damping into the new springs.
		SnapSprings();
		Refresh();
	}
    
	void OnDrawGizmos()
	{

	}

	public void Update()
	{
        UpdateInput();
	}

    // physics increments happen only in FixedUpdate()
	public void FixedUpdate()
	{
		UpdateSprings();
	}

	public void LateUpdate()
	{
		// With no target the transform stays wherever the springs last left it.
		if(target == null)
			return;

		// Copy the target's world pose first, then add the spring offsets in local space.
		// Reordering these would let the target's pose overwrite the offset.
		transform.position = target.position;
		transform.localPosition = transform.localPosition + m_PositionSpring.State;
		transform.rotation = target.rotation;
		// The rotation spring state is added as Euler degrees on top of the target's rotation.
		transform.localEulerAngles = transform.localEulerAngles + m_RotationSpring.State;
	}

    // changing settings during play mode
	void UpdateInput()
	{
		// Debug keys: R re-reads inspector values and T snaps both springs to rest.
		if(Input.GetKeyDown("r"))
		{
			Refresh();
		}
		if(Input.GetKeyDown("t"))
		{
			SnapSprings();
		}

        if(Input.GetKeyDown("v"))
            AddForce(positionalForce);

        if(Input.GetKeyDown("b"))
            AddSoftForce(positionalForce, positionalDuration);

        if(Input.GetKeyDown("n"))
            AddAngularForce(angularForce);

        if(Input.GetKeyDown("m"))
            AddSoftAngularForce(angularForce, angularDuration);
	}

	// called to add positional force, should be added in Update() unless you use a fixed interval, in which case it should be in FixedUpdate(), E.G. AddForce(Vector3.up * 5 * vp_TimeUtility.AdjustedTimeScale);
	public virtual void AddForce(Vector3 force)
	{
		m_PositionSpring.AddForce( force);
	}

	public virtual void AddForce(float x, float y, float z)
	{
		AddForce(new Vector3(x, y, z));
	}

	// called to add positional and angular forces, should be added in Update() unless you use a fixed interval, in which case it should be in FixedUpdate()
	public virtual void AddForce(Vector3 positional, Vector3 angular)
	{
		m_PositionSpring.AddForce(positional);
		m_RotationSpring.AddForce(angular);
	}

	// called to add angular force, should be added in Update() unless you use a fixed interval, in which case it should be in FixedUpdate(), E.G. AddForce(new Vector3(0, 0, 50) * 5 * vp_TimeUtility.AdjustedTimeScale);
	public virtual void AddAngularForce(Vector3 angular)
	{
		m_RotationSpring.AddForce(angular);
	}

	public virtual void AddForce(float xPos, float yPos, float zPos, float xRot, float yRot, float zRot)
	{
		AddForce(new Vector3(xPos, yPos, zPos), new Vector3(xRot, yRot, zRot));
	}

	// has the same effect as AddForce() except the force is spread out over the given number of frames
	public virtual void AddSoftForce(Vector3 force, int frames)
	{
		m_PositionSpring.AddSoftForce(force, frames);
	}
	public virtual void AddSoftAngularForce(Vector3 force, int frames)
	{
		m_RotationSpring.AddSoftForce(force, frames);
	}
	public virtual void AddSoftForce(float x, float y, float z, int frames)
	{
		AddSoftForce(new Vector3(x, y, z), frames);
	}

	public virtual void AddSoftForce(Vector3 positional, Vector3 angular, int frames)
	{
		m_PositionSpring.AddSoftForce(positional, frames);
		m_RotationSpring.AddSoftForce(angular, frames);
	}

	public virtual void AddSoftForce(float xPos, float yPos, float zPos, float xRot, float yRot, float zRot, int frames)
	{
		AddSoftForce(new Vector3(xPos, yPos, zPos), new Vector3(xRot, yRot, zRot), frames);
	}

	// called every physics step
	protected void UpdateSprings()
	{
		m_PositionSpring.FixedUpdate();
		m_RotationSpring.FixedUpdate();	
	}

    // reset the spring to its rest state
	public virtual void ResetSprings(float positionReset, float rotationReset, float positionPauseTime = 0.0f, float rotationPauseTime = 0.0f)
	{
		// Each reset factor is a lerp weight in 0..1. For example, 0.5 moves the state halfway to
		// rest and 1 snaps it to rest.
		m_PositionSpring.State = Vector3.Lerp(m_PositionSpring.State, m_PositionSpring.RestState, positionReset);
		m_RotationSpring.State = Vector3.Lerp(m_RotationSpring.State, m_RotationSpring.RestState, rotationReset);
		// A pause time of zero skips the velocity fade-in entirely.
		if(positionPauseTime != 0.0f) 
			m_PositionSpring.ForceVelocityFadeIn(positionPauseTime);
		if(rotationPauseTime != 0.0f) 
			m_RotationSpring.ForceVelocityFadeIn(rotationPauseTime);
    }

	// used for when making changes in editor, but not when changing settings through code
	public void Refresh()
	{
		// Null checks let Refresh run from the inspector before Start has created the springs.
		if(m_PositionSpring != null)
		{
			m_PositionSpring.Stiffness = new Vector3 (PositionSpringStiffness, PositionSpringStiffness, PositionSpringStiffness) ;
			// The inspector value is inverted before it reaches the spring. For example, a damping
			// of 0.25 becomes 0.75 per axis.
			m_PositionSpring.Damping = Vector3.one - new Vector3 (PositionSpringDamping, PositionSpringDamping, PositionSpringDamping);
			m_PositionSpring.RestState = PositionOffset;
		}

		if(m_RotationSpring != null)
		{    
			m_RotationSpring.Stiffness = new Vector3 (RotationSpringStiffness, RotationSpringStiffness, RotationSpringStiffness) ;
			m_RotationSpring.Damping = Vector3.one - new Vector3 (RotationSpringDamping, RotationSpringDamping, RotationSpringDamping);
			m_RotationSpring.RestState = RotationOffset;
		}
	}

	// snaps the spring to its rest state with no forces
	protected virtual void SnapSprings()
	{ 
		if(m_PositionSpring != null)
		{
			m_PositionSpring.RestState = PositionOffset;
			m_PositionSpring.State = PositionOffset;
			m_PositionSpring.Stop(true);
		}
		
		if(m_RotationSpring != null)
		{
			m_RotationSpring.RestState = RotationOffset;
			m_RotationSpring.State = RotationOffset;
			m_RotationSpring.Stop(true);
		}
		
		// The local pose is cleared because LateUpdate rebuilds it from the target each frame.
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;
	}

	// stops the spring instantly without snapping
	protected virtual void StopSprings()
	{
		if(m_PositionSpring != null)
			m_PositionSpring.Stop(true);
		if(m_RotationSpring != null)
			m_RotationSpring.Stop(true);
	}
}

/*
 * Moves a placement preview and checks whether the spot is valid. The placing client's build
 * manager feeds it ground hits through UpdatePosition. Update snaps x and z to the build grid,
 * then either tilts the icon child to fit the ground (oriented mode) or lifts the whole object
 * above the terrain's highest point (upright mode), and reports the result to the manager. Overlap
 * triggers and nearby structures of the blockingStructure type also make the spot invalid. Other
 * clients get the target pose through Photon and only ease toward it, and LockAtCoupler freezes
 * the icon in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildIcon : MonoBehaviour
{
  [Header("Common Settings")]
  public PlayerBuildManager.EBuildType buildType;
  public LayerMask overlapMask;
  public Transform blockingSpherePrefab;
  public Transform groundNode;
  [Header("Orient Settings")]
  public Transform icon;
  public LayerMask groundLayerMask;
  public Transform[] raycastTargets;
  private float m_nextUpdateTime;
  [Header("Debug")]
  public bool drawGizmos;
  public string blockingStructure = string.Empty;
  public float blockingDistance = 500f;
  public float movementSpeed = 10f;
  public float rotationSpeed = 5f;
  [Header("Mode")]
  public bool orientToGround = true;
  public float updateRate = 0.2f;
  [Header("Upright Settings")]
  public float boxDiameter = 10f;
  public float maxHeightOffGround = 2f;
  private Vector3 groundPosition = Vector3.zero;
  private Vector3 m_desiredPosition = Vector3.zero;
  private Quaternion m_desiredRotation = Quaternion.identity;
  private Quaternion m_desiredOrientation = Quaternion.identity;
  private Vector3 m_desiredNormal = Vector3.up;
  private Vector2 m_limits = Vector2.zero;
  /// <summary>
  /// Colliders on overlapMask layers that are touching the icon; the trigger callbacks add and
  /// remove them.
  /// </summary>
  private List<Collider> overlappingStructures = new List<Collider>();
  private List<Transform> blockingSpheres = new List<Transform>();
  private bool m_locked;
  private float m_desiredHeight;

  public PlayerBuildManager buildManager { get; set; }

  public Vector3 desiredNormal
  {
    get
    {
      return this.m_desiredNormal;
    }
  }

  public Quaternion finalRotation
  {
    get
    {
      return this.m_desiredOrientation;
    }
  }

  public Vector3 finalPosition
  {
    get
    {
      return this.m_desiredPosition;
    }
  }

  private bool hasReceivedFirstPhotonUpdate { get; set; }

  private bool isOverlapping
  {
    get
    {
      if (this.overlappingStructures.Count <= 0)
        return false;
      // Colliders that were destroyed while inside are removed here before the count is taken.
      for (int index = 0; index < this.overlappingStructures.Count; ++index)
      {
        if (this.overlappingStructures[index] == null)
        {
          this.overlappingStructures.RemoveAt(index);
          --index;
        }
      }
      return this.overlappingStructures.Count > 0;
    }
  }

  private bool isNearBlockingStructure { get; set; }

  private string invalidReason
  {
    get
    {
      // Checked in priority order; the last message is the fallback for slope and height-range
      // failures, which have no flag of their own.
      if (this.isNearBlockingStructure)
        return "Too close to existing " + this.blockingStructure;
      if (this.isOverlapping)
        return "Is overlapping another object";
      return "The ground is too uneven";
    }
  }

  private void Start()
  {
    if (!(this.buildManager != null) && this.hasReceivedFirstPhotonUpdate)
      return;
    this.m_desiredPosition = this.transform.position;
    this.m_desiredRotation = this.transform.rotation;
    this.m_desiredOrientation = Quaternion.identity;
  }

  private void OnDrawGizmos()
  {
    if (!this.drawGizmos || !Application.isPlaying)
      return;
    Gizmos.color = Color.red;
    Gizmos.DrawWireSphere(this.transform.position.SetHeight(this.m_limits.x), 1f);
    Gizmos.color = Color.green;
    Gizmos.DrawWireSphere(this.transform.position.SetHeight(this.m_limits.y), 1f);
  }

  private void Update()
  {
    // A locked icon stays where LockAtCoupler left it: no snapping, validation or easing runs.
    if (this.m_locked)
      return;
    // Only the placing client has a buildManager; the other copies skip this work and ease toward
    // the values they received.
    if (this.buildManager != null)
    {
      this.CheckForBlockingStructure();
      // Rounds to the nearest grid line, for example a ground x of 13.7 with a spacing of 5 gives
      // round(2.74) = 3, so x becomes 15.
      this.m_desiredPosition.x = Mathf.Round(this.groundPosition.x / this.buildManager.gridSpacing.x) * this.buildManager.gridSpacing.x;
      this.m_desiredPosition.z = Mathf.Round(this.groundPosition.z / this.buildManager.gridSpacing.z) * this.buildManager.gridSpacing.z;
      if (this.orientToGround && this.icon != null)
        this.UpdateOrientedStructure();
      else
        this.UpdateUprightStructure();
      if (Input.GetKeyDown(KeyCode.P))
      {
        Debug.Log("Current Limits: " + this.m_limits + ", Height Diff: " + (this.m_limits.y - this.m_limits.x));
        Debug.Break();
      }
    }
    // Each frame closes a fraction of the remaining gap, so the preview glides toward the target
    // instead of jumping to it.
    this.transform.position = Vector3.Lerp(this.transform.position, this.m_desiredPosition, Time.deltaTime * this.movementSpeed);
    this.transform.rotation = Quaternion.Slerp(this.transform.rotation, this.m_desiredRotation, Time.deltaTime * this.rotationSpeed);
    if (!this.orientToGround || !(this.icon != null))
      return;
    // Only the icon child gets the ground tilt, so the root keeps just a yaw about world up.
    this.icon.transform.rotation = Quaternion.Slerp(this.icon.transform.rotation, this.m_desiredOrientation, Time.deltaTime * this.rotationSpeed);
  }

  private void CheckForBlockingStructure()
  {
    if (string.IsNullOrEmpty(this.blockingStructure))
      return;
    // The loop below filters this list in place, keeping only structures of the blocking type
    // within blockingDistance of the icon.
    List<StructureObject> immediateChildrenComponents = World.StructureParent.GetImmediateChildrenComponents<StructureObject>();
    for (int index = 0; index < immediateChildrenComponents.Count; ++index)
    {
      if (immediateChildrenComponents[index].type != this.blockingStructure || Vector3.Distance(immediateChildrenComponents[index].transform.position, this.transform.position) > this.blockingDistance)
      {
        immediateChildrenComponents.RemoveAt(index);
        --index;
      }
    }
    // The sphere pool only grows; spheres beyond the current count are disabled below, not
    // destroyed.
    if (immediateChildrenComponents.Count > this.blockingSpheres.Count)
    {
      int missingSpheres = immediateChildrenComponents.Count - this.blockingSpheres.Count;
      for (int index = 0; index < missingSpheres; ++index)
      {
        this.blockingSpheres.Add(UnityEngine.Object.Instantiate((UnityEngine.Object) this.blockingSpherePrefab, Vector3.zero, Quaternion.identity) as Transform);
        this.blockingSpheres[this.blockingSpheres.Count - 1].parent = this.transform;
      }
    }
    for (int index = 0; index < this.blockingSpheres.Count; ++index)
    {
      if (index < immediateChildrenComponents.Count)
      {
        this.blockingSpheres[index].gameObject.SetActive(true);
        this.blockingSpheres[index].position = immediateChildrenComponents[index].transform.position;
        this.blockingSpheres[index].localScale = Vector3.one * this.blockingDistance;
      }
      else
        this.blockingSpheres[index].gameObject.SetActive(false);
    }
    this.isNearBlockingStructure = immediateChildrenComponents.Count > 0;
  }

  private void OnTriggerEnter(Collider other)
  {
    // Tests the other collider's layer bit in the mask; layer 8, for example, checks bit value
    // 256.
    if ((this.overlapMask.value & 1 << other.gameObject.layer) == 0)
      return;
    this.overlappingStructures.Add(other);
  }

  private void OnTriggerExit(Collider other)
  {
    if ((this.overlapMask.value & 1 << other.gameObject.layer) == 0)
      return;
    this.overlappingStructures.Remove(other);
  }

  private void UpdateOrientedStructure()
  {
    // The raycasts run at most once every updateRate seconds; between runs the last height and
    // normal are reused.
    if (this.raycastTargets.Length > 0 && Time.time > this.m_nextUpdateTime)
    {
      this.m_nextUpdateTime = Time.time + this.updateRate;
      this.UpdateOrientation();
    }
    this.m_desiredPosition.y = this.m_desiredHeight;
    this.m_desiredRotation = Quaternion.AngleAxis(this.buildManager.userRotation, Vector3.up);
    // The combined rotation first applies the yaw, then tilts world up onto the ground normal.
    this.m_desiredOrientation = Quaternion.FromToRotation(Vector3.up, this.m_desiredNormal) * this.m_desiredRotation;
    // For JOINT builds this method only ever reports invalid states; otherwise it leaves the
    // manager's state as it is.
    if (this.isOverlapping || this.isNearBlockingStructure)
      this.buildManager.SetInvalidBuild(this.invalidReason, false);
    else if (this.buildType != PlayerBuildManager.EBuildType.JOINT)
    {
      // 0.75 is the cosine of about 41 degrees, the steepest ground slope accepted.
      if (Vector3.Dot(this.desiredNormal, Vector3.up) < 0.75)
        this.buildManager.SetInvalidBuild(this.invalidReason, false);
      else
        this.buildManager.SetValidBuild(false);
    }
  }

  private void UpdateUprightStructure()
  {
    if (TerrainDeformer.Me)
    {
      // x holds the lowest and y the highest terrain height in a box boxDiameter wide around the
      // icon.
      this.m_limits = TerrainDeformer.Me.GetMinMaxHeights(this.transform.position, this.boxDiameter);
      float groundNodeOffset = this.groundNode != null ? this.transform.position.y - this.groundNode.position.y : 0.0f;
      // Rounds up, so the base clears the highest point: with a highest point of 12.3, an offset
      // of 1 and a spacing of 2, ceil(13.3 / 2) = 7, so y becomes 14.
      this.m_desiredPosition.y = Mathf.Ceil((this.m_limits.y + groundNodeOffset) / this.buildManager.gridSpacing.y) * this.buildManager.gridSpacing.y;
      if (this.isOverlapping || this.isNearBlockingStructure)
        this.buildManager.SetInvalidBuild(this.invalidReason, false);
      else if (this.buildType != PlayerBuildManager.EBuildType.JOINT)
      {
        // Fails when the terrain inside the box varies too much: with a lowest point of 10 and a
        // maxHeightOffGround of 2, a highest point of 12.3 is invalid.
        if ((double) this.m_limits.y > (double) this.m_limits.x + (double) this.maxHeightOffGround)
          this.buildManager.SetInvalidBuild(this.invalidReason, false);
        else
          this.buildManager.SetValidBuild(false);
      }
    }
    else
    {
      // Without terrain data the preview sits one grid step above the hit, rounded to the grid,
      // and is always invalid.
      this.m_desiredPosition.y = this.groundPosition.y + this.buildManager.gridSpacing.y;
      this.m_desiredPosition.y = Mathf.Round(this.m_desiredPosition.y / this.buildManager.gridSpacing.y) * this.buildManager.gridSpacing.y;
      this.buildManager.SetInvalidBuild("Cannot load terrain data", false);
    }
    this.m_desiredRotation = Quaternion.AngleAxis(this.buildManager.userRotation, Vector3.up);
    this.m_desiredOrientation = this.m_desiredRotation;
  }

  private void UpdateOrientation()
  {
    Vector3[] positions = new Vector3[this.raycastTargets.Length];
    RaycastHit hitInfo;
    for (int index = 0; index < this.raycastTargets.Length; ++index)
      positions[index] = !Physics.Raycast(this.raycastTargets[index].position + Vector3.up * 10f, -Vector3.up, out hitInfo, 100f, (int) this.groundLayerMask) ? this.raycastTargets[index].position : hitInfo.point;
    this.m_desiredHeight = this.GetAverageHeight(positions);
    this.m_desiredNormal = this.GetPlaneNormal(positions);
  }

  private float GetAverageHeight(Vector3[] positions)
  {
    float heightSum = 0.0f;
    for (int index = 0; index < positions.Length; ++index)
      heightSum += positions[index].y;
    // Callers pass a non-empty array; an empty one would divide 0 by 0, which gives NaN for
    // floats.
    return heightSum / positions.Length;
  }

  private Vector3 GetPlaneNormal(Vector3[] positions)
  {
    // Each point adds a tilt: the rotation from its direction flattened onto the plane at right
    // angles to transform.up, to its real direction. These tilts are applied one after another to
    // world up.
    Vector3 normal = Vector3.up;
    for (int index = 0; index < positions.Length; ++index)
    {
      Vector3 from = positions[index] - this.transform.position;
      Vector3 onNormal = this.transform.up;
      Vector3 flattened = from;
      Vector3.OrthoNormalize(ref onNormal, ref flattened);
      Quaternion tilt = Quaternion.FromToRotation(flattened, from);
      normal = tilt * normal;
    }
    return normal;
  }

  public void UpdatePosition(RaycastHit hit, bool useGroundNodeOffset)
  {
    // A new ground hit always unlocks the icon.
    this.m_locked = false;
    this.groundPosition = hit.point;
    if (useGroundNodeOffset && this.groundNode != null)
      this.groundPosition += this.transform.position - this.groundNode.position;
    if (!this.orientToGround || this.raycastTargets.Length > 0)
      return;
    // In oriented mode with no raycast targets, the hit's own height and surface normal are used
    // directly.
    this.m_desiredHeight = hit.point.y;
    this.m_desiredNormal = hit.normal;
  }

  public bool LockAtCoupler(out string reason)
  {
    this.m_locked = true;
    if (this.icon != null)
      this.icon.localRotation = Quaternion.identity;
    this.CheckForBlockingStructure();
    // The reason is only meaningful when the method returns false.
    reason = this.invalidReason;
    return !(this.isOverlapping || this.isNearBlockingStructure);
  }

  public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
  {
    if (stream.isWriting)
    {
      // Photon streams values by position, so this write order must match the read order below.
      stream.SendNext(this.m_desiredPosition);
      stream.SendNext(this.m_desiredRotation);
      stream.SendNext(this.m_desiredOrientation);
      stream.SendNext(this.m_locked);
      stream.SendNext(this.transform.position);
      stream.SendNext(this.transform.rotation);
    }
    else
    {
      this.m_desiredPosition = (Vector3) stream.ReceiveNext();
      this.m_desiredRotation = (Quaternion) stream.ReceiveNext();
      this.m_desiredOrientation = (Quaternion) stream.ReceiveNext();
      this.m_locked = (bool) stream.ReceiveNext();
      Vector3 position = (Vector3) stream.ReceiveNext();
      Quaternion rotation = (Quaternion) stream.ReceiveNext();
      // The transform snaps to the sent pose only on the first update or while the icon is locked;
      // otherwise Update eases toward the received targets.
      if (!this.m_locked)
      {
        if (this.hasReceivedFirstPhotonUpdate)
          return;
      }
      this.hasReceivedFirstPhotonUpdate = true;
      this.transform.position = position;
      this.transform.rotation = rotation;
      if (!(this.icon != null))
        return;
      this.icon.localRotation = Quaternion.identity;
    }
  }
}

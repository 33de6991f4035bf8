/*
 * Plans short detours for agents around obstacle clusters, each a closed loop of node positions,
 * and looks up stored breadcrumb paths by name. GetPathToTarget is the entry point. GetBestPath
 * first moves the goal to a reachable spot. It then either continues a detour through
 * Get_IOAS_Update, or fires two parallel rays toward the goal and, on hitting a cluster, picks a
 * node with GetNextBestNode and starts a detour. Detour progress lives in the fields of the IOAS
 * object passed in on every call. RaycastTest returns an IOASCollider id that other methods use as
 * an index into clusters, so it must match the index AddCluster returned.
 */
using System.Collections.Generic;
using UnityEngine;


public class AINodeControl : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so if several instances exist, the last one to wake is the one reached through
    /// this field.
    /// </summary>
    public static AINodeControl Instance;
    /// <summary>
    /// A cluster's id is its position in this list. SetTargetToClosestValidPosition and
    /// AnyLinesIntersect skip null entries; the index-based lookups do not.
    /// </summary>
    private List<IOASCluster> clusters = new List<IOASCluster>();
    private List<BCP> bcps = new List<BCP>();

    [Header("Debug")]
    public bool showDebugLines;

    [Header("Cluster Controls")]
    public LayerMask AICollisionMask;
    
    void Awake()
    {
        Instance = this;
    }


    /// <summary>
    /// Returns the intermediate waypoints only: empty means go straight. The IOAS object carries
    /// avoidance state between calls and is changed here, and endPos is moved out of a cluster it
    /// lies in.
    /// </summary>
    private List<Vector3>GetBestPath(Vector3 startPos, ref Vector3 endPos, IOAS_struct IOAS)
    {
        // The goal is moved before any raycast, so the line of sight and the end point appended by
        // GetPathToTarget both use the moved point.
        endPos = SetTargetToClosestValidPosition(startPos, endPos, IOAS.raycast_legspan);

        // If the monster is already navigating around an obstacle we need to continue 
        // until it can go straight again
        if (IOAS.active)
        {
            return Get_IOAS_Update(startPos, endPos, IOAS);
        }

        // This vector is both the ray direction and the reference line used to choose which node
        // to head for.
        Vector3 linebetweenStartAndFinal = endPos - startPos;

        // Check to see if there is an obstacle in the way
        int id = RaycastTest(startPos, IOAS.raycast_legspan, IOAS.raycast_distance, linebetweenStartAndFinal);

        List<Vector3> targetsToReturn = new List<Vector3>();

        // -1 is RaycastTest's result when neither ray hit an IOASCollider.
        if (id == -1)
        {
            // there is no obstacle in the way, go straight to target
            return targetsToReturn;
        }
        else
        {
            // something is in the way, need to find path around the obstacle.
            // first determine which side is the better way to go
            int nextBestNodeId = GetNextBestNode(id, startPos, linebetweenStartAndFinal, IOAS);

            // Recording the detour makes the next call take the IOAS.active branch, so the agent
            // keeps working around this cluster instead of choosing a side from scratch.
            StartObstacleAvoidanceSequence(id, nextBestNodeId, IOAS);

            // The waypoint sits node_offset along the node's forward vector, not on the node
            // itself.
            targetsToReturn.Add(GetNodePositionWithOffset(id, nextBestNodeId, IOAS.node_offset));

            return targetsToReturn;
        }
    }

    /// <summary>
    /// Finds the cluster whose center is nearest p, then tests the segment from p to each of its
    /// nodes against every edge of the loop. If any such segment crosses an edge, p is returned
    /// unchanged. Otherwise p is projected onto the line through its nearest node and whichever
    /// neighbor of that node is nearer. The result is pushed characterLegSpan further,
    /// horizontally, in the direction from p to that foot point. With no non-null clusters, p is
    /// returned as is.
    /// </summary>
    private Vector3 SetTargetToClosestValidPosition(Vector3 s, Vector3 p, float characterLegSpan)
    {
        int idx = -1;
        float minDist = 0;
        float dist = 0;

        for (int i = 0; i < clusters.Count; ++i)
        {
            if (clusters[i] != null)
            {
                dist = Vector3.Distance(p, clusters[i].GetClusterCenter());
                // idx == -1 makes the first non-null cluster the starting best.
                if (idx == -1 || dist < minDist)
                {
                    minDist = dist;
                    idx = i;
                }
            }
        }

        if (idx != -1)
        {
            List<Vector3> nodePositions = clusters[idx].GetNodePositions();
            int nodeIdx = -1;
            for (int i = 0; i < nodePositions.Count; ++i)
            {
                for (int j = 0; j < nodePositions.Count; ++j)
                {
                    // (j + 1) % Count wraps the last node back to the first, so the edges form a
                    // closed loop.
                    if (DoLinesIntersect(p, nodePositions[i], nodePositions[j], nodePositions[(j + 1) % nodePositions.Count]))
                    {
                        return p;
                    }
                }

                dist = Vector3.Distance(p, nodePositions[i]);
                if (nodeIdx == -1 || dist < minDist)
                {
                    minDist = dist;
                    nodeIdx = i;
                }
            }
            int adjacentNodeIdx = 0;
            // Neighbors wrap around the loop: with 5 nodes, node 0 has pre 4 and post 1.
            int preIdx = nodeIdx == 0 ? nodePositions.Count - 1 : nodeIdx - 1;
            int postIdx = nodeIdx == nodePositions.Count - 1 ? 0 : nodeIdx + 1;

            if (Vector3.Distance(p, nodePositions[preIdx]) < Vector3.Distance(p, nodePositions[postIdx]))
            {
                adjacentNodeIdx = preIdx;
            }
            else
            {
                adjacentNodeIdx = postIdx;
            }
           
            Vector3 centerToAdj = nodePositions[adjacentNodeIdx] - nodePositions[nodeIdx];
            Vector3 centerToP = p - nodePositions[nodeIdx];

            // Projecting onto the neighbor direction gives the foot of the perpendicular from p
            // onto the infinite line through both nodes; it can lie beyond either node.
            Vector3 adjDirOfCenterToP = Vector3.Project(centerToP, centerToAdj);

            Vector3 closestPointOnLineSegment = nodePositions[nodeIdx] + adjDirOfCenterToP;

            // Example: nearest node (0,0,0), neighbor (10,0,0), p (3,0,1), leg span 2. The foot is
            // (3,0,0), newDir is (0,0,-1) and the result is (3,0,-2). If p already lies on the
            // line, newDir normalizes to zero and the foot itself is returned.
            Vector3 newDir = closestPointOnLineSegment - p;
            // Zeroing y keeps the push level, so height differences between p and the nodes don't
            // raise or sink the goal.
            newDir.y = 0.0f;
            newDir.Normalize();

            if (showDebugLines)
            {
                Debug.DrawLine(nodePositions[nodeIdx], p, Color.yellow);
                Debug.DrawLine(nodePositions[nodeIdx], closestPointOnLineSegment, Color.yellow);
                Debug.DrawLine(nodePositions[nodeIdx], closestPointOnLineSegment + newDir * characterLegSpan, Color.yellow);
            }
            return closestPointOnLineSegment + newDir * characterLegSpan;
        }
        return p;
    }

    private void StartObstacleAvoidanceSequence(int clusterID, int pointID, IOAS_struct IOAS)
    {
        // These three fields are the detour state read by GetBestPath, Get_IOAS_Update and
        // GetNextBestNode.
        IOAS.active = true;
        IOAS.clusterID = clusterID;
        IOAS.nextPoint = pointID;

    }

    private void StopObstacleAvoidanceSequence(IOAS_struct IOAS)
    {
        IOAS.active = false;
        // -1 marks no cluster and no node.
        IOAS.clusterID = -1;
        IOAS.nextPoint = -1;

    }

    /// <summary>
    /// Runs only while a detour is active, and casts again toward the goal, with three outcomes. If
    /// the same cluster still blocks, the agent keeps heading for the current node, or advances
    /// once within node_thresh of it. If nothing blocks, the detour ends and no waypoint is
    /// returned. If a different cluster blocks, the detour restarts around that one.
    /// </summary>
    private List<Vector3> Get_IOAS_Update(Vector3 startPos, Vector3 endPos, IOAS_struct IOAS)
    {
        List<Vector3> targetsToReturn = new List<Vector3>();

        Vector3 lineOfSight = endPos - startPos;

        int id = RaycastTest(startPos, IOAS.raycast_legspan, IOAS.raycast_distance, lineOfSight);

        // We are avoiding this particular obstacle at the moment
        if (id == IOAS.clusterID)
        {
            // See if we've reached our next position yet
            if (GetHorizontalDistance(startPos, IOAS.nextPosition) > IOAS.node_thresh)
            {
                // continue path to next position
                targetsToReturn.Add(GetNodePositionWithOffset(IOAS.clusterID, IOAS.nextPoint, IOAS.node_offset));
                return targetsToReturn;
            }
            else
            {
                // reached it, move on to the next node
                IOAS.nextPoint = GetNextBestNode(IOAS.clusterID, startPos, lineOfSight, IOAS);
                targetsToReturn.Add(GetNodePositionWithOffset(IOAS.clusterID, IOAS.nextPoint, IOAS.node_offset));
                return targetsToReturn;
            }
        }
        // there is no obstacle in the way at all, go straight to the target
        else if (id == -1)
        {
            StopObstacleAvoidanceSequence(IOAS);
            return targetsToReturn;
        }
        // we are avoiding some obstacle, but there is another obstacle in the way
        else
        {
            // Stopping first clears active, so GetNextBestNode below searches every node of the
            // new cluster. Otherwise it would only check neighbors of a node index from the old
            // one.
            StopObstacleAvoidanceSequence(IOAS);

            int nextBestNodeId = GetNextBestNode(id, startPos, lineOfSight, IOAS);

            StartObstacleAvoidanceSequence(id, nextBestNodeId, IOAS);

            targetsToReturn.Add(GetNodePositionWithOffset(id, nextBestNodeId, IOAS.node_offset));

            return targetsToReturn;
        }


    }

    /// <summary>
    /// Casts two parallel rays along lineOfSight for raycastDistance, one from each side of
    /// startPos at legSpan. Returns the IOASCollider id of the nearer qualifying hit, or -1 if
    /// neither ray hits an object carrying one.
    /// </summary>
    private int RaycastTest(Vector3 startPos, float legSpan, float raycastDistance, Vector3 lineOfSight)
    {
        int id = -1;

        // The cross product with world up is horizontal and perpendicular to the line of sight;
        // for lineOfSight along +z it points along -x. A vertical lineOfSight gives a zero offset,
        // so both rays start at startPos.
        Vector3 rightOffset = Vector3.Cross(lineOfSight, Vector3.up).normalized * legSpan; ;
        Vector3 leftOffset = -rightOffset;

        float rightDist = -1.0f;
        float leftDist = -1.0f;

        RaycastHit hit = new RaycastHit();

        // Check to the right first
        if (Physics.Raycast(startPos + rightOffset, lineOfSight, out hit, raycastDistance, AICollisionMask))
        {
            IOASCollider col = hit.transform.gameObject.GetComponent<IOASCollider>();
            
            if (col != null)
            {
                id = col.id;
                rightDist = Vector3.Distance(hit.point, startPos + rightOffset);
            }
        }
        // Check the left
        if (Physics.Raycast(startPos + leftOffset, lineOfSight, out hit, raycastDistance, AICollisionMask))
        {
            leftDist = Vector3.Distance(hit.point, startPos + leftOffset);

            // The left hit wins when the right ray recorded no distance or the left hit is closer.
            // rightDist also stays -1 when the right ray hit an object without an IOASCollider.
            if (rightDist < 0.0f || leftDist < rightDist)
            {
                IOASCollider col = hit.transform.gameObject.GetComponent<IOASCollider>();

                if (col != null)
                {
                    id = col.id;
                }
            }
        
        }

        if (showDebugLines)
        {
            Debug.DrawRay(startPos + rightOffset, lineOfSight.normalized * raycastDistance);
            Debug.DrawRay(startPos + leftOffset, lineOfSight.normalized * raycastDistance);
        }

        return id;
    }
    
    private Vector3 GetNodePositionWithOffset(int clusterID, int nodeID, float offset)
    {
        // No null or range check, so clusterID and nodeID must be valid indices.
        return clusters[clusterID].GetNodePosition(nodeID) + clusters[clusterID].GetNodeForward(nodeID) * offset;
    }

    /// <summary>
    /// Chooses the node index to head for within cluster id. During a detour it picks whichever
    /// neighbor of the current node lies nearer the goal. Otherwise it considers only nodes whose
    /// segment from startPos crosses none of the cluster's edges. Among those, it picks the one
    /// with the smallest perpendicular distance from the line of sight, bending the path as little
    /// as possible. Returns 0 if no node qualifies.
    /// </summary>
    private int GetNextBestNode(int id, Vector3 startPos, Vector3 lineOfSight, IOAS_struct IOAS)
    {
        Vector3 lineFromStartToNode = Vector3.zero;

        // project onto lineOfSight to get the closer node for path searching purposes
        Vector3 projectedLineToTarget = Vector3.zero;

        float dist = 0.0f;
        float minDist = -1.0f;

        int idToReturn = 0;

        List<Vector3> nodes = clusters[id].GetNodePositions();

        // Case where we are already avoiding an obstacle, the only choices should
        // be the adjacent nodes
        if (IOAS.active)
        {
            int[] idxToCheck = new int[2];
            idxToCheck[0] = IOAS.nextPoint == 0 ? nodes.Count - 1 : IOAS.nextPoint - 1;
            idxToCheck[1] = IOAS.nextPoint == nodes.Count - 1 ? 0 : IOAS.nextPoint + 1;

            for (int i = 0; i < idxToCheck.Length; ++i)
            {
                // startPos + lineOfSight is the goal point, so this compares each neighbor's
                // distance to the goal.
                lineFromStartToNode = nodes[idxToCheck[i]] - (startPos + lineOfSight);
                dist = lineFromStartToNode.sqrMagnitude;

                if (minDist < 0.0f || dist < minDist)
                {
                    idToReturn = idxToCheck[i];
                    minDist = dist;
                }
            }

        }
        else
        {
            for (int i = 0; i < nodes.Count; ++i)
            {
                if (!DoesLineIntersectCluster(startPos, nodes[i], clusters[id]))
                {
                    lineFromStartToNode = nodes[i] - startPos;

                    projectedLineToTarget = Vector3.Project(lineFromStartToNode, lineOfSight);

                    // Removing the projection leaves the sideways offset from the line of sight.
                    // Example with the line along +z: a node at (3,0,5) from start gives (3,0,0),
                    // squared 9, and a node at (-1,0,8) gives 1 and wins. Squared lengths keep the
                    // same order without a square root.
                    dist = (lineFromStartToNode - projectedLineToTarget).sqrMagnitude;

                    if (minDist < 0.0f || dist < minDist)
                    {
                        idToReturn = i;
                        minDist = dist;
                    }
                }

            }

        }

        return idToReturn;
    }

    /// <summary>
    /// Height is ignored, so a waypoint at a different y from the agent can still count as reached.
    /// </summary>
    private float GetHorizontalDistance(Vector3 p1, Vector3 p2)
    {
        p1.y = 0;
        p2.y = 0;

        return Vector3.Distance(p1, p2);
    }

    /// <summary>
    /// True if segment p1-p2 crosses an edge of any non-null cluster.
    /// </summary>
    private bool AnyLinesIntersect(Vector3 p1, Vector3 p2)
    {
        foreach (IOASCluster cluster in clusters)
        {
            if (cluster != null)
            {
                if (DoesLineIntersectCluster(p1, p2, cluster))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool DoesLineIntersectCluster(Vector3 p1, Vector3 p2, IOASCluster cluster)
    {

        List<Vector3> nodes = cluster.GetNodePositions();

        for (int i = 0; i < nodes.Count; ++i)
        {
            Vector3 point1 = nodes[i];
            Vector3 point2 = nodes[(i + 1) % nodes.Count];

            if (DoLinesIntersect(p1, p2, point1, point2))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tests in the XZ plane, ignoring y, whether segments p1-p2 and p3-p4 cross. Both line
    /// parameters must lie strictly between 0 and 1. Segments that only touch at an endpoint count
    /// as not crossing, and so do parallel or collinear ones, which give a zero denominator.
    /// </summary>
    private bool DoLinesIntersect(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
    {
        // from the derivation on https://en.wikipedia.org/wiki/Ray-line_intersection_test

        float d1 = p1.x - p2.x;
        float d2 = p4.x - p3.x;

        float n1 = p4.x - p2.x;

        float d3 = p1.z - p2.z;
        float d4 = p4.z - p3.z;

        float n2 = p4.z - p2.z;

        float t = 0.0f;
        float s = 0.0f;


        // With d1 zero the first segment has no x extent, so the x equation alone gives the second
        // segment's parameter, and the z equation then gives the first's.
        if (d1 == 0)
        {
            if (d2 * d3 == 0)
            {
                return false;
            }
            t = n1 / d2;

            s = (d2 * n2 - n1 * d4) / (d2 * d3);

            if (t <= 0 || t >= 1 || s <= 0.0 || s >= 1)
            {
                return false;
            }
        }
        else
        {
            if (d2 * d3 - d1 * d4 == 0)
            {
                return false;
            }

            // Example: p1 (0,0), p2 (2,2), p3 (0,2), p4 (2,0) in x,z. The denominator is -8, s is
            // 0.5 and t is 0.5, so the diagonals cross at their midpoints.
            t = (n1 * (d2 * d3 - d1 * d4) - d2 * (n1 * d3 - d1 * n2)) / (d1 * (d2 * d3 - d1 * d4));
            s = (n1 * d3 - d1 * n2) / (d2 * d3 - d1 * d4);
            if ( t <= 0 || t >= 1 || s <= 0.0 || s >= 1 )
            { 
                return false;
            }
            
            
        }

        return true;
    }

    /// <summary>
    /// Linear search that returns the first BCP whose trigger name, or BCPNameID when isTriggerName
    /// is false, equals nameID. Returns null if none match.
    /// </summary>
    private BCP GetBCPReference(string nameID, bool isTriggerName)
    {
        if( isTriggerName)
        {
            for(int i = 0; i < bcps.Count; ++i)
            {
                if(bcps[i].GetTriggerName() == nameID)
                {
                    return bcps[i];
                }
            }
        }
        else
        {
            for (int i = 0; i < bcps.Count; ++i)
            {
                if (bcps[i].BCPNameID == nameID)
                {
                    return bcps[i];
                }
            }
        }
        
        return null;
    }

    private List<Vector3> GetPathFromBCP(string nameID, bool isTriggerName)
    {
        BCP bcpReference = GetBCPReference(nameID, isTriggerName);

        if( bcpReference != null )
        {
            return bcpReference.GetPath();
        }

        // Null here means no BCP matched, so callers of GetBreadCrumbPath must check for it.
        return null;
    }


    public int AddCluster(IOASCluster newCluster)
    {
        clusters.Add(newCluster);
        // The returned index is the cluster id; ids are list positions and stay meaningful only
        // until ClearAll.
        int id = clusters.Count - 1;
        return id;
    }
    
    public void AddBCP(BCP newBCP)
    {
        bcps.Add( newBCP );
    }
        

    /// <summary>
    /// The path always runs from start, through any waypoints, to end (moved out of a cluster it
    /// lies in), so path[1] is the first waypoint or the end itself.
    /// </summary>
    public List<Vector3> GetPathToTarget(Vector3 startPos, Vector3 endPos, IOAS_struct IOAS)
    {
        List<Vector3> path = new List<Vector3>();

        path.Add(startPos);
        path.AddRange(GetBestPath(startPos, ref endPos, IOAS));
        path.Add(endPos);

        // The path always holds at least start and end, so index 1 exists. This is the point
        // Get_IOAS_Update measures arrival against on the next call.
        IOAS.nextPosition = path[1];
        return path;
    }

    public List<Vector3> GetBreadCrumbPath(string nameId, bool isTriggerName)
    {
        return GetPathFromBCP(nameId, isTriggerName);
    }
    
    public BCP GetBCP(string nameId, bool isTriggerName)
    {
        return GetBCPReference(nameId, isTriggerName);
    }

    public void ClearAll()
    {
        // After this, any cluster ids held elsewhere no longer index anything until clusters are
        // added again.
        clusters.Clear();
        bcps.Clear();
    }
}

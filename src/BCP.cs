/*
 * Manages a chain of HelperSphere child nodes that form a path. It spaces them along the local z
 * axis, sends gizmo color and size to each node, switches their gizmos on or off, and returns
 * their world positions. Every method fetches the HelperSphere children again, so hierarchy order
 * sets node order and the first child is treated as the start node. PositionNewNodes expects
 * NumNodes to already count the nodes being placed, and indexes that many fetched children.
 */
using System.Collections.Generic;
using UnityEngine;

public class BCP : MonoBehaviour
{
    public GameObject TriggerObject;

    [Header ("Gizmo Info")]
    public bool GizmosAlwaysOn = false;

    [Header ("BCP Specs")]
    [ExecuteInEditMode]
    public string BCPNameID = "MyBreadCrumb";
    public float DefaultDisplacement = 40.0f;
    public int NumNodes;
    public Color BCPColor = Color.blue;
    public float NodeSize = 2.0f;

    private float prevDD = 40.0f;

    public void Awake()
    {
        prevDD = DefaultDisplacement;
    }

    /// <summary>
    /// When numNewNodes equals NumNodes, every node is laid out around z = 0. Otherwise only the
    /// last numNewNodes nodes are placed, each one DefaultDisplacement past the node before it.
    /// </summary>
    public void PositionNewNodes(int numNewNodes)
    {
        Component[] nodeArr = gameObject.GetComponentsInChildren<HelperSphere>();
        HelperSphere myHS = null;

        if (numNewNodes == NumNodes)
        {
            // Index of the node that lands on z = 0. With DefaultDisplacement 40, NumNodes 4 gives
            // rdzPos 1 and z values -40, 0, 40, 80; NumNodes 5 gives rdzPos 2 and z values -80 to
            // 80. An even count puts the extra node on the positive side.
            int rdzPos = NumNodes % 2 == 0 ? (NumNodes / 2) - 1 : ((NumNodes - 1) / 2);
            for (int i = 0; i < NumNodes; i++)
            {
                myHS = (HelperSphere)nodeArr[i];
                Vector3 tmpPos = myHS.transform.localPosition;       
                tmpPos.z = (i - rdzPos) * DefaultDisplacement;    
 
                myHS.transform.localPosition = tmpPos;
            }
        }
        else
        {
            // For example, NumNodes 6 and numNewNodes 2 give startIdx 4, so nodes 4 and 5 follow
            // on from node 3.
            int startIdx = NumNodes - numNewNodes;
            for (int i = startIdx; i < NumNodes; i++)
            {
                myHS = (HelperSphere)nodeArr[i];
                Vector3 tmpPos = myHS.transform.localPosition;       
                // Only z changes; the node keeps its x and y.
                tmpPos.z = nodeArr[i-1].transform.localPosition.z + DefaultDisplacement;    
 
                myHS.transform.localPosition = tmpPos;
            }
        }
    }

    public void SendNodesGizmoInfo()
    {
        Component[] nodesArr = gameObject.GetComponentsInChildren<HelperSphere>();
        for (int i = 0; i < nodesArr.Length; i++)
        {
            HelperSphere myNode = (HelperSphere)nodesArr[i];
            if (i == 0)
            {
                // Inverting the path color marks the start node. Blue (0,0,1,1) becomes (1,1,0,0),
                // which has zero alpha, so alpha is reset to 1.
                Color startColor = Color.white - BCPColor;
                startColor.a = 1.0f;
                myNode.SetGizmo(startColor, NodeSize);
            }
            else
            {
                myNode.SetGizmo(BCPColor, NodeSize);    
            }            
        }
    }

    public string GetTriggerName()
    {
        if (TriggerObject != null)
        {
            return TriggerObject.name;
        }
        // With no trigger assigned, callers get an empty string rather than null.
        return string.Empty;
    }

    public List<Vector3> GetPath()
    {
        List<Vector3> retVal = new List<Vector3>();

        // Nodes are HelperSpheres
        Component[] nodesArr = gameObject.GetComponentsInChildren<HelperSphere>();
        for (int i = 0; i < nodesArr.Length; i++)
        {
            HelperSphere myNode = (HelperSphere)nodesArr[i];
            // World positions, not local, so the path follows any movement of this object.
            retVal.Add(myNode.transform.position);
        }

        return retVal;
    }

    public void GizmosOff()
    {
        Component[] nodesArr = gameObject.GetComponentsInChildren<HelperSphere>();
        for (int i = 0; i < nodesArr.Length; i++)
        {
            HelperSphere myNode = (HelperSphere)nodesArr[i];
            myNode.TurnOffGizmos();         
        }
    }

    public void GizmosOn()
    {
        Component[] nodesArr = gameObject.GetComponentsInChildren<HelperSphere>();
        for (int i = 0; i < nodesArr.Length; i++)
        {
            HelperSphere myNode = (HelperSphere)nodesArr[i];
            myNode.TurnOnGizmos();
        }
    }

}

using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class IOAS_struct
{
    [Header ("Runtime Vars")]
    public bool active;

    [Header("Customizable Fields")]
    public float raycast_legspan = 20f;
    public float raycast_distance = 100f;
    public float node_offset = 20f;
    public float node_thresh = 25f;

    public int clusterID = -1;
    public int nextPoint = -1;
    public Vector3 nextPosition = Vector3.zero;
}

[ExecuteInEditMode]
public class IOASCluster : MonoBehaviour {

    [Header("Cluster Specs")]
    public int NumNodes;                        // number of points along the cluster 
    public float Radius = 50;                   // distance from the center the points are placed
    public float ColliderHeight = 80;           // height of the colliders
    public float ColliderWidth = 0.9f;          // gap between colliders (0 - 1)
    public float ColliderDepth = 10f;           // colliders depth
    public float ColliderPosFromCenter = 0.9f;  // distance between collider and the center (0 - 1)

    [Header("Gizmo Info")]
    public bool GizmosAlwaysOn = false;
    public Color ClusterColor = Color.blue;     // color of the gizmo that represents this 
    public Color NodeNormalColor = Color.red;
    public float NodeSize = 2.0f;               // twice the chosen radius of the spehere

    [HideInInspector][SerializeField] private float prevR = 10;   // used to check if we should update the automatic calcs

    [Header("Automatic Calculations")]
    public bool AutomaticHeightPosition = true; // automatically use raycast and the offsets to calculate node and collider height
    public LayerMask GroundMask = ~0;           // mask used for raycast when automatic height positioning
    public float NodeOffsetFromGround = 5.0f;   // distance of the node from the ground
    public float ColliderOffsetIntoGround = 4.0f;// distance of the collider from the node, this is needed to angle the dropoff region
    public bool AutomaticNormals = true;        // will enable the agent to meet a node via the updated path when player is NOT in the cluster
    public WeightType weightType;

    GameObject NodeContainer;
    GameObject ColliderContainer;

    List<IOASNode> NodeList = new List<IOASNode>();
    List<IOASCollider> ColliderList = new List<IOASCollider>();

    int ClusterID = -1;

    #region Monobehaviour Callbacks
    void Awake()
    {

        Transform t;

        t = transform.Find("Nodes");
        if (t != null)
        {
            NodeContainer = t.gameObject;
            FillNodeList();
        }

        t = transform.Find("Colliders");
        if (t != null)
        {
            ColliderContainer = t.gameObject;
            FillColliderList();
        }
    }

    void Start()
    {
#if UNITY_EDITOR
        if (Application.isPlaying)
#endif
        if (AINodeControl.Instance != null)
            SetClusterID(AINodeControl.Instance.AddCluster(this));
    }

    void CreateNodeContainer()
    {
        NodeContainer = new GameObject("Nodes");
        NodeContainer.transform.parent = transform;
        NodeContainer.transform.localPosition = Vector3.zero;
    }

    void CreateColliderContainer()
    {
        ColliderContainer = new GameObject("Colliders");
        ColliderContainer.transform.parent = transform;
        ColliderContainer.transform.localPosition = Vector3.zero;
    }

    void Update_Nodes()
    {
        int numToAdd = NumNodes - NodeList.Count;

        if (numToAdd == 0)      // same amount as in list
            return;

        if (numToAdd > 0)       // we want more than the current list
        {
            for (int i = 0; i < numToAdd; ++i )
            {
                GameObject obj = new GameObject("PathNode");
                IOASNode n = obj.AddComponent<IOASNode>();
                n.transform.parent = NodeContainer.transform;
                n.transform.localPosition = Vector3.zero;

                NodeList.Add(n);
            }
        }
        else                    // we dont want the extra objects
        {
            int curIdx = NodeList.Count;
            int stopIdx = curIdx + numToAdd;
            
            for (int i = curIdx - 1; i >= stopIdx; --i)
            {
                GameObject obj = NodeList[i].gameObject;
                NodeList.RemoveAt(i);
                DestroyImmediate(obj);
            }
        }

        PositionNodes();        // tell nodes to reposition themself
    }

    void Update_Colliders()
    {
        int numToAdd = NumNodes - ColliderList.Count; // same amount as in list

        if (numToAdd == 0)
            return;

        if (numToAdd > 0)       // we want more than the current list
        {
            for (int i = 0; i < numToAdd; ++i)
            {
                GameObject obj = new GameObject("Collider");
                obj.layer = LayerMask.NameToLayer("AIWall");    // we want the ground to collide but not walls
                BoxCollider bc = obj.AddComponent<BoxCollider>();
                bc.isTrigger = true;

                IOASCollider c = obj.AddComponent<IOASCollider>();
                c.id = ClusterID;

                c.transform.parent = ColliderContainer.transform;
                c.transform.localPosition = Vector3.zero;

                ColliderList.Add(c);
            }
        }
        else                    // we dont want the extra objects
        {
            int curIdx = ColliderList.Count;
            int stopIdx = curIdx + numToAdd;

            for (int i = curIdx - 1; i >= stopIdx; --i)
            {
                GameObject obj = ColliderList[i].gameObject;
                ColliderList.RemoveAt(i);
                DestroyImmediate(obj);
            }
        }
    }
    #endregion

    void FillNodeList()
    {
        NodeList.Clear();

        IOASNode[] list = NodeContainer.GetComponentsInChildren<IOASNode>();

        for (int i = 0; i < list.Length; ++i )
        {
            list[i].id = i;
            NodeList.Add(list[i]);
        }
    }

    void FillColliderList()
    {
        ColliderList.Clear();

        IOASCollider[] list = ColliderContainer.GetComponentsInChildren<IOASCollider>();

        foreach(IOASCollider c in list)
        {
            ColliderList.Add(c);
        }
    }

    void SetClusterID(int newID)
    {
        ClusterID = newID;

        for (int i = 0; i < ColliderList.Count; ++i)
            ColliderList[i].GetComponent<IOASCollider>().id = ClusterID;
    }

    void PositionNodes()
    {
        if (NumNodes <= 0)
            return;

        float tmp = 2 * Mathf.PI / NumNodes;

        for (int i = 0; i < NodeList.Count; ++i)
        {
            NodeList[i].transform.localPosition = new Vector3(Radius * Mathf.Cos(tmp * (i-1)), 0, Radius * Mathf.Sin(tmp * (i-1)));
            NodeList[i].transform.forward = NodeList[i].transform.localPosition;
        }
    }

    // - raycasts hit ground to align nodes properly
    void Update_PositionNodeHeights()
    {
        if (NumNodes <= 0)
            return;

        for (int i = 0; i < NodeList.Count; ++i)
        {
            Vector3 pos = NodeList[i].transform.position;
            pos.y = this.transform.position.y + 100;    // 100 units above the local center
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(pos, -Vector3.up, out hit, float.PositiveInfinity, (int)GroundMask))
            {
                Vector3 newPos = NodeList[i].transform.position;
                newPos.y = hit.point.y + NodeOffsetFromGround;
                NodeList[i].transform.position = newPos;
            }
        }
    }

    // - colliders are halfway between nodes
    void Update_PositionColliders()
    {
        if (NumNodes <= 0)
            return;

        for (int i = 0; i < NodeList.Count; ++i)
        {
            Vector3 p1 = NodeList[i].transform.position;
            Vector3 p2 = NodeList[(i + 1) % NodeList.Count].transform.position;

            float ogY = Mathf.Min(p1.y, p2.y);

        // reset transform positions
            // align boxes with the respective nodes
            p1.y = ColliderList[i].transform.position.y;       // align with a dropoff region
            p2.y = p1.y;                                       // align with a dropoff region
            ColliderList[i].transform.position = (p1 + p2) / 2.0f;
            // offset from center
            ColliderList[i].transform.localPosition = Vector3.Lerp(
                Vector3.zero,
                ColliderList[i].transform.localPosition,
                ColliderPosFromCenter);

        // settings sizes
            ColliderList[i].transform.forward = Vector3.Cross(Vector3.up, p2 - p1);
            ColliderList[i].GetComponent<BoxCollider>().size = new Vector3(
                Vector3.Distance(p1, p2) * ColliderWidth,
                ColliderHeight,
                ColliderDepth);

        // using the new dimentions of the box, align with an angled dropoff ledge
            Vector3 newPos = ColliderList[i].transform.position;
            newPos.y = ogY - NodeOffsetFromGround - ColliderOffsetIntoGround + ColliderHeight / 2.0f;
            ColliderList[i].transform.position = newPos;
        }
    }

    void Update_Normals()
    {
        if (NumNodes <= 0)
            return;

        int inext=0, iprev = 0;
        Vector3 normal = Vector3.zero;
        switch(weightType)
        {
            // apends the normal of a node as a unit vector from the node to the center
            case WeightType.FromCenter:
            {
                for (int i = 0; i < NodeList.Count; ++i)
                {
                    normal = (NodeList[i].transform.position - this.transform.position);
                    normal.y = 0;
                    NodeList[i].transform.forward = normal;
                }
            }break;

            // apends the normal of a node as the negative average of the unit vectors between the node and its neighbors
            case WeightType.NeighborAverage:
            {
                for (int i = 0; i < NodeList.Count; ++i)
                {
                    inext = (i == 0) ? NodeList.Count - 1 : i - 1;
                    iprev = (i + 1) % NodeList.Count;

                    Transform v1 = NodeList[inext].transform;
                    Transform v2 = NodeList[iprev].transform;
                    Vector3 right = (v1.position - NodeList[i].transform.position);
                    Vector3 left = (v2.position - NodeList[i].transform.position);

                    normal = -(right + left) / 2;
                    normal.y = 0;
                    NodeList[i].transform.forward = normal;
                }
            }break;

        }

        return;
    }

    #region accessors

    public Vector3 GetClusterCenter()
    {
        return transform.position;
    }

    public List<Vector3> GetNodePositions()
    {
        List<Vector3> temp = new List<Vector3>();
        
        foreach(IOASNode n in NodeList)
        {
            temp.Add(n.transform.position);
        }

        return temp;
    }

    public Vector3 GetNodePosition(int idx)
    {
        if (idx < 0 || idx >= NodeList.Count)
            return Vector3.zero;

        return NodeList[idx].transform.position;
    }

    public Vector3 GetNodeForward(int idx)
    {
        if (idx < 0 || idx >= NodeList.Count)
            return Vector3.zero;

        return NodeList[idx].transform.forward;
    }

    #endregion
}

using UnityEngine;

/// <summary>
/// Sends the NavMeshAgent to any collider point the left mouse click hits.
/// </summary>
public class NavAgent : MonoBehaviour
{
    NavMeshAgent agent;

    // Start is called before the first frame update
    public void Start()
    {
        agent = GetComponent<NavMeshAgent>();
    }

    public void Update()
    {
        // We are not checking if mouse is over other objects;
        // currently the agent will assume you want to move to the clicked point
        RaycastHit hit = new RaycastHit();
        if ( Input.GetMouseButtonDown(0) )
        {
            Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
            if ( Physics.Raycast( ray, out hit ) )
            {
                agent.SetDestination( hit.point );
            }
        }
    }
}

/*
 * Marks a wall or area slot on a structure that holds at most one piece of furniture. The slot is
 * free until Connect links it and the furniture to each other. Its collider is switched by
 * Activate and Deactivate. The owning structure is found among the parents on first use and then
 * cached.
 */
using UnityEngine;

public class InteriorBuildTrigger : MonoBehaviour 
{
    public enum InteriorBuildType
    {
        WALL,
        AREA
    }

    private StructureObject m_structure;

    public InteriorBuildType buildType = InteriorBuildType.WALL;
    public StructureObject structure
    {
        get
        {
            if (m_structure == null)
            {
                m_structure = GetComponentInParent<StructureObject>();
            }
            return m_structure;
        }
    }

    public Furniture furniture { get; private set; }

    public bool isFree
    {
        get
        {
            return furniture == null;
        }
    }

    public void Activate()
    {
        GetComponent<Collider>().enabled = true;
    }

    public void Deactivate()
    {
        GetComponent<Collider>().enabled = false;
    }
    
    public void Connect(Furniture furniture)
    {
        this.furniture = furniture;
        furniture.interiorBuildTrigger = this;
    }
}

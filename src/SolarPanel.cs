/*
 * Feeds energy every frame to a list of structures, splitting a fixed total rate evenly among
 * them. GetNearbyStructures collects candidates within range, ActivateSolarPanelReconfigure opens
 * PlayerGUI's power chart for this panel, and ActivateNewPoweredList installs the chosen list and
 * moves each structure's solarPanel link to this panel. Update removes destroyed structures before
 * sharing energy, so the split counts only live entries.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;

public class SolarPanel : MonoBehaviour
{
    public List<StructureObject> poweredStructures = new List<StructureObject>();

    public LayerMask structureSearchMask;

    public float range = 30;
    public float maxEnergyTransferRate = 1;

    void Update()
    {
        // Clean list
        CleanStructureList();

        // Replenish structures in list
        ReplenishStructureList();
    }

    void CleanStructureList()
    {
        for (int i = 0; i < poweredStructures.Count; i++)
        {
            if (poweredStructures[i] == null)
            {
                // Stepping i back after a removal re-checks the slot that the next item has
                // shifted into.
                poweredStructures.RemoveAt(i--);
            }
        }
    }

    void ReplenishStructureList()
    {
        if (poweredStructures.Count <= 0)
        {
            return;
        }

        // Example: a rate of 1 shared by 4 structures gives each 0.25 per second, scaled by
        // deltaTime each frame.
        float rate = maxEnergyTransferRate / poweredStructures.Count;

        for (int i = 0; i < poweredStructures.Count; i++)
        {
            poweredStructures[i].ReplenishEnergy(rate * Time.deltaTime);
        }
    }

    public void ActivateSolarPanelReconfigure()
    {
        PlayerGUI.Me.ActivatePowerChart(this);
    }

    public List<StructureObject> GetNearbyStructures()
    {
        List<StructureObject> list = new List<StructureObject>();

        Collider[] colliders = Physics.OverlapSphere(transform.position, range, structureSearchMask);
        foreach (Collider c in colliders)
        {
            StructureObject s = c.GetComponentInParent<StructureObject>();
            // Colliders are mapped to their parent StructureObject; utility objects, structures
            // already linked to this panel, and repeats from several colliders on one structure
            // are skipped.
            if (s != null && !s.isUtilityObject && s.solarPanel != this && !list.Contains(s))
            {
                list.Add(s);
            }
        }
        
        return list;
    }

    public void ActivateNewPoweredList(List<StructureObject> newPoweredStructures)
    {
        // Only links that point at this panel are cleared, so structures in the old list that are
        // powered by another panel keep their link.
        foreach (StructureObject s in poweredStructures)
        {
            if (s.solarPanel == this)
            {
                s.solarPanel = null;
            }
        }

        poweredStructures = newPoweredStructures;

        foreach (StructureObject s in poweredStructures)
        {
            s.solarPanel = this;
        }
    }
}

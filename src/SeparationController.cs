/*
 * Keeps groups of creatures apart on the ground plane. The four list update methods swap in new
 * lists and call CheckLists. CheckLists starts a repeating Separation call once the groups
 * together hold at least two transforms, and cancels it when they fall below two. Each Separation
 * pass works out, for every creature, a push away from its close neighbours and sends that push to
 * the creature as UpdateDesiredVelocity.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeparationController : MonoBehaviour
{
    /// <summary>
    /// Per-pair radii: a creature is pushed only by neighbours closer than the matching field,
    /// measured on the XZ plane.
    /// </summary>
    public MinSeparationDistances MinSepDistance;
    /// <summary>
    /// Period in seconds of the repeating Separation call. It is read only when CheckLists starts
    /// the repetition, so a change takes effect only after the next stop and restart.
    /// </summary>
    public float SeparationInterval = 0.3f;

    /// <summary>
    /// Per-pair push strengths. Each neighbour inside the radius adds its unit away-vector times
    /// the matching field, so the push does not grow as the neighbour gets closer.
    /// </summary>
    public SeparationForces SepForce;
    List<Transform> Beetles;
    List<Transform> Crabs;
    List<Transform> Mosquitos;
    List<Transform> GiantBeetles;

    /// <summary>
    /// Tracks whether the repeating Separation call is scheduled, so CheckLists starts it once and
    /// cancels it once.
    /// </summary>
    bool SeparationActive;

    public void Awake()
    {
        // Empty lists let CheckLists count totals before any update call arrives.
        Beetles = new List<Transform>();
        Crabs = new List<Transform>();
        Mosquitos = new List<Transform>();
        GiantBeetles = new List<Transform>();
    }

    public void UpdateBeetleList(List<Transform> beetleList)
    {
        // The caller's list is stored by reference, so Separation sees later changes to it without
        // another call. CheckLists only reruns here.
        Beetles = beetleList;
        CheckLists();
    }
    public void UpdateCrabList(List<Transform> crabList)
    {
        Crabs = crabList;
        CheckLists();
    }
    public void UpdateMosquitoList(List<Transform> mosquiteList)
    {
        Mosquitos = mosquiteList;
        CheckLists();
    }
    public void UpdateGiantBeetleList(List<Transform> giantBeetleList)
    {
        GiantBeetles = giantBeetleList;
        CheckLists();
    }

    public void CheckLists()
    {
        if (SeparationActive)
        {
            // Fewer than two creatures in all leaves nothing to separate, so the repetition stops.
            // CancelInvoke with no name cancels every pending Invoke on this component.
            if (Beetles.Count + Crabs.Count + Mosquitos.Count + GiantBeetles.Count < 2)
            {
                SeparationActive = false;
                CancelInvoke();
            }
        }
        else
        {
            if (Beetles.Count + Crabs.Count + Mosquitos.Count + GiantBeetles.Count >= 2)
            {
                SeparationActive = true;
                // The first pass runs 0.1 s after the count reaches two, then every
                // SeparationInterval seconds: 0.1, 0.4, 0.7 s with the default 0.3.
                InvokeRepeating("Separation", 0.1f, SeparationInterval);
            }
        }
    }

    /// <summary>
    /// Beetles move away from beetles, crabs and giant beetles; mosquitos from mosquitos, crabs and
    /// giant beetles; crabs from crabs and giant beetles; giant beetles from giant beetles and
    /// crabs. Only mosquitos react to mosquitos, and only beetles react to beetles.
    /// </summary>
    public void Separation()
    {
        Vector3 steerForce = Vector3.zero;
        float dist = 0;

        int i, j;
        Vector3 sep_i, sep_j;
        //Beetle Force
        for (i = 0; i < Beetles.Count; i++)
        {
            steerForce = Vector3.zero;
            //validation going on in caller
            sep_i = Beetles[i].position;
            // Height is zeroed on both ends so only horizontal spacing counts.
            sep_i.y = 0;

            for (j = 0; j < Beetles.Count; j++)
            {
                if (i == j)
                    continue;
                sep_j = Beetles[j].position;
                sep_j.y = 0;

                dist = Vector3.Distance(sep_i, sep_j);

                if (dist < MinSepDistance.BeetleFromBeetle)
                {
                    // Worked case: beetles at x=0 and x=1, with radius 2 and strength 3, give the
                    // first beetle (-3,0,0). Two beetles on the same XZ point add nothing, since
                    // Unity's Vector3.Normalize returns zero for a zero vector.
                    steerForce += Vector3.Normalize(sep_i - sep_j) * SepForce.BeetleFromBeetle;
                }
            }

            for (j = 0; j < Crabs.Count; j++)
            {
                sep_j = Crabs[j].position;
                sep_j.y = 0;

                dist = Vector3.Distance(sep_i, sep_j);

                if (dist < MinSepDistance.BeetleFromCrab)
                {
                    steerForce += Vector3.Normalize(sep_i - sep_j) * SepForce.BeetleFromCrab;
                }
            }

            for (j = 0; j < GiantBeetles.Count; j++)
            {
                sep_j = GiantBeetles[j].position;
                sep_j.y = 0;

                dist = Vector3.Distance(sep_i, sep_j);

                if (dist < MinSepDistance.BeetleFromGiant)
                {
                    steerForce += Vector3.Normalize(sep_i - sep_j) * SepForce.BeetleFromGiant;
                }
            }

            // The ray is stretched 25 times so small forces show in the Scene view.
            Debug.DrawRay(Beetles[i].position, steerForce * 25f, Color.cyan);
            // The force is sent on every pass, including a zero force when no neighbour is close.
            // With the default SendMessage option, Unity logs an error if no component on the
            // object has UpdateDesiredVelocity.
            Beetles[i].SendMessage("UpdateDesiredVelocity", steerForce);
        }

        for (i = 0; i < Mosquitos.Count; i++)
        {
            steerForce = Vector3.zero;
            sep_i = Mosquitos[i].position;
            sep_i.y = 0;
            //Mosquito Steer
            for (j = 0; j < Mosquitos.Count; j++)
            {
                if (i == j)
                    continue;
                sep_j = Mosquitos[j].position;
                sep_j.y = 0;

                dist = Vector3.Distance(sep_i, sep_j);

                if (dist < MinSepDistance.MosquitoFromMosquito)
                {
                    steerForce += Vector3.Normalize(sep_i - sep_j) * SepForce.MosquitoFromMosquito;
                }
            }

            for (j = 0; j < Crabs.Count; j++)
            {
                sep_j = Crabs[j].position;
                sep_j.y = 0;

                dist = Vector3.Distance(sep_i, sep_j);

                if (dist < MinSepDistance.MosquitoFromCrab)
                {
                    steerForce += Vector3.Normalize(sep_i - sep_j) * SepForce.MosquitoFromCrab;
                }
            }

            for (j = 0; j < GiantBeetles.Count; j++)
            {
                sep_j = GiantBeetles[j].position;
                sep_j.y = 0;

                dist = Vector3.Distance(sep_i, sep_j);

                if (dist < MinSepDistance.MosquitoFromGiant)
                {
                    steerForce += Vector3.Normalize(sep_i - sep_j) * SepForce.MosquitoFromGiant;
                }
            }

            Debug.DrawRay(Mosquitos[i].position, steerForce * 25f, Color.cyan);
            Mosquitos[i].SendMessage("UpdateDesiredVelocity", steerForce);
        }

        //Crab Force
        for (i = 0; i < Crabs.Count; i++)
        {
            steerForce = Vector3.zero;
            sep_i = Crabs[i].position;
            sep_i.y = 0;

            for (j = 0; j < Crabs.Count; j++)
            {
                if (i == j)
                    continue;
                sep_j = Crabs[j].position;
                sep_j.y = 0;

                dist = Vector3.Distance(sep_i, sep_j);

                if (dist < MinSepDistance.CrabFromCrab)
                {
                    steerForce += Vector3.Normalize(sep_i - sep_j) * SepForce.CrabFromCrab;
                }
            }

            for (j = 0; j < GiantBeetles.Count; j++)
            {
                sep_j = GiantBeetles[j].position;
                sep_j.y = 0;

                dist = Vector3.Distance(sep_i, sep_j);

                if (dist < MinSepDistance.CrabFromGiant)
                {
                    steerForce += Vector3.Normalize(sep_i - sep_j) * SepForce.CrabFromGiant;
                }
            }

            Debug.DrawRay(Crabs[i].position, steerForce * 25f, Color.cyan);
            Crabs[i].SendMessage("UpdateDesiredVelocity", steerForce);
        }

        for (i = 0; i < GiantBeetles.Count; i++)
        {
            steerForce = Vector3.zero;
            sep_i = GiantBeetles[i].position;
            sep_i.y = 0;

            for (j = 0; j < GiantBeetles.Count; j++)
            {
                if (i == j)
                    continue;
                sep_j = GiantBeetles[j].position;
                sep_j.y = 0;

                dist = Vector3.Distance(sep_i, sep_j);

                if (dist < MinSepDistance.GiantFromGiant)
                {
                    steerForce += Vector3.Normalize(sep_i - sep_j) * SepForce.GiantFromGiant;
                }
            }
            for (j = 0; j < Crabs.Count; j++)
            {
                sep_j = Crabs[j].position;
                sep_j.y = 0;

                dist = Vector3.Distance(sep_i, sep_j);

                if (dist < MinSepDistance.GiantFromCrab)
                {
                    steerForce += Vector3.Normalize(sep_i - sep_j) * SepForce.GiantFromCrab;
                }
            }

            Debug.DrawRay(GiantBeetles[i].position, steerForce * 25f, Color.cyan);
            GiantBeetles[i].SendMessage("UpdateDesiredVelocity", steerForce);
        }
    }
}

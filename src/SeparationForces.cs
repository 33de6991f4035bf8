/*
 * Serializable separation force values for the same named pairings as MinSeparationDistances, each
 * an inspector-editable float with a default.
 */
using UnityEngine;

[System.Serializable]
public class SeparationForces
{
    public float BeetleFromBeetle = 10;
    public float BeetleFromCrab = 20;
    public float BeetleFromGiant = 20;

    public float MosquitoFromMosquito = 10;
    public float MosquitoFromCrab = 25;
    public float MosquitoFromGiant = 25;

    public float CrabFromCrab = 25;
    public float CrabFromGiant = 25;

    public float GiantFromGiant = 25;
    public float GiantFromCrab = 25;
}

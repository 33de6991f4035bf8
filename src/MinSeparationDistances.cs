/*
 * Serializable set of minimum separation distances for named pairings of Beetle, Mosquito, Crab
 * and Giant, each an inspector-editable float with a default.
 */
using UnityEngine;

[System.Serializable]
public class MinSeparationDistances
{
    public float BeetleFromBeetle = 30;
    public float BeetleFromCrab = 60;
    public float BeetleFromGiant = 60;

    public float MosquitoFromMosquito = 50;
    public float MosquitoFromCrab = 80;
    public float MosquitoFromGiant = 80;

    public float CrabFromCrab = 120;
    public float CrabFromGiant = 120;

    public float GiantFromGiant = 120;
    public float GiantFromCrab = 120;
}

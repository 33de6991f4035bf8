/*
 * Writes an emission colour into one indexed material of a serialized renderer.
 */
using System;
using UnityEngine;


[Serializable]
public class FlashRenderer {

    public Renderer rndr;
    public int materialIdx;

    public Color color {
        set {
            rndr.materials[materialIdx].SetColor( "_EmissionColor", value );
        }
    }
}

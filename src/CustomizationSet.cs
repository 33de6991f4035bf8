/*
 * Points at one material slot of a renderer and writes a color or texture into named shader
 * properties on it. isValid guards every write. In play mode the renderer's own material instances
 * are edited, while in edit mode its shared materials are edited.
 */
using UnityEngine;

[System.Serializable]
public class CustomizationSet
{
    public Renderer		rndr;
    public int			materialID;
    public string		materialParam;
    public string		textureParam;

    public CustomizationSet() { }

    /// <summary>
    /// True only when a renderer is set and materialID is a valid index for the array in use, for
    /// example 0 or 1 for a renderer with two materials.
    /// </summary>
    public bool isValid
    {
        get
        {
            if (rndr == null || materialID < 0) return false;
            if (Application.isPlaying)
            {
                return materialID < rndr.materials.Length;
            }
            else
            {
                return materialID < rndr.sharedMaterials.Length;
            }
        }
    }

    public void Set(Color color)
    {
        if (!isValid) return;
        if (Application.isPlaying)
        {
            rndr.materials[materialID].SetColor(materialParam, color);
        }
        else
        {
            rndr.sharedMaterials[materialID].SetColor(materialParam, color);
        }
    }

    public void Set(Texture texture)
    {
        if (!isValid) return;
        if (Application.isPlaying)
        {
            rndr.materials[materialID].SetTexture(textureParam, texture);
        }
        else
        {
            rndr.sharedMaterials[materialID].SetTexture(textureParam, texture);
        }
    }
}

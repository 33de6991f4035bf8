/*
 * Leaves the material as it is for lifeTimeDuration seconds, then every 0.1 s fades the "_Color"
 * alpha to zero over fadeDuration and destroys the object at zero alpha.
 */
using System;
using UnityEngine;

public class FadeAndDestroyObject : MonoBehaviour
{
    public Color startColor;

    public Color endColor;

    private float startTime;

    public float lifeTimeDuration = 5f;

    public float fadeDuration = 3f;

    public void Start()
    {
        startTime = Time.time;
        startColor = base.gameObject.GetComponent<Renderer>().material.color;
        endColor = startColor;
        endColor.a = 0f;
        InvokeRepeating("FadeObject", lifeTimeDuration, 0.1f);
    }

    public void FadeObject()
    {
        // With lifetime 5 and fade 3, at 6.5 s this is 0.5, giving half the starting alpha;
        // Color.Lerp clamps, so alpha hits 0 from 8 s.
        float time = (Time.time - startTime - lifeTimeDuration) / fadeDuration;
        Color color = Color.Lerp(startColor, endColor, time);
        base.gameObject.GetComponent<Renderer>().material.SetColor("_Color", color);
        if (base.gameObject.GetComponent<Renderer>().material.color.a <= 0f)
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }

    public void DestroyFadeObject()
    {
        UnityEngine.Object.Destroy(base.gameObject);
    }
}

/*
 * Types a message into a UI Text one character at a time, with an optional sound per character,
 * then holds it, fades it out over one second and deactivates the object. StartType resets the
 * text and restarts the Type coroutine by name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TypeText : MonoBehaviour
{
    public Text textObject;
    private float speed = 0.005f;
    private float duration = 2.0f;
    private float carrageReturnDelay = 0.45f;
    private float spaceDelay = 0.01f;

    public AudioSource audioSource;
    public AudioClip clip;
    public bool startBlank = true;
    public float volume = 0.5f;


    /// <summary>
    /// With startBlank the object starts empty and inactive until StartType turns it on.
    /// </summary>
    void Awake()
    {
        if (startBlank)
        {
            textObject.text = string.Empty;
            gameObject.SetActive(false);
        }
    }

    public void StartType(string textToType, float duration, float newSpeed = 0.07f)
    {
        textObject.text = "_";
        // A new message replaces the one still typing or fading, and shows at full alpha again.
        textObject.CrossFadeAlpha(1.0f, 0.0f, true);
        gameObject.SetActive(true);
        speed = newSpeed;
        this.duration = duration;
        // StopCoroutine with a string only stops coroutines started with a string, so both calls
        // use the name.
        if (gameObject.activeSelf)
        {
            StopCoroutine("Type");
            StartCoroutine("Type", textToType);
        }
    }

    public IEnumerator Type(string textToType)
    {
        int i = 0;
        while (i < textToType.Length)
        {
            textObject.text = textToType.Substring(0, i + 1);

            if (textToType[i].ToString() == " ")
            {
                yield return new WaitForSeconds(spaceDelay);
            }

            // A space waits spaceDelay and then speed like other characters; a newline adds a
            // cursor, plays no sound and waits carrageReturnDelay instead.
            if (textToType[i].ToString() == "\n")
            {
                textObject.text += "_";
                yield return new WaitForSeconds(carrageReturnDelay);
            }
            else
            {
                if (audioSource && clip)
                    audioSource.PlayOneShot(clip, volume);

                yield return new WaitForSeconds(speed);

            }

            i++;

        }
        yield return new WaitForSeconds(duration);

        textObject.CrossFadeAlpha(0.0f, 1.0f, true);
        yield return new WaitForSeconds(1.0f);
        gameObject.SetActive(false);
    }
}

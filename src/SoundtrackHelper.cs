/*
 * Plays background music from an array of clips on this object's AudioSource, using iTween to fade
 * the volume. PlayRandomSoundtrack picks a track other than the last one and fades it in. After a
 * pausing fade-out, it instead keeps the current clip and cancels the fade by name.
 * FadeOutSoundtrack fades to silence and then pauses or stops playback through the iTween
 * completion callback.
 */
using UnityEngine;

public class SoundtrackHelper : MonoBehaviour
{
    public AudioClip[] soundtrack;

    private AudioSource audioSource;
    private bool isPaused = false;
    public int lastPlayedSoundtrack;

    void Awake()
    {
        // Get audio component
        audioSource = GetComponent<AudioSource>();
    }
    
    public void PlayRandomSoundtrack(float delay, float fadeInTime)
    {
        if (!isPaused)
        {
            // Get random track
            int randomInt = Random.Range(0, soundtrack.Length); // upper limit exclusive, so no -1

            // Dont want to play the same track twice!
            if (lastPlayedSoundtrack == randomInt)
            {
                // A repeat pick is bumped to the next index and wraps past the end: with 3 clips
                // and the last track at 2, a roll of 2 becomes 3 and then 0.
                randomInt++;
            }
            if (randomInt >= soundtrack.Length)
            {
                randomInt = 0;
            }

            audioSource.clip = soundtrack[randomInt];
            lastPlayedSoundtrack = randomInt;
        }
        else
        {
            iTween.StopByName(gameObject, "fadeout");
        }

        // Play clip
        isPaused = false;
        // Starting at zero volume lets the tween below raise the volume to 1 over fadeInTime,
        // beginning after the same delay as playback.
        audioSource.volume = 0;
        audioSource.PlayDelayed(delay);

        // Fade to normal volume
        iTween.AudioTo(gameObject, iTween.Hash("volume", 1f, "time", fadeInTime, "delay", delay));
    }

    public void FadeOutSoundtrack(float duration, bool pause = false)
    {
        // isPaused is set straight away rather than when the fade ends, so a play call made during
        // the fade takes the resume branch.
        isPaused = pause;

        if (pause)
        {
            iTween.AudioTo(gameObject, iTween.Hash("name", "fadeout", "volume", 0f, "pitch", 1f, "time", duration, "oncomplete", "PauseOnComplete"));
        }
        else
        {
            iTween.AudioTo(gameObject, iTween.Hash("name", "fadeout", "volume", 0f, "pitch", 1f, "time", duration, "oncomplete", "StopSoundtrack"));
        }
    }

    public void PauseOnComplete()
    {
        audioSource.Pause();
    }

    public void StopSoundtrack()
    {
        audioSource.Stop();
    }
}

/*
 * Plays creature audio by picking a random clip from the array that matches a footstep surface or
 * an emote. Footsteps play on the AudioSource the caller passes in and are chosen by the hit
 * object's tag; emotes and the death sound play on mouthSource. The int overload of FireEmote
 * converts an ID to CreatureEmote, so a PhotonView can trigger emotes by number. CreatureDead
 * routes to the DIE emote.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreatureSound : MonoBehaviour
{
    #region Properties

    [Header("Audio Source")]
    public AudioSource mouthSource;

    #region Footsteps

    [Header("Footstep")]
    //material sounds
    public AudioClip[] footStepWalk_Dirt;
    public AudioClip[] footStepWalk_Metal;
    public AudioClip[] footStepWalk_Stone;

    #endregion

    #region Emotes

    [Header("Emotes")]
    //emote sounds
    public AudioClip[] calm;
    public AudioClip[] tense;
    public AudioClip[] attack;
    public AudioClip[] hurt;
    public AudioClip[] die;

    static Dictionary<string, int> alk;

    #endregion

    #endregion

    /// <summary>
    /// Terrain reuses the dirt clips, and any other tag leaves clip null, so nothing plays. A
    /// matched footstep array must hold at least one clip.
    /// </summary>
    public void FireFootstep(GameObject hitObject, AudioSource footSource)
    {
        AudioClip clip = null;

        switch (hitObject.tag)
        {
            case "Dirt":
                clip = footStepWalk_Dirt[Random.Range(0, footStepWalk_Dirt.Length)];
                break;

            case "Metal":
                clip = footStepWalk_Metal[Random.Range(0, footStepWalk_Metal.Length)];
                break;

            case "Stone":
                clip = footStepWalk_Stone[Random.Range(0, footStepWalk_Stone.Length)];
                break;

            case "Terrain":
                clip = footStepWalk_Dirt[Random.Range(0, footStepWalk_Dirt.Length)];
                break;
        }

        //play recorded clip
        if (clip != null)
        {
            footSource.PlayOneShot(clip, 1.0f);
        }
    }

    /// <summary>
    /// hook for photonview
    /// </summary>
    /// <param name="emoteID"></param>
    public void FireEmote(int emoteID)
    {
        // IDs outside the enum's values match no case below, so nothing plays.
        FireEmote((CreatureEmote)emoteID);
    }

    /// <summary>
    /// Fire Emote
    /// </summary>
    public void FireEmote(CreatureEmote newEmote)
    {
        // Random.Range with ints excludes its max, so each pick is a valid index; a null or empty
        // emote array simply plays nothing.
        AudioClip clip = null;

        switch (newEmote)
        {
            case CreatureEmote.CALM:
                if (calm != null && calm.Length > 0)
                {
                    clip = calm[Random.Range(0, calm.Length)];
                }
                break;

            case CreatureEmote.TENSE:
                if (tense != null && tense.Length > 0)
                {
                    clip = tense[Random.Range(0, tense.Length)];
                }
                break;

            case CreatureEmote.ATTACK:
                if (attack != null && attack.Length > 0)
                {
                    clip = attack[Random.Range(0, attack.Length)];
                }
                break;

            case CreatureEmote.HURT:
                if (hurt != null && hurt.Length > 0)
                {
                    clip = hurt[Random.Range(0, hurt.Length)];
                }
                break;

            case CreatureEmote.DIE:
                if (die != null && die.Length > 0)
                {
                    clip = die[Random.Range(0, die.Length)];
                }
                break;
        }

        // A disabled mouthSource mutes emotes even when a clip was found.
        if (clip != null && mouthSource.enabled)
        {
            mouthSource.PlayOneShot(clip, 1.0f);
        }
    }

    /// <summary>
    /// When the creature dies
    /// </summary>
    public void CreatureDead()
    {
        FireEmote(CreatureEmote.DIE);
    }
}

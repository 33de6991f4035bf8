/*
 * Starts its AudioSource silent, waits Delay seconds, plays it, then uses iTween to raise the
 * volume to TargetVolume over FadeLength seconds.
 */
using UnityEngine;
using System.Collections;

public class Audio_FadeIn : MonoBehaviour
{
  public float TargetVolume = 0.5f;
  public float FadeLength = 1f;
  public float Delay = 2f;

  public IEnumerator Start()
  {
    this.GetComponent<AudioSource>().volume = 0.0f;
    yield return new WaitForSeconds(this.Delay);
    this.GetComponent<AudioSource>().Play();
    iTween.AudioTo(this.gameObject, this.TargetVolume, 1f, this.FadeLength);
  }
}

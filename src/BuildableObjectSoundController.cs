using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BuildableObjectSoundController : MonoBehaviour
{
    public AudioClip onBuildAudioClip;
    public AudioClip onCustomizeAudioClip;
    public AudioClip onBuildFragmentAudioClip;

    private AudioSource m_audioSource;

    /// <summary>
    /// Fetched on first use and cached, so callers never hit GetComponent twice; RequireComponent
    /// guarantees it exists.
    /// </summary>
    private AudioSource audioSource
    {
        get
        {
            if (m_audioSource == null)
            {
                m_audioSource = GetComponent<AudioSource>();
            }
            return m_audioSource;
        }
    }

    public void OnBuild()
    {
        //position the audio source in the center
        transform.localPosition = Vector3.zero;

        audioSource.PlayOneShot(onBuildAudioClip);
    }

    public void OnCustomize()
    {
        //position the audio source in the center
        transform.localPosition = Vector3.zero;

        audioSource.PlayOneShot(onCustomizeAudioClip);
    }

    public void OnBuildFragment(StructureFragment fragment)
    {
        //position the audio source in the center of the fragment
        transform.position = fragment.GetFragmentCenterPosition();

        audioSource.PlayOneShot(onBuildFragmentAudioClip);
    }

    public void OnCustomizeFragment(StructureFragment fragment)
    {
        //position the audio source in the center of the fragment
        transform.position = fragment.GetFragmentCenterPosition();

        audioSource.PlayOneShot(onCustomizeAudioClip);
    }

}

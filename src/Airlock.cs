/*
 * Runs an airlock cycle between an outer and an inner door. CheckState decides whether a cycle may
 * start and sets the prompt canvas on the shared CanvasTrigger to match. ActivateAirlock then
 * hides the trigger, locks the outer door and starts a coroutine. The coroutine plays particles,
 * sound and a color strobe for airlockSequenceTime seconds, then unlocks and opens the inner door.
 * ResetAirlock returns the doors and the trigger to their starting state.
 */
using UnityEngine;
using System.Collections;

public class Airlock : MonoBehaviour
{
  [Header("Airlock Doors")]
  public StructureDoor outerDoor;
  public StructureDoor innerDoor;
  [Header("Airlock Trigger")]
  public CanvasTrigger airlockTrigger;
  public Canvas activateAirlockCanvas;
  public Canvas airlockDestroyedCanvas;
  public Canvas closeOuterDoorCanvas;
  [Header("Structure Object")]
  public StructureObject structureObject;
  public int pressurizationSegmentId;
  [Header("Airlock FX")]
  public float airlockSequenceTime = 2f;
  public float lightStrobeSpeed = 0.15f;
  public ParticleSystem airlockFXLeft;
  public ParticleSystem airlockFXRight;
  public Light airlockLight;
  public AudioSource airlockSoundFX;
  private Color defaultLightColor;
  public FlashRenderer[] flashRenderers;
  [ColorUsage(true, true, 0.0f, 8f, 0.125f, 3f)]
  public Color[] strobeColors;
  private int m_nextColorIdx;

  private void Start()
  {
    this.innerDoor.Lock();
    if (this.airlockFXLeft != null)
      this.airlockFXLeft.Stop();
    if (this.airlockFXRight != null)
      this.airlockFXRight.Stop();
    // Stored so that CompleteAirlockSequence can restore the light after the strobe has recolored
    // it.
    this.defaultLightColor = this.airlockLight.color;
  }

  public void ActivateAirlock()
  {
    // CheckState also swaps the prompt canvas, so a refused activation still changes what the
    // player sees.
    if (!this.CheckState())
      return;
    // The trigger stays hidden and the outer door locked until ResetAirlock reverses both.
    this.airlockTrigger.SetActive(false);
    this.outerDoor.Lock();
    this.StartCoroutine("AirlockSequence");
  }

  private IEnumerator AirlockSequence()
  {
    if (this.airlockFXLeft != null)
      this.airlockFXLeft.Play();
    if (this.airlockFXRight != null)
      this.airlockFXRight.Play();
    if (this.airlockSoundFX != null)
      this.airlockSoundFX.Play();
    if (this.flashRenderers != null && this.flashRenderers.Length > 0)
    {
      this.m_nextColorIdx = 0;
      // Repeats every lightStrobeSpeed seconds until cancelled; with the defaults of 2 and 0.15
      // seconds that is about 14 color steps.
      this.InvokeRepeating("AirlockLightFX", 0f, this.lightStrobeSpeed);
    }
    yield return new WaitForSeconds(this.airlockSequenceTime);
    if (this.airlockSoundFX != null)
      this.airlockSoundFX.Stop();
    this.CancelInvoke("AirlockLightFX");
    this.SetRendererColor(this.structureObject.normalColor);
    this.CompleteAirlockSequence();
  }

  private void AirlockLightFX()
  {
    this.SetRendererColor(this.strobeColors[this.m_nextColorIdx]);
    this.airlockLight.color = this.strobeColors[this.m_nextColorIdx];
    // The index wraps around, so with three colors it cycles 0, 1, 2, 0.
    this.m_nextColorIdx = (this.m_nextColorIdx + 1) % this.strobeColors.Length;
  }

  private void SetRendererColor(Color newColor)
  {
    foreach (FlashRenderer flashRenderer in this.flashRenderers)
      flashRenderer.color = newColor;
  }

  private void CompleteAirlockSequence()
  {
    this.innerDoor.Unlock();
    this.innerDoor.OpenDoor();
    this.airlockLight.color = this.defaultLightColor;
    if (this.airlockFXLeft != null)
      this.airlockFXLeft.Stop();
    if (this.airlockFXRight != null)
      this.airlockFXRight.Stop();
  }

  public void ResetAirlock()
  {
    this.outerDoor.Unlock();
    this.innerDoor.Lock();
    this.airlockTrigger.SetActive(true);
  }

  public bool CheckState()
  {
    if (!this.structureObject.pressurizedSegment.isPressurized)
    {
      this.airlockTrigger.canvas = this.airlockDestroyedCanvas;
      return false;
    }
    // Any outer door state other than 0 refuses the cycle and shows the close-door canvas.
    if (this.outerDoor.state != 0)
    {
      this.airlockTrigger.canvas = this.closeOuterDoorCanvas;
      return false;
    }
    this.airlockTrigger.canvas = this.activateAirlockCanvas;
    return true;
  }
}

/*
 * Fades a light in and out along two animation curves, with looping audio and random flicker.
 * SetState picks the curve and restarts the shared timer, and Update scales the intensity from
 * that curve each frame. Switching off keeps the light running on the end curve until Update shuts
 * the light and this component down.
 */
using UnityEngine;

public class FlashlightController : MonoBehaviour {
	public Light flashlight;
	public AudioSource audioSourceOnOff, audioSourceLoop;
	public AudioClip onClip, offClip;
	public AnimationCurve lightStartCurve;
	public AnimationCurve lightEndCurve;
	private AnimationCurve currentCurve;
	private float startTime;
	public float targetIntensity = 3;
	public float noiseMin = -1.5f, noiseMax = 1.5f, noiseSmooth = 10f;
	private bool lightActive;
	
	void Awake () {
		flashlight.enabled = false;
		lightActive = false;
	}
	
	public void SetState (bool state) {
		if ( state ) {
			ActivateFlashlight();
		} else {
			DeactivateFlashlight();
		}
	}
	
	private void ActivateFlashlight () {
		enabled = true;
		startTime = Time.time;
		currentCurve = lightStartCurve;
		audioSourceOnOff.clip = onClip;
		audioSourceOnOff.Play();
		audioSourceLoop.Play();
		lightActive = true;
		flashlight.enabled = true;
	}
	
	/// <summary>
	/// Leaves lightActive true so that Update keeps evaluating the end curve from the new start
	/// time.
	/// </summary>
	private void DeactivateFlashlight () {
		startTime = Time.time;
		currentCurve = lightEndCurve;
		audioSourceOnOff.clip = offClip;
		audioSourceOnOff.Play();
		audioSourceLoop.Stop();
	}
	
	private void Update () {
		if ( lightActive ) {
			flashlight.intensity = currentCurve.Evaluate(Time.time - startTime)*targetIntensity;
			// Adds flicker. For example, deltaTime 0.02 and noiseSmooth 10 give a factor of 0.2,
			// so the default range adds at most ±0.3.
			flashlight.intensity += Mathf.Lerp(0f, Random.Range(noiseMin, noiseMax), Time.deltaTime * noiseSmooth);
			// Only the end curve evaluating to exactly zero ends the fade-out.
			if ( currentCurve.Evaluate(Time.time - startTime) == 0 && currentCurve == lightEndCurve ) {
				lightActive = false;
				flashlight.enabled = false;
				enabled = false;
			}
		} else {
			return;
		}
	}
}

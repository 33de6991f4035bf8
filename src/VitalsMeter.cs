/*
 * Drives a vitals trace. Every frame it eases rate, amplitude and speed toward the values for
 * eVitalState; then, when no curve is being drawn and lerpRate seconds have passed since the last
 * one finished, it plays a breath sound and enqueues heartGraph on the MeshDrawTool. The draw
 * tool's dequeue event calls DequeuedLastVital, which clears the reading flag and timestamps the
 * finish, so a new beat waits for the previous one and spacing is measured from its end. Test mode
 * steps through the states on a timer.
 */
using UnityEngine;

public class VitalsMeter : MonoBehaviour {

	[Header("Debug")]
	public bool runTestMode;

	[Header("Activate Rate")]
	[Tooltip("After the previous vital has completed, how long of a delay until the next one is queued.")]
	[Range(0f, 2.0f)]
	public float deadRate = 1.0f;
	[Tooltip("After the previous vital has completed, how long of a delay until the next one is queued.")]
	[Range(0f, 2.0f)]
	public float relaxedRate = 1.0f;
	[Range(0f, 2.0f)]
	[Tooltip("After the previous vital has completed, how long of a delay until the next one is queued.")]
	public float normalRate = 0.6f;
	[Range(0f, 2.0f)]
	[Tooltip("After the previous vital has completed, how long of a delay until the next one is queued.")]
	public float tenseRate = 0.3f;
	[Range(0f, 2.0f)]
	[Tooltip("After the previous vital has completed, how long of a delay until the next one is queued.")]
	public float panicRate = 0.2f;

	[Header("Amplitude")]
	[Range(0f, 100f)]
	public float deadAmplitude = 10f;
	[Range(0f, 100f)]
	public float relaxedAmplitude = 35f;
	[Range(0f, 100f)]
	public float normalAmplitude = 40f;
	[Range(0f, 100f)]
	public float tenseAmplitude = 55f;
	[Range(0f, 100f)]
	public float panicAmplitude = 70f;

	[Tooltip("When in scroll mode, will serve as sample rate (giving the effect that the vital occured quicker/slower); when in Equalizer mode, will serve as the period of the animation (how long to animate the wave in and out in seconds).")]
	[Header("Speed")]
	public float deadSpeed = 0.01f;
	[Tooltip("When in scroll mode, will serve as sample rate (giving the effect that the vital occured quicker/slower); when in Equalizer mode, will serve as the period of the animation (how long to animate the wave in and out in seconds).")]
	public float relaxedSpeed = 0.007f;
	[Tooltip("When in scroll mode, will serve as sample rate (giving the effect that the vital occured quicker/slower); when in Equalizer mode, will serve as the period of the animation (how long to animate the wave in and out in seconds).")]
	public float normalSpeed = 0.008f;
	[Tooltip("When in scroll mode, will serve as sample rate (giving the effect that the vital occured quicker/slower); when in Equalizer mode, will serve as the period of the animation (how long to animate the wave in and out in seconds).")]
	public float tenseSpeed = 0.009f;
	[Tooltip("When in scroll mode, will serve as sample rate (giving the effect that the vital occured quicker/slower); when in Equalizer mode, will serve as the period of the animation (how long to animate the wave in and out in seconds).")]
	public float panicSpeed = 0.01f;
	public float smoothSpeed = 1f;

	public float testSwitchRate = 5f;
	
	public AnimationCurve heartGraph;
	public MeshDrawTool drawTool;
	
	private float m_nextTestSwitch;
	
	public EVitalState eVitalState = EVitalState.NORMAL;

	private bool m_readingVital;
	private float m_lastVitalQueue;
	private float lerpRate;
	private float lerpAmplitude;
	private float lerpSpeed;

	private void Start()
	{
		// This subscription is what clears m_readingVital; without the event the meter would queue
		// one vital and stop.
		this.drawTool.onDequeueVital += new MeshDrawTool.OnDequeueVital(DequeuedLastVital);
		this.m_nextTestSwitch = Time.time + testSwitchRate;
	}

	private void Update ()
	{
		if (this.runTestMode)
		{
			this.UpdateTestSwitch();
		}

		// Easing runs before queueing so a new vital uses this frame's eased values.
		LerpValues();

		this.QueueVital();
	}
	
	private void LerpValues()
	{
		switch (eVitalState)
		{
			case EVitalState.DEAD:
				SetTargetValues(deadRate, deadAmplitude, deadSpeed);
				break;
			case EVitalState.RELAXED:
				SetTargetValues(relaxedRate, relaxedAmplitude, relaxedSpeed);
				break;
			case EVitalState.NORMAL:
				SetTargetValues(normalRate, normalAmplitude, normalSpeed);
				break;
			case EVitalState.TENSE:
				SetTargetValues(tenseRate, tenseAmplitude, tenseSpeed);
				break;
			case EVitalState.PANIC:
				SetTargetValues(panicRate, panicAmplitude, panicSpeed);
				break;
		}
	}

	public void SetTargetValues(float targetRate, float targetAmplitude, float targetSpeed)
	{
		// Exponential easing with factor deltaTime times smoothSpeed, e.g. 60 fps and smoothSpeed
		// 1 move each value about 1.7% of the remaining gap per frame; the eased values start at
		// zero, so the first beats come quickly and small.
		lerpRate = Mathf.Lerp(lerpRate, targetRate, Time.deltaTime*smoothSpeed);
		lerpAmplitude = Mathf.Lerp(lerpAmplitude, targetAmplitude, Time.deltaTime*smoothSpeed);
		lerpSpeed = Mathf.Lerp(lerpSpeed, targetSpeed, Time.deltaTime*smoothSpeed);
	}

	private void QueueVital()
	{
		// Waits until the draw tool has reported the last vital dequeued and lerpRate seconds have
		// passed since then; e.g. an eased normal rate of 0.6 gives 0.6 seconds after each finish.
		if (this.m_readingVital || m_lastVitalQueue + this.lerpRate > Time.time)
			return;

		PlayerSoundController.Me.Breath(eVitalState, lerpAmplitude);
		// The reading flag is set only when Enqueue accepts; otherwise the attempt repeats next
		// frame.
		if ( this.drawTool.Enqueue(this.heartGraph, this.lerpAmplitude, this.lerpSpeed) )
		{
			this.m_readingVital = true;
		}
	}

	public void DequeuedLastVital()
	{
		this.m_readingVital = false;
		this.m_lastVitalQueue = Time.time;
	}

	private void UpdateTestSwitch()
	{
		if (Time.time > this.m_nextTestSwitch)
		{
			this.m_nextTestSwitch = Time.time + testSwitchRate;
			
			// Cycles DEAD, RELAXED, NORMAL, TENSE, PANIC and back to DEAD, one step per
			// testSwitchRate seconds.
			switch (this.eVitalState)
			{
				case EVitalState.DEAD:
					this.eVitalState = EVitalState.RELAXED;
					break;
				case EVitalState.RELAXED:
					this.eVitalState = EVitalState.NORMAL;
					break;
				case EVitalState.NORMAL:
					this.eVitalState = EVitalState.TENSE;
					break;
				case EVitalState.TENSE:
					this.eVitalState = EVitalState.PANIC;
					break;
				case EVitalState.PANIC:
					this.eVitalState = EVitalState.DEAD;
					break;
			}
		}
	}
}

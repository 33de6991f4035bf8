/*
 * Plays vehicle sounds: one-shot clips on activation, an engine loop whose pitch follows forward
 * speed, and impact sounds picked and shaped from VehicleCollision data. Awake disables the
 * component, so the pitch update in Update only runs after ActivateVehicle. Each impact gets its
 * own temporary AudioSource at the hit point.
 */
using UnityEngine;

public class VehicleAudio : MonoBehaviour
{
	public AudioSource audioSource;

	public AudioClip enterVehicle;
	public AudioClip initializeEngine;
	public AudioClip deactiveEngine;

	public AudioClip impactSmall;
	public AudioClip impactLarge;

	public AudioSource engineLoop;
	public Vector2 minMaxVelocity;
	public Vector2 minMaxPitch;
	
    // Collision info
	float lerpVelocity = 0f;

	[Range(0f, 1f)] public float impactSoftnessThreshold = 0.4f;

	[Space(5)]
	public float impactMinSpeed = 0.2f;
	public float impactMaxSpeed = 12f;
	
	[Space(5)]
	public float impactMinPitch = 0.3f;
	public float impactMaxPitch = 0.6f;
	public float impactRandomPitch = 0.2f;
	
	[Space(5)]
	public float impactMinVolume = 0.3f;
	public float impactMaxVolume = 1.0f;
	public float impactRandomVolume = 0.2f;

	VehicleCollision vehicleCollision;
	Rigidbody rigidbody;


	void Awake()
	{
		vehicleCollision = GetComponent<VehicleCollision>();
		rigidbody = GetComponent<Rigidbody>();
		enabled = false;
	}

	// When the player enters or exits the vehicle, deactivate or activate the engine.
	public void SetIsBoarded(bool boarded)
	{
		if (boarded)
		{
            ActivateVehicle();
        }
		else
		{
			DeactivateVehicle();
		}
	}

	// Fires when the player activates the vehicle.
	public void ActivateVehicle()
	{
		// Both activation clips play on the same source at once and overlap.
		if(enterVehicle)
		{
			audioSource.PlayOneShot(enterVehicle);
		}
		if(initializeEngine)
		{
			audioSource.PlayOneShot(initializeEngine);
		}

		if(engineLoop)
		{
			engineLoop.Play();
		}
		enabled = true;
	}
	
	// Fires when the player deactivates the vehicle.
	public void DeactivateVehicle()
	{
		// Skips the stop sound when the vehicle has not been activated since Awake.
		if(!enabled)
		{
			return;
		}
		if(deactiveEngine)
		{
			audioSource.PlayOneShot(deactiveEngine);
		}
		if(engineLoop)
		{
			engineLoop.Stop();
		}
	}
	
	public void ImpactSound()
	{
		// We must have both an impactLarge and impactSmall.
		if(!impactLarge || !impactSmall)
		{
			return;
		}

		float speed = vehicleCollision.localImpactVelocity.magnitude;
		
		// p maps speed into 0 to 1: with the defaults 0.2 and 12, a speed of 6.1 gives 0.5, so
		// volume 0.65 and pitch 0.45 before the random offsets of up to 0.2.
		if( speed > impactMinSpeed )
		{
			float p = Mathf.InverseLerp(impactMinSpeed, impactMaxSpeed, speed);
			AudioClip clip = null;
			

			if(!impactSmall)
			{
				clip = impactLarge;
			}
			else
			{
				// Low friction at the hit picks the small clip; friction at or above the threshold
				// picks the large one.
				bool isSoft = vehicleCollision.localImpactFriction < impactSoftnessThreshold;
				clip = isSoft ? impactSmall : impactLarge;
			}
			
			if(clip)
			{
				PlayOneTime(
					clip, 
					transform.TransformPoint(vehicleCollision.localImpactPosition),
					Mathf.Lerp(impactMinVolume, impactMaxVolume, p) + Random.Range(-impactRandomVolume, impactRandomVolume), 
					Mathf.Lerp(impactMinPitch, impactMaxPitch, p) + Random.Range(-impactRandomPitch, impactRandomPitch)
				);	
			}
		}
	}


	void Update()
	{
		if(engineLoop)
		{
			float currentSpeed = transform.InverseTransformDirection(rigidbody.velocity).z;
			// minMaxVelocity.y works as a span above x: with (5, 20), a forward speed of 15 gives
			// 10/20 = 0.5, halfway between the pitches, and moving backward clamps to the low
			// pitch.
			currentSpeed -= minMaxVelocity.x;
		
			engineLoop.pitch = Mathf.Lerp(minMaxPitch.x, minMaxPitch.y, Mathf.Clamp01(currentSpeed / minMaxVelocity.y));
		}
	}


	void PlayOneTime(AudioClip clip, Vector3 position, float volume)
	{
		PlayOneTime(clip, position, volume, 1f);
	}

	void PlayOneTime(AudioClip clip, Vector3 position, float volume, float pitch)
	{
		if(clip == null)
		{
			return;
		}

		// Each impact gets its own positioned 3D source, parented to the vehicle and destroyed
		// after the clip length scaled by its pitch.
		GameObject go = new GameObject("One shot audio");
		go.transform.parent = transform;
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource>();
		source.spatialBlend = 1f;
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		Destroy(go, clip.length / pitch);
	}
}

/*
 * Tints a particle system's start color from scene lighting: the world's snow color is pulled
 * toward ambient light, darkened when a ray toward the sun hits something, then faded toward the
 * sampled sky atmosphere with distance from the main camera. Awake sets an initial color, and
 * Update recomputes it at most every updateRate seconds in play mode and every frame in the
 * editor. The next update time is written inside GetParticleColor, so any call to it also pushes
 * the throttle back.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(ParticleSystem))]
public class ParticleLighting : MonoBehaviour {
	
	public ParticleSystem particleSystem;
	[Range(0,1)]
	public float saturation = 0.95f;
	public float updateRate = 0.5f;
	public float maxDistance = 100f;
	[Range(0,1)]
	public float dist;
	public float densityMod  = 100;
	
	public Collider colliderToIgnore;
	public float atmosMod;
	public Color atmosColor;

	
	public Color snowColor;
	private Color particleColor;
	
	public LayerMask layerMask;
	public LayerMask particleRenderMask;
	
	private float nextUpdate;
	private bool inShadow;

	
	void Awake()
	{
		particleSystem = this.gameObject.GetComponent<ParticleSystem>();

		particleSystem.startColor = GetParticleColor();
	}

	void Start ()
	{
		// Moves the object onto the render mask's first layer if it is not already on one of them.
		if ((particleRenderMask.value & 1<<this.gameObject.layer) == 0)
			this.gameObject.layer = FirstLayerInMask();
	}

	/// <summary>
	/// Returns the index of the lowest set bit in the render mask, e.g. mask value 8 gives layer 3;
	/// if no bit from 0 to 30 is set it stops at 31.
	/// </summary>
	int FirstLayerInMask()
	{
		int layer = 0;
		while (layer < 31 && (particleRenderMask.value & 1<<layer) == 0)
			layer++;
		return layer;
	}

	void Update ()
	{
		if(particleSystem == null)
			return;

		if(!Application.isPlaying || Time.time > nextUpdate )
			particleSystem.startColor = GetParticleColor();
	}
	
	public Color GetParticleColor()
	{
		if(particleSystem == null)
		{
			return snowColor;
		}
		
		if(TOD_Sky.Instance == null)
		 return snowColor;

		if( World.CurrentWorld != null )
		 snowColor = World.CurrentWorld.snowColor;
			

		if ((particleRenderMask.value & 1<<this.gameObject.layer) == 0)
			this.gameObject.layer = FirstLayerInMask();
		
		nextUpdate = Time.time + updateRate;
		
		// modulate the color towards the ambient
		particleColor = Color.Lerp(snowColor  , particleColor * RenderSettings.ambientEquatorColor,  RenderSettings.ambientIntensity);
		
		// set saturation
		particleColor = TOD_Util.ChangeSaturation( particleColor , saturation ); 

		// check shadows
		inShadow = false;
		
		// build the raycast to the sun
		Vector3 sunDirection = TOD_Sky.Instance.SunDirection;
		// Any hit within 2000 units toward the sun means shadow, except hits on colliderToIgnore,
		// so one chosen collider can be skipped.
		RaycastHit[] hits = Physics.RaycastAll(transform.position , sunDirection , 2000f , layerMask,QueryTriggerInteraction.Ignore);
		foreach ( RaycastHit hit in hits )
		{
			// if we have a valid collider to ignore
			if ( colliderToIgnore != null ) 
			{
				if ( hit.collider != colliderToIgnore )
					inShadow = true;
			}
			else
				inShadow = true;
		}

		if(inShadow)
		{
			Debug.DrawRay(transform.position , sunDirection * 2000f , Color.red);
			// modulate the color towards the ambient
			particleColor *= RenderSettings.ambientGroundColor * RenderSettings.ambientSkyColor ;
			particleColor = TOD_Util.ChangeSaturation( particleColor, RenderSettings.ambientIntensity); 
		}
		else
		{
			Debug.DrawRay(transform.position , sunDirection * 2000f , Color.green);
		}
		
		if(TOD_WeatherManager.Me != null)
		{
			// dist is camera distance over the weather manager's maximum, clamped to 0..1; e.g. 50
			// of 100 gives 0.5, moving the color halfway to the atmosphere color and setting alpha
			// to 0.5.
			dist = Mathf.Clamp01(Vector3.Distance(Camera.main.transform.position, this.transform.position)/  TOD_WeatherManager.Me.particleMaxDistance);
			
			atmosMod = TOD_WeatherManager.Me.globalDensity * TOD_WeatherManager.Me.particleDensityMod;
			
			atmosColor = TOD_Sky.Instance.SampleAtmosphere( (Camera.main.transform.position - this.transform.position).normalized, true) * atmosMod;
			 
			// lerp towards the atmosphere color
			particleColor = Color.Lerp(particleColor , atmosColor , dist);
			
			particleColor.a = 1f - dist;
			
			return particleColor;
		}
		
		return particleColor;
	}
}

using UnityEngine;
using SRNetworking;

/// <summary>
/// The weather around the local player. On a planet the weather moves from one preset to another
/// every few minutes (each change is announced with MessageWeatherChange, whose type is the
/// preset's index); above the atmosphere, in orbit and in space there is none. From the weather,
/// the time of day and where the player is (outdoors, in a cave, in a pressurized structure, how
/// high) it gives the ambient temperature and pressure that the suit works against, and the lens,
/// particle and reflection values that the cameras and effects read. World sets the location
/// values when a world starts; God sets inSpace when the player starts in space.
/// </summary>
public class TOD_WeatherManager : MonoBehaviour
{
	[System.Serializable]
	public class Weather
	{
		public string name;

		[Header("Climate")]
		public float temperatureOffset;			// degrees added to the planet's temperature
		public float pressureScale = 1.0f;		// multiplies the planet's surface pressure

		[Header("Sky")]
		public float density = 1.0f;			// how thick the air looks; tints distant particles
		public float visibility = 600.0f;		// distance at which particles have faded out
		public float reflection = 1.0f;			// reflection intensity in full daylight

		[Header("Precipitation")]
		[Range(0, 1)]
		public float rain;						// drops on the lens, 0..1
		public float snowRate;					// snow built up on the suit per second

		[Header("Lens")]
		public float lensBloom = 0.04f;
		public float lensDirt = 0.1f;

		[Header("Duration")]
		public Vector2 duration = new Vector2(300.0f, 900.0f);	// seconds, picked at random
	}

	public static TOD_WeatherManager Me;

	[Header("Location")]
	public LocationType locationType = LocationType.Planet;
	/// <summary>
	/// True while the player is above the planet before entering its atmosphere.
	/// </summary>
	public bool inSpace;
	/// <summary>
	/// Height at which the air has thinned to nothing.
	/// </summary>
	public float atmosphereHeight = 1000.0f;
	/// <summary>
	/// Height below which a ship coming down has entered the atmosphere.
	/// </summary>
	public float entryAltitude = 2000.0f;

	[Header("Planet")]
	public float surfaceTemperature = -10.0f;		// mean temperature on the ground
	public float dayNightTemperatureRange = 30.0f;	// noon is half of it above the mean, night half below
	public float surfacePressure = 9.0f;			// psi on the ground
	public float caveTemperature = 5.0f;
	public float caveParticleDensity = 0.25f;
	public float nightReflection = 0.2f;
	public float snowMeltRate = 0.5f;

	[Header("Pressurized Structure")]
	public float interiorTemperature = 21.0f;
	public float interiorPressure = 14.7f;

	[Header("Space")]
	public float spaceTemperature = -100.0f;
	public float spaceVisibility = 5000.0f;
	public float spaceReflection = 0.5f;
	public float spaceLensBloom = 0.08f;
	public float spaceLensDirt = 0.05f;

	[Header("Weather")]
	/// <summary>
	/// The presets; a preset's index is the weather type that is announced.
	/// </summary>
	public Weather[] weathers = new Weather[]
	{
		new Weather { name = "Clear" },
		new Weather { name = "Overcast", temperatureOffset = -4.0f, density = 1.5f, visibility = 400.0f, reflection = 0.6f, lensBloom = 0.03f, lensDirt = 0.15f },
		new Weather { name = "Rain", temperatureOffset = -6.0f, pressureScale = 0.95f, density = 2.0f, visibility = 250.0f, reflection = 0.4f, rain = 1.0f, lensBloom = 0.05f, lensDirt = 0.4f, duration = new Vector2(120.0f, 400.0f) },
		new Weather { name = "Snow", temperatureOffset = -15.0f, pressureScale = 0.95f, density = 2.5f, visibility = 150.0f, reflection = 0.5f, snowRate = 0.05f, lensBloom = 0.05f, lensDirt = 0.3f, duration = new Vector2(120.0f, 400.0f) }
	};
	/// <summary>
	/// Seconds over which one weather blends into the next.
	/// </summary>
	public float transitionTime = 30.0f;

	public float temperature { get; private set; }
	public float pressure { get; private set; }
	public float dropEmission { get; private set; }
	public float snowAccumulationRate { get; private set; }
	public float lensBloomAmount { get; private set; }
	public float lensDirtAmount { get; private set; }
	public float globalDensity { get; private set; }
	public float particleDensityMod { get; private set; }
	public float particleMaxDistance { get; private set; }
	public float reflectionIntensity { get; private set; }

	// index of the preset being moved to (or settled in), and of the one being left
	private int m_currentWeather = 0;
	private int m_previousWeather = 0;
	private float m_transitionStartTime;
	private float m_nextWeatherChange;
	private bool m_initialized = false;

	private void Awake()
	{
		Me = this;
	}

	private void OnDestroy()
	{
		if (Me == this)
		{
			Me = null;
		}
	}

	private void Start()
	{
		if (!m_initialized)
		{
			InitializeWeather();
		}
	}

	/// <summary>
	/// Starts the weather afresh: a preset is picked at random and applies at once, without a
	/// blend, and its own duration starts.
	/// </summary>
	public void InitializeWeather()
	{
		m_initialized = true;

		m_currentWeather = weathers.Length > 0 ? Random.Range(0, weathers.Length) : 0;
		m_previousWeather = m_currentWeather;
		m_transitionStartTime = Time.time - transitionTime;
		ScheduleNextWeather();
		UpdateWeatherValues();
	}

	/// <summary>
	/// Called once the local player has spawned: the current weather is announced if the player is
	/// under the sky.
	/// </summary>
	public void SpawnPlayer()
	{
		if (!m_initialized)
		{
			InitializeWeather();
		}

		UpdateWeatherValues();

		if (HasWeather())
		{
			new MessageWeatherChange(m_currentWeather);
		}
	}

	/// <summary>
	/// A ship coming down from space has entered the atmosphere: from here on the planet's weather
	/// applies, starting with the current preset, which is announced on a planet.
	/// </summary>
	public void EnterAtmosphere()
	{
		inSpace = false;
		ScheduleNextWeather();
		UpdateWeatherValues();

		if (HasWeather())
		{
			new MessageWeatherChange(m_currentWeather);
		}
	}

	/// <summary>
	/// Debug keys (with cheats on): Right Shift and Slash held, a number key 1..9 switches at once to
	/// that preset.
	/// </summary>
	public void DebugInput()
	{
		if (!Input.GetKey(KeyCode.RightShift) || !Input.GetKey(KeyCode.Slash))
			return;

		for (int i = 0; i < weathers.Length && i < 9; i++)
		{
			if (Input.GetKeyDown(KeyCode.Alpha1 + i))
			{
				SetWeather(i, false);
				print("Weather: " + weathers[i].name);
			}
		}
	}

	private void Update()
	{
		if (HasWeather() && weathers.Length > 1 && Time.time >= m_nextWeatherChange)
		{
			// The next preset is always a different one.
			int next = (m_currentWeather + Random.Range(1, weathers.Length)) % weathers.Length;
			SetWeather(next, true);
		}

		UpdateWeatherValues();
	}

	/// <summary>
	/// Moves to the preset, over transitionTime when blend is set, otherwise at once, and announces
	/// it when the player is under the sky.
	/// </summary>
	private void SetWeather(int index, bool blend)
	{
		if (weathers.Length == 0)
			return;

		index = Mathf.Clamp(index, 0, weathers.Length - 1);
		m_previousWeather = blend ? m_currentWeather : index;
		m_currentWeather = index;
		m_transitionStartTime = blend ? Time.time : Time.time - transitionTime;
		ScheduleNextWeather();

		if (HasWeather())
		{
			new MessageWeatherChange(m_currentWeather);
		}
	}

	private void ScheduleNextWeather()
	{
		Vector2 duration = weathers.Length > 0 ? weathers[m_currentWeather].duration : Vector2.zero;
		m_nextWeatherChange = Time.time + Random.Range(duration.x, duration.y);
	}

	/// <summary>
	/// Weather exists only on a planet once the player is inside its atmosphere.
	/// </summary>
	private bool HasWeather()
	{
		return !inSpace && locationType == LocationType.Planet;
	}

	/// <summary>
	/// 0 at the ground, 1 at atmosphereHeight and above.
	/// </summary>
	private float GetThinness()
	{
		if (Player.Transform == null || atmosphereHeight <= 0.0f)
			return 0.0f;

		return Mathf.Clamp01(Player.Transform.position.y / atmosphereHeight);
	}

	/// <summary>
	/// 0 at night, rising to 1 at noon; full daylight when there is no sky to ask.
	/// </summary>
	private float GetDaylight()
	{
		if (TOD_Sky.Instance == null)
			return 1.0f;

		float hour = TOD_Sky.Instance.Cycle.Hour;
		return Mathf.Clamp01(Mathf.Sin((hour - 6.0f) / 12.0f * Mathf.PI));
	}

	/// <summary>
	/// How far the blend toward the current preset has come, 0..1.
	/// </summary>
	private float GetBlend()
	{
		if (transitionTime <= 0.0f)
			return 1.0f;

		return Mathf.Clamp01((Time.time - m_transitionStartTime) / transitionTime);
	}

	private void UpdateWeatherValues()
	{
		float daylight = GetDaylight();

		if (!HasWeather() || weathers.Length == 0)
		{
			temperature = spaceTemperature;
			pressure = 0.0f;
			dropEmission = 0.0f;
			snowAccumulationRate = -snowMeltRate;
			lensBloomAmount = spaceLensBloom;
			lensDirtAmount = spaceLensDirt;
			globalDensity = 0.0f;
			particleDensityMod = 0.0f;
			particleMaxDistance = spaceVisibility;
			reflectionIntensity = spaceReflection;

			if (Player.IsInPressurizedStructure)
			{
				temperature = interiorTemperature;
				pressure = interiorPressure;
			}
			return;
		}

		Weather from = weathers[m_previousWeather];
		Weather to = weathers[m_currentWeather];
		float blend = GetBlend();
		float air = 1.0f - GetThinness();

		float outdoorTemperature = surfaceTemperature + (daylight - 0.5f) * dayNightTemperatureRange + Mathf.Lerp(from.temperatureOffset, to.temperatureOffset, blend);
		float outdoorPressure = surfacePressure * Mathf.Lerp(from.pressureScale, to.pressureScale, blend);
		float rain = Mathf.Lerp(from.rain, to.rain, blend);
		float snowRate = Mathf.Lerp(from.snowRate, to.snowRate, blend);
		bool underRoof = Player.IsInCave || Player.Structure != null;

		// The air thins toward space with height.
		temperature = Mathf.Lerp(spaceTemperature, outdoorTemperature, air);
		pressure = outdoorPressure * air;

		if (Player.IsInPressurizedStructure)
		{
			temperature = interiorTemperature;
			pressure = interiorPressure;
		}
		else if (Player.IsInCave)
		{
			temperature = caveTemperature;
		}

		// Rain and snow reach the player only under the open sky; snow melts away anywhere else, and
		// where it is above freezing.
		dropEmission = underRoof ? 0.0f : rain * air;
		snowAccumulationRate = (!underRoof && snowRate > 0.0f && temperature <= 0.0f) ? snowRate * air : -snowMeltRate;

		lensBloomAmount = Mathf.Lerp(spaceLensBloom, Mathf.Lerp(from.lensBloom, to.lensBloom, blend), air);
		lensDirtAmount = Mathf.Lerp(spaceLensDirt, Mathf.Lerp(from.lensDirt, to.lensDirt, blend), air);

		globalDensity = Mathf.Lerp(from.density, to.density, blend) * air;
		particleDensityMod = Player.IsInCave ? caveParticleDensity : 1.0f;
		particleMaxDistance = Mathf.Max(1.0f, Mathf.Lerp(spaceVisibility, Mathf.Lerp(from.visibility, to.visibility, blend), air));
		reflectionIntensity = Mathf.Lerp(from.reflection, to.reflection, blend) * Mathf.Lerp(nightReflection, 1.0f, daylight);
	}
}

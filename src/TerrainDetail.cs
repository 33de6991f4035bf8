/*
 * Sets terrain pixel error and detail density from a level of 0, 1 or 2. The level comes from the
 * saved TerrainDetail preference on Start and on apply messages, or from the message when testing.
 * Any other value leaves the terrain unchanged.
 */
using UnityEngine;

public class TerrainDetail : MonoBehaviour {
	
	private Terrain terrain;
	
	void Awake()
	{
		terrain = gameObject.GetComponent<Terrain>();
	}
	
	void Start () 
	{
		ApplySavedSettings();

		// The null check lets this run without a Messenger.
		if(Messenger.use != null) Messenger.use.Listen("graphics", this);
	}
	
	void _TestGraphicsSettings(MessageTestGraphicsSettings msg)
	{
		if(terrain == null) return;

		int value = msg.optionsTerrainDetail;
		switch(value)
		{
		case 0: 
			terrain.heightmapPixelError = 50;
			terrain.detailObjectDensity = 0;
			break;
		case 1:
			terrain.heightmapPixelError = 20;
			terrain.detailObjectDensity = 0.5f;
			break;
		case 2:
			terrain.heightmapPixelError = 10;
			terrain.detailObjectDensity = 1f;
			break;
		}
	}

	void _ApplyGraphicsSettings(MessageApplyGraphicsSettings msg)
	{
		ApplySavedSettings();
	}
	
	public void ApplySavedSettings()
	{
		if(terrain == null) return;

		// GetInt returns 0 for an unset key, so the 50/0 case is the default.
		int value = PlayerPrefs.GetInt("TerrainDetail");
		switch(value)
		{
		case 0: 
			terrain.heightmapPixelError = 50;
			terrain.detailObjectDensity = 0;
			break;
		case 1:
			terrain.heightmapPixelError = 20;
			terrain.detailObjectDensity = 0.5f;
			break;
		case 2:
			terrain.heightmapPixelError = 10;
			terrain.detailObjectDensity = 1f;
			break;
		}
	}
}

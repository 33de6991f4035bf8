using UnityEngine;

/// <summary>
/// Lowers or raises terrain around a world point and repaints the same spot. In debug builds, the
/// heights and texture weights from Start are written back when the application quits.
/// </summary>
public class TerrainDeformer : MonoBehaviour
{
	protected const float DEPTH_METER_CONVERT = 0.05f; //Multiply by this constant to get correct size in meters
	protected const float TEXTURE_SIZE_MULTIPLIER = 1.25f; //Multiply crater size by this to get the texture crater size
	
	/// <summary>
	/// Set in Awake, so if several instances exist, the last one to wake is the one reached through
	/// Me.
	/// </summary>
	public static TerrainDeformer Me;

	private Terrain terr;
	protected int hmWidth; // heightmap width
	protected int hmHeight;  //heightmap height
	protected int alphaMapWidth;
	protected int alphaMapHeight;
	protected int numOfAlphaLayers; 
	private float [,] heightMapBackup;
	private float [,,] alphaMapBackup;
	

	
	public bool TestWithMouse;

	[Range(0.1f, 20f)] public float craterSizeInMeters = 5f;
	[Range(0.01f, 1f)] public float deformationAmount = 0.1f;//10cm by default
	public int terrainDeformationTextureNum = 1;
	public float textureSize = 1f;

	void Awake()
	{
		Me = this;
	}

	// Use this for initialization
	void Start () 
	{
		// All later index math uses these cached sizes, so it assumes the terrain data is not
		// resized after Start.
		terr = GetComponent<Terrain>();

		//Saving heightmap size so we don't have to call it for every iteration
		hmWidth = terr.terrainData.heightmapWidth;
		hmHeight = terr.terrainData.heightmapHeight;
		
		//Saving texture map size so we don't have to call it for every iteration
		alphaMapWidth = terr.terrainData.alphamapWidth;
		alphaMapHeight = terr.terrainData.alphamapHeight;
		
		//Getting the number of alpha map layers we're using
		numOfAlphaLayers=terr.terrainData.alphamapLayers;
		
		//Creating temporary copies of terrain native terrain data if we play in a debug build
		if(Debug.isDebugBuild)
		{
			//Backup heightmap
			heightMapBackup = terr.terrainData.GetHeights(0,0,hmWidth,hmHeight);
			
			
			//Backup texture map
			alphaMapBackup = terr.terrainData.GetAlphamaps(0,0,alphaMapWidth,alphaMapHeight);
		}
	}
	
	
	
	//Resetting the heightmap to its original state when application is done running
	void OnApplicationQuit()
	{
		// The backups are only taken in debug builds, so the restore must keep the same check.
		if(Debug.isDebugBuild)
		{
			terr.terrainData.SetHeights(0,0,heightMapBackup);
			terr.terrainData.SetAlphamaps(0,0,alphaMapBackup);
		}
	}
	
	
	
	/// <summary>
	/// Mouse test: a left click craters and a right click raises at whatever collider the ray hits
	/// first.
	/// </summary>
	void Update()
	{
		if(TestWithMouse)
		{
			if(Input.GetMouseButtonDown(0))
			{
				RaycastHit hit;
				Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
				
				if(Physics.Raycast(r, out hit))
				{
					DestroyTerrain(hit.point, craterSizeInMeters, textureSize);
				}
			}
			
			
			if(Input.GetMouseButtonDown(1))
			{
				RaycastHit hit;
				Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
				
				if(Physics.Raycast(r, out hit))
				{
					RaiseTerrain(hit.point, craterSizeInMeters, textureSize);
				}
			}
		}
	}
	
	
	
	
	
	
	/// <summary>
	/// The texture pass covers craterSizeInMeters * textureSize metres. For example, a 5 m crater
	/// with textureSize 1.25 paints 6.25 m.
	/// </summary>
	public void DestroyTerrain(Vector3 pos, float craterSizeInMeters, float textureSize)
	{
		DeformTerrain(pos, craterSizeInMeters, true);
		TextureDeformation(pos,craterSizeInMeters*textureSize);
	}
	
	
	public void RaiseTerrain(Vector3 pos, float craterSizeInMeters, float textureSize)
	{
		DeformTerrain(pos, craterSizeInMeters, false);
		TextureDeformation(pos,craterSizeInMeters*textureSize);
	}







	protected void DeformTerrain(Vector3 pos, float craterSizeInMeters, bool lower)
	{
		Vector3 tempCoord = GetRelativeTerrainPositionFromPos(pos, terr, hmWidth, hmHeight);
		// World metres to heightmap samples. For example, 513 samples over 1000 m is 0.513 per
		// metre, so a 5 m crater spans 2 samples after truncation.
		int craterWidth = (int) (craterSizeInMeters * (hmWidth / terr.terrainData.size.x));  //conversion from world space to terrain space
		// Along z the block spans twice the crater size. Rows outside the radius are read and
		// written back unchanged.
		int craterLength = (int) (craterSizeInMeters * 2f * (hmHeight / terr.terrainData.size.z));

		int xBase = (int) (tempCoord.x - craterWidth / 2);
		int yBase = (int) (tempCoord.z - craterLength / 2);
		int xStart = Mathf.Max(xBase, 0);
		int yStart = Mathf.Max(yBase, 0);
		int blockWidth = Mathf.Min(xBase + craterWidth, hmWidth) - xStart;
		int blockLength = Mathf.Min(yBase + craterLength, hmHeight) - yStart;
		if(blockWidth <= 0 || blockLength <= 0) return;

		float[,] heights = terr.terrainData.GetHeights(xStart, yStart, blockWidth, blockLength); 
		
		float x, y, distanceFromHypotenuse;
		// Heights are normalised to size.y, so this depth equals craterSize * deformationAmount
		// metres. For example, 5 m * 0.1 on a 600 m tall terrain gives 0.00083, or 0.5 m.
		float depth_in_meter = craterSizeInMeters/terr.terrainData.size.y*deformationAmount;
		float modifier;
		//Go through our heightmap and deform the terrain at the desired spot
		for(int i = 0; i <= (blockLength-1); i++)
		{
			for(int ii = 0; ii <= (blockWidth-1); ii++)
			{
				// x and y are offsets in metres from the centre of the block.
				x = (ii + xStart - xBase - craterWidth/2)/(hmWidth / terr.terrainData.size.x);
				y = (i + yStart - yBase - craterLength/2)/(hmHeight / terr.terrainData.size.z);
				
				distanceFromHypotenuse = Mathf.Abs(Mathf.Sqrt(x*x + y*y));
				
				if(distanceFromHypotenuse < (craterSizeInMeters/2f))
				{
					// Falls from 1 at the centre to 0 at the rim. The pad and random jitter add
					// 0.1 to 0.2, so the rim still moves 10–20% of the full depth and the centre
					// clamps to 1.
					modifier = (craterSizeInMeters/2f - distanceFromHypotenuse)/(craterSizeInMeters/2f);
					
					modifier += 0.1f;//pad it out a bit
					modifier += (UnityEngine.Random.value*0.1f);
					modifier = Mathf.Clamp(modifier, 0f, 1f);
					
					// The clamp keeps heights in the normalised 0..1 range, so repeated craters
					// bottom out at the terrain base.
					if(lower)
						heights[i,ii] = Mathf.Clamp ( heights[i,ii] - (depth_in_meter * modifier), 0f, 1f );
					else
						heights[i,ii] = Mathf.Clamp ( heights[i,ii] + (depth_in_meter * modifier), 0f, 1f );
				}
			}
		}
		
		// Written back at the same origin. Samples outside the circle keep the values read above.
		terr.terrainData.SetHeights(xStart, yStart, heights);
	}
	
	
	protected void TextureDeformation(Vector3 pos, float craterSizeInMeters)
	{
		Vector3 tempCoord = GetRelativeTerrainPositionFromPos(pos, terr, alphaMapWidth, alphaMapHeight);
		int craterWidth = (int) (craterSizeInMeters * (alphaMapWidth / terr.terrainData.size.x));  //conversion from world space to terrain space
		int craterLength = (int) (craterSizeInMeters * (alphaMapHeight / terr.terrainData.size.z));
		int xBase = (int) (tempCoord.x - craterWidth / 2);
		int yBase = (int) (tempCoord.z - craterLength / 2);
		int xStart = Mathf.Max(xBase, 0);
		int yStart = Mathf.Max(yBase, 0);
		int blockWidth = Mathf.Min(xBase + craterWidth, alphaMapWidth) - xStart;
		int blockLength = Mathf.Min(yBase + craterLength, alphaMapHeight) - yStart;
		if(blockWidth <= 0 || blockLength <= 0) return;
		
		// get the normalized data
		float[ , ,] data = terr.terrainData.GetAlphamaps(xStart,yStart,blockWidth,blockLength);
		
		float x, y, distanceFromHypotenuse;
		
		//Go through our texture map and change textures so it looks like there's damage to the terrain
		for(int i = 0; i < blockLength ; i++)
		{
			for(int ii = 0; ii < blockWidth; ii++)
			{
				x = (ii + xStart - xBase - craterWidth/2)/(alphaMapWidth / terr.terrainData.size.x);
				y = (i + yStart - yBase - craterLength/2)/(alphaMapHeight / terr.terrainData.size.z);
				distanceFromHypotenuse = Mathf.Abs(Mathf.Sqrt(x*x + y*y));
				
				if(distanceFromHypotenuse < (craterSizeInMeters/2f))
				{
					//Solid change, we don't use a modifier...it's faster, but may not look as good
					for(int k = 0; k < numOfAlphaLayers; k ++)
					{
						if(k == terrainDeformationTextureNum)
						{
							data[i, ii, k] = 1;
						}
						else
						{
							data[i, ii, k] = 0; 
						}
					}
				}
			}
		}
		terr.terrainData.SetAlphamaps(xStart,yStart,data);
	}
	
	
	/// <summary>
	/// Gives 0..1 on each axis while pos lies within the terrain bounds.
	/// </summary>
	protected Vector3 GetNormalizedPositionRelativeToTerrain( Vector3 pos, Terrain terrain)
	{
		// get the normalized position of this game object relative to the terrain
		Vector3 tempCoord = (pos - terrain.gameObject.transform.position);
		
		Vector3 coord;
		coord.x = tempCoord.x / terr.terrainData.size.x;
		coord.y = tempCoord.y / terr.terrainData.size.y;
		coord.z = tempCoord.z / terr.terrainData.size.z;
		
		return coord;
	}
	
	
	protected Vector3 GetRelativeTerrainPositionFromPos(Vector3 pos, Terrain terrain, int mapWidth, int mapHeight)
	{
		Vector3 coord = GetNormalizedPositionRelativeToTerrain(pos, terrain);
		
		// get the position of the terrain heightmap where this game object is
		return new Vector3( (coord.x * mapWidth), 0f, (coord.z * mapHeight));
	}
	
	
	/// <summary>
	/// Returns pos with only y moved onto the surface, taken at the truncated heightmap sample.
	/// </summary>
	public Vector3 GetTerrainPosition(Vector3 pos)
	{
		Vector3 tempCoord = GetRelativeTerrainPositionFromPos(pos, terr, hmWidth, hmHeight);
		pos.y = transform.position.y + terr.terrainData.GetHeight((int) tempCoord.x, (int) tempCoord.z);
		return pos;
	}
	
	
	/// <summary>
	/// x is the world minimum height and y the world maximum over a sizeInMeters square.
	/// </summary>
	public Vector2 GetMinMaxHeights(Vector3 pos, float sizeInMeters)
	{
		Vector3 tempCoord = GetRelativeTerrainPositionFromPos(pos, terr, hmWidth, hmHeight);
		int width = (int) (sizeInMeters * (hmWidth / terr.terrainData.size.x));  //conversion from world space to terrain space
		int length = (int) (sizeInMeters * (hmHeight / terr.terrainData.size.z));
		int xBase = (int) (tempCoord.x - width / 2);
		int yBase = (int) (tempCoord.z - length / 2);
		
		
		float[,] heights = terr.terrainData.GetHeights(xBase, yBase, width, length); 
		
		// If width or length truncates to 0, the loop never runs and this returns (+inf, -inf)
		// offset by the terrain's y.
		float minHeight = Mathf.Infinity;
		float maxHeight = Mathf.NegativeInfinity;
		
		for(int i = 0; i <= (length-1); i++)
		{
			for(int ii = 0; ii <= (width-1); ii++)
			{
				if(heights[i,ii] < minHeight) minHeight = heights[i,ii];
				if(heights[i,ii] > maxHeight) maxHeight = heights[i,ii];
			}
		}
		
		return new Vector2(transform.position.y + (minHeight * terr.terrainData.size.y), transform.position.y + (maxHeight * terr.terrainData.size.y));
	}
}

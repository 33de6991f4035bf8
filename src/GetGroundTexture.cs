using UnityEngine;

public class GetGroundTexture : MonoBehaviour {

	///<summary>
	///Gets the mix of textures at the world Position
	///</summary>
	public static float [] GetTextureMix (Vector3 worldPos) {
		// Assumes an active terrain exists and reads only that one.
		Terrain myTerrain = Terrain.activeTerrain;
		TerrainData terrainData = myTerrain.terrainData;
		Vector3 terrainPos = myTerrain.transform.position;

		// calculate which splat map cell the worldPos falls within (ignoring y)
		int mapX = (int)(((worldPos.x - terrainPos.x) / terrainData.size.x) * terrainData.alphamapWidth);
		// Example: 1000 units wide with a 512-cell alphamap, an x offset of 500 gives cell 256.
		// Points off the terrain give out-of-range cells.
		int mapZ = (int)(((worldPos.z - terrainPos.z) / terrainData.size.z) * terrainData.alphamapHeight);

		// get the splat data for this cell as a 1x1xN 3d array (where N = numTextures)
		float[,,] splatmapData = terrainData.GetAlphamaps(mapX,mapZ,1,1);

		// change the 1x1xN array into a simple array
		float[] a = new float[splatmapData.GetUpperBound(2)+1];
		for(int i=0;i<a.Length;i++) {
	       a[i] = splatmapData[0,0,i];
	    }
		return a;
	}


	///<summary>
	///Gets the texture of the main texture at the world Position
	///</summary>
	public static int GetMainTexture (Vector3 worldPos) {
		float[] mix = GetTextureMix(worldPos);

		// Ties keep the lower index, and an all-zero mix returns 0.
		float maxMix = 0;
		int maxIndex = 0;
		// loop through each mix value and find the maximum
		for(int n=0;n<mix.Length;n++) {
	      if(mix[n] > maxMix) {
	         maxIndex = n;
	         maxMix = mix[n];
	      }
	    }
		return maxIndex;
	}
}

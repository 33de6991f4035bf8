/*
 * Lets the mouse nudge a terrain's heightmap. A left click raises the one height sample under the
 * cursor by 0.001, and a right click lowers it by the same amount. Start caches the full heightmap
 * once. Each edit updates both that cache and the terrain, so repeated clicks build on earlier
 * ones without reading heights back.
 */
using UnityEngine;

/// <summary>
/// Raise lower terrain2 - Do not use
/// </summary>
public class RaiseLowerTerrain2 : MonoBehaviour {

    public Terrain myTerrain;
    private int xResolution;
    private int zResolution;
    private float[,] heights;

    void Start () {
        xResolution = myTerrain.terrainData.heightmapWidth;
        zResolution = myTerrain.terrainData.heightmapHeight;
        heights = myTerrain.terrainData.GetHeights(0,0,xResolution,zResolution);
    }
    void Update () {
	    if(Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                raiseTerrain(hit.point);
            }
         }

        if (Input.GetMouseButtonDown(1))
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                lowerTerrain(hit.point);
            }
        }
	}
    private void raiseTerrain(Vector3 point)
    {
        // Maps the hit point to a heightmap sample by its fraction of the terrain size. For
        // example, x 500 on a 1000-wide terrain with 513 samples gives 0.5 * 513 = 256.5,
        // truncated to 256.
        int x = (int)((point.x / myTerrain.terrainData.size.x) * xResolution);
        int z = (int)((point.z / myTerrain.terrainData.size.z) * zResolution);

        // The cache is indexed [z, x], row first, matching the layout GetHeights returns.
        float height = heights[z,x];

        height = height + 0.001f;

        float[,] heightMap = new float[1,1];
        heightMap[0,0] = height;
        heights[z, x] = height;

        myTerrain.terrainData.SetHeights(x,z,heightMap);
    }

    private void lowerTerrain(Vector3 point)
    {
        int x = (int)((point.x / myTerrain.terrainData.size.x) * xResolution);
        int z = (int)((point.z / myTerrain.terrainData.size.z) * zResolution);

        float height = heights[z, x];

        height = height - 0.001f;

        float[,] heightMap = new float[1, 1];
        heightMap[0, 0] = height;
        heights[z, x] = height;

        myTerrain.terrainData.SetHeights(x, z, heightMap);
    }
}

/*
 * Holds per-level resource data set in the inspector: the mineral and gas nodes placed in the
 * level, plus designed, current and remaining amounts for metal and gas.
 */
using UnityEngine;
using Core.Data;

public class ResourceManager : MonoBehaviour
{
    [Header("Level Info")]
    public MineralNode[] LevelMineralNodes;
    public GasNode[] LevelGasNodes;

    [Header("Metal")]
    public int DesignedMetalCapacity;
    public int CurrentMetalCapacity;
    public int TotalMetalRemaining;

    [Header("Gas")]
    public int DesignedGasCapacity;
    public int CurrentGasCapacity;
    public int TotalGasRemaining;

    [ExecuteInEditMode]
    public void Start()
    {
    }

    public void OnDestroy()
    {
        if (LevelMineralNodes.Length > 0)
        {
            int total = 0;
            for (int j = 0; j < LevelMineralNodes.Length; j++)
            {
                // Null or destroyed entries in the node array are skipped, and each node's
                // RemainingResources is truncated to an int before it is added.
                if (LevelMineralNodes[j] != null)
                {
                    total += (int)LevelMineralNodes[j].RemainingResources;
                }
            }
        }

        if (LevelGasNodes.Length > 0)
        {
            int total = 0;
            for (int j = 0; j < LevelGasNodes.Length; j++)
            {
                if (LevelGasNodes[j] != null)
                {
                    total += (int)LevelGasNodes[j].RemainingResources;
                }
            }
        }
    }
}

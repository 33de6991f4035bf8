/*
 * Defines a contract that applies a Chunk to Unity TerrainData through an IEnumerator, so callers
 * can step through the work.
 */
using System.Collections;

namespace MapMagic
{
    public interface IOutput
    {
        IEnumerator Apply(Chunk chunk, UnityEngine.TerrainData data);
    }
}

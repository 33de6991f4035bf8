// Stand-in for the terrain generator plugin: Chunk, one generated terrain tile, which src's IOutput
// takes as a parameter.
namespace MapMagic
{
	public class Chunk
	{
	}
}

// Stand-in for the object pool plugin: its namespace, which src imports and uses nothing from.
namespace PathologicalGames
{
	internal static class NamespaceMarker
	{
	}
}

// Stand-in for the line-drawing plugin: its namespace, which src imports and uses nothing from.
namespace Vectrosity
{
	internal static class NamespaceMarker
	{
	}
}

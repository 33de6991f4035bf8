// Stand-in for the localisation plugin: its namespace, which src imports and uses nothing from.
namespace SmartLocalization
{
	internal static class NamespaceMarker
	{
	}
}

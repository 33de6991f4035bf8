// Stand-in for the input plugin (namespace Rewired): the namespace of its control-remapping screen,
// which src imports and uses nothing from.
namespace Rewired.UI.ControlMapper
{
	internal static class NamespaceMarker
	{
	}
}

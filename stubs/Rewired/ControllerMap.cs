// Stand-in for the input plugin (namespace Rewired): ControllerMap, one category of a player's
// bindings; it keeps whether it is enabled.
namespace Rewired
{
	public class ControllerMap
	{
		internal readonly string m_categoryName;

		internal ControllerMap(string categoryName)
		{
			m_categoryName = categoryName;
			enabled = true;
		}

		public bool enabled { get; set; }
	}
}

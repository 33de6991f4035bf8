// Stand-in for the input plugin (namespace Rewired): Player. Actions are read by name from the
// engine stand-in's input state (set through StandIn.SetButton/SetAxis); a press or release lasts
// one frame, and an action held as a button reads 1 as an axis.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public class Player
	{
		readonly ControllerHelper m_controllers = new ControllerHelper();

		internal Player() { }

		public ControllerHelper controllers { get { return m_controllers; } }

		public bool GetButton(string actionName) { return StandInInput.Held(actionName); }
		public bool GetButtonDown(string actionName) { return StandInInput.Down(actionName); }
		public bool GetButtonUp(string actionName) { return StandInInput.Up(actionName); }

		public float GetAxis(string actionName)
		{
			float value = StandInInput.Axis(actionName);
			if (value == 0f && StandInInput.Held(actionName)) value = 1f;
			return value;
		}

		public sealed class ControllerHelper
		{
			readonly MapHelper m_maps = new MapHelper();

			internal ControllerHelper() { }

			public MapHelper maps { get { return m_maps; } }

			// The player's maps: one per category, made when a category is first named.
			public sealed class MapHelper
			{
				readonly List<ControllerMap> m_maps = new List<ControllerMap>();

				internal MapHelper() { }

				public IEnumerable<ControllerMap> GetAllMaps() { return m_maps.ToArray(); }

				public IEnumerable<ControllerMap> GetAllMapsInCategory(string categoryName) { return new[] { MapFor(categoryName) }; }

				public void SetMapsEnabled(bool state, string categoryName) { MapFor(categoryName).enabled = state; }

				ControllerMap MapFor(string categoryName)
				{
					foreach (ControllerMap map in m_maps)
						if (map.m_categoryName == categoryName) return map;
					var added = new ControllerMap(categoryName);
					m_maps.Add(added);
					return added;
				}
			}
		}
	}
}

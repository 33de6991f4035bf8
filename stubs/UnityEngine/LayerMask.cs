// Stand-in for the Unity engine: LayerMask, a bit mask of layers, and the project's layer table
// (the layer names that src uses; 0 to 7 are the engine's built-in layers).
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_names = new string[32];

		static LayerMask()
		{
			s_names[0] = "Default";
			s_names[1] = "TransparentFX";
			s_names[2] = "Ignore Raycast";
			s_names[4] = "Water";
			s_names[5] = "UI";
			s_names[8] = "Ground";
			s_names[9] = "LocalPlayer";
			s_names[10] = "RemotePlayer";
			s_names[11] = "Enemy";
			s_names[12] = "EnemyCol";
			s_names[13] = "Weapon";
			s_names[14] = "Floor";
			s_names[15] = "AIWall";
			s_names[16] = "NoCollisionTrigger";
			s_names[28] = "Structure";
		}

		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		// The layer's number, or -1 for a name that is not in the table.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < s_names.Length; i++)
				if (s_names[i] == layerName) return i;
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			if (layerNames == null) return 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}
}

/*
 * Stand-in for UnityEngine.LayerMask (the engine is not here): a bit mask of layers, with a small fixed table of
 * layer names (Unity's built-in layers and the ones the game names).
 */
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		static readonly string[] s_layerNames = new string[32];

		static LayerMask()
		{
			s_layerNames[0] = "Default";
			s_layerNames[1] = "TransparentFX";
			s_layerNames[2] = "Ignore Raycast";
			s_layerNames[4] = "Water";
			s_layerNames[5] = "UI";
			s_layerNames[8] = "NGUI";
			s_layerNames[9] = "DepthClear";
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName) { return Array.IndexOf(s_layerNames, layerName); }
	}
}

// Stand-in for the Unity engine (UnityEngine): LayerMask and the layer table. Only the members the project's code calls.
namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers, then the project's user layers (the names its code asks for).
		static readonly string[] s_Layers = BuildLayers();

		static string[] BuildLayers()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[8] = "GuiLayer2";
			names[9] = "GuiLayer3";
			names[10] = "VectorGraphics";
			return names;
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= 32) return "";
			return s_Layers[layer] ?? "";
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++)
				if (s_Layers[i] != null && s_Layers[i] == layerName) return i;
			return -1;
		}
	}
}

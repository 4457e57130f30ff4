// Stand-in for Unity's engine (UnityEngine): layer masks and the layer-name table (the host may name layers).
namespace UnityEngine
{
    public struct LayerMask
    {
        [SerializeField]
        int m_Mask;

        // Unity's built-in layers; the host names the project's own with SetLayerName.
        static readonly string[] names = new string[32]
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "",
            "", "", "", "", "", "", "", "",
            "", "", "", "", "", "", "", "",
        };

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static void SetLayerName(int layer, string layerName)
        {
            names[layer] = layerName ?? "";
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= names.Length)
            {
                return "";
            }
            return names[layer];
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null)
            {
                return 0;
            }
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}

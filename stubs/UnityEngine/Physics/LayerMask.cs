// Stand-in for Unity (UnityEngine): LayerMask and the project's layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        // Unity's built-in layers plus the game's own (from LayerManager, HeroCamera, MapObjectives ..., Map for the map's
        // nodes), index 8 and up.
        internal static readonly string[] names = new string[32]
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "Hero", "Disabled", "UIOverlay", "UIPopup", "EnemyDangerBullet", "BulletTravel", "EnemyBulletTravel", "PodiumBackground",
            "Map", null, null, null, null, null, null, null, null, null, null, null, null, null, null, null
        };

        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>
        /// Names come from the fixed table above, which only Engine.SetLayerName changes, whereas
        /// Unity reads layer names from the project's Tags and Layers settings.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (names[i] != null && names[i] == layerName) return i;
            return -1;
        }

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public static partial class Engine
    {
        public static void SetLayerName(int layer, string name) => LayerMask.names[layer] = string.IsNullOrEmpty(name) ? null : name;
    }
}

// Stand-in for Unity (UnityEngine): Renderer family (material instances, property blocks, bounds), TrailRenderer, TextMesh.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        [NonSerialized] HashSet<Material> m_Owned;
        [NonSerialized] MaterialPropertyBlock m_Block;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        /// <summary>
        /// In Unity, isVisible is true only when some camera renders the object; this stub just
        /// checks that the renderer is enabled and that its GameObject is active in the hierarchy.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { var m = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1]; m[0] = value; m_Materials = m; }
        }

        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }

        Material Own(Material m)
        {
            if (m == null) return null;
            m_Owned ??= new HashSet<Material>();
            if (m_Owned.Contains(m)) return m;
            var copy = new Material(m) { name = m.name + " (Instance)" };
            m_Owned.Add(copy);
            return copy;
        }

        public Material material
        {
            get { var m = Own(sharedMaterial); if (!ReferenceEquals(m, sharedMaterial)) sharedMaterial = m; return m; }
            set { sharedMaterial = value; if (value != null) (m_Owned ??= new HashSet<Material>()).Add(value); }
        }

        public Material[] materials
        {
            get { var m = Array.ConvertAll(m_Materials, Own); m_Materials = m; return (Material[])m.Clone(); }
            set { sharedMaterials = value; m_Owned ??= new HashSet<Material>(); foreach (var m in m_Materials) if (m != null) m_Owned.Add(m); }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) { m_Block = null; return; }
            m_Block = new MaterialPropertyBlock();
            m_Block.props.CopyFrom(properties.props);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_Block != null) dest.props.CopyFrom(m_Block.props);
        }

        internal virtual Bounds? LocalBounds()
        {
            var filter = GetComponent<MeshFilter>();
            var mesh = filter != null ? filter.sharedMesh : null;
            return mesh != null ? mesh.bounds : (Bounds?)null;
        }

        internal virtual Transform BoundsSpace => transform;

        public Bounds bounds
        {
            get
            {
                var local = LocalBounds();
                if (local == null) return new Bounds(transform.position, Vector3.one);
                var m = BoundsSpace.localToWorldMatrix;
                Vector3 c = local.Value.center, e = local.Value.extents;
                var size = new Vector3(
                    Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
                    Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
                    Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z) * 2f;
                return new Bounds(m.MultiplyPoint3x4(c), size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Bounds m_LocalBounds;
        bool m_HasLocalBounds;

        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public bool updateWhenOffscreen { get; set; }

        public Bounds localBounds
        {
            get => m_HasLocalBounds ? m_LocalBounds : sharedMesh != null ? sharedMesh.bounds : default;
            set { m_LocalBounds = value; m_HasLocalBounds = true; }
        }

        internal override Bounds? LocalBounds() => m_HasLocalBounds || sharedMesh != null ? localBounds : (Bounds?)null;
        internal override Transform BoundsSpace => rootBone != null ? rootBone : transform;
    }

    public class TrailRenderer : Renderer, IEngineTick
    {
        [NonSerialized] List<Vector3> m_Points;
        [NonSerialized] List<float> m_Times;

        public float time { get; set; } = 5f;
        public float minVertexDistance { get; set; } = 0.1f;
        public bool emitting { get; set; } = true;
        public float widthMultiplier { get; set; } = 1f;
        public int positionCount => m_Points?.Count ?? 0;
        public Vector3 GetPosition(int index) => m_Points[index];

        public void Clear() { m_Points?.Clear(); m_Times?.Clear(); }

        public void AddPosition(Vector3 position)
        {
            (m_Points ??= new List<Vector3>()).Add(position);
            (m_Times ??= new List<float>()).Add(Time.time);
        }

        void IEngineTick.EngineTick()
        {
            if (!enabled) return;
            while (m_Times != null && m_Times.Count > 0 && Time.time - m_Times[0] > time) { m_Times.RemoveAt(0); m_Points.RemoveAt(0); }
            var p = transform.position;
            if (emitting && (positionCount == 0 || Vector3.Distance(m_Points[m_Points.Count - 1], p) >= minVertexDistance)) AddPosition(p);
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
    }
}

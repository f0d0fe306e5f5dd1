// Stand-in for Unity (UnityEngine): Mesh data with real bounds and normal recalculation, and MeshFilter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_UV = new Vector2[0], m_UV2 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Mesh() { }

        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get => Copy(m_Vertices); set => m_Vertices = Copy(value); }
        public Vector3[] normals { get => Copy(m_Normals); set => m_Normals = Copy(value); }
        public Vector4[] tangents { get => Copy(m_Tangents); set => m_Tangents = Copy(value); }
        public Vector2[] uv { get => Copy(m_UV); set => m_UV = Copy(value); }
        public Vector2[] uv2 { get => Copy(m_UV2); set => m_UV2 = Copy(value); }
        public Color[] colors { get => Copy(m_Colors); set => m_Colors = Copy(value); }
        public Color32[] colors32
        {
            get => Array.ConvertAll(m_Colors, c => (Color32)c);
            set => m_Colors = value == null ? new Color[0] : Array.ConvertAll(value, c => (Color)c);
        }
        public int vertexCount => m_Vertices.Length;
        public Bounds bounds { get; set; }

        public int[] triangles
        {
            get { var all = new List<int>(); foreach (var s in m_SubMeshes) all.AddRange(s); return all.ToArray(); }
            set { m_SubMeshes = new List<int[]> { Copy(value) }; RecalculateBounds(); }
        }

        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set
            {
                var subs = new List<int[]>(m_SubMeshes);
                while (subs.Count > value) subs.RemoveAt(subs.Count - 1);
                while (subs.Count < value) subs.Add(new int[0]);
                m_SubMeshes = subs;
            }
        }

        public int[] GetTriangles(int submesh) => Copy(m_SubMeshes[submesh]);

        public void SetTriangles(int[] triangles, int submesh)
        {
            // An index past the last submesh grows subMeshCount to fit, padding with empty
            // submeshes; Unity instead logs an out-of-bounds error and leaves the triangles unset.
            if (submesh >= m_SubMeshes.Count) subMeshCount = submesh + 1;
            var subs = new List<int[]>(m_SubMeshes);
            subs[submesh] = Copy(triangles);
            m_SubMeshes = subs;
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var tris in m_SubMeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    var face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]).normalized;
                    n[a] += face; n[b] += face; n[c] += face;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void MarkDynamic() { }
        /// <summary>
        /// Both calls do nothing here, and every array stays readable; in Unity,
        /// UploadMeshData(true) frees the CPU-side copy so the mesh data can no longer be read.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0];
            m_UV = new Vector2[0]; m_UV2 = new Vector2[0]; m_Colors = new Color[0];
            m_SubMeshes = new List<int[]> { new int[0] };
            bounds = default;
        }

        internal Mesh Duplicate() => new Mesh
        {
            name = name + " Instance", m_Vertices = m_Vertices, m_Normals = m_Normals, m_Tangents = m_Tangents,
            m_UV = m_UV, m_UV2 = m_UV2, m_Colors = m_Colors, m_SubMeshes = m_SubMeshes, bounds = bounds
        };
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        [NonSerialized] Mesh m_Instance;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = m_Instance = new Mesh();
                else if (!ReferenceEquals(m_Mesh, m_Instance)) m_Mesh = m_Instance = m_Mesh.Duplicate();
                return m_Mesh;
            }
            set { m_Mesh = m_Instance = value; }
        }
    }
}

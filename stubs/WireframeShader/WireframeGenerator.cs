// Stand-in for The Amazing Wireframe Shader (VacuumShaders.TheAmazingWireframeShader): mesh copy with barycentric wire data.
using UnityEngine;

namespace VacuumShaders.TheAmazingWireframeShader
{
    public static class WireframeGenerator
    {
        // Unshares every triangle and writes barycentric markers to colors (and uv2); in quad mode each triangle's
        // longest edge (the quad diagonal) is marked hidden by raising the opposite vertex's coordinate on all three corners.
        public static Mesh GenerateQuads(Mesh source, float normalCoef, float angleCoef, float areaCoef)
        {
            Vector3[] vertices = source.vertices;
            Vector3[] normals = source.normals;
            Vector2[] uv = source.uv;
            int[] triangles = source.triangles;
            int n = triangles.Length;
            var outVertices = new Vector3[n];
            var outNormals = normals != null && normals.Length == vertices.Length ? new Vector3[n] : null;
            var outUv = uv != null && uv.Length == vertices.Length ? new Vector2[n] : null;
            var colors = new Color[n];
            var uv2 = new Vector2[n];
            var outTriangles = new int[n];
            for (int f = 0; f < n; f += 3)
            {
                Vector3 a = vertices[triangles[f]], b = vertices[triangles[f + 1]], c = vertices[triangles[f + 2]];
                float ab = (b - a).sqrMagnitude, bc = (c - b).sqrMagnitude, ca = (a - c).sqrMagnitude;
                int hidden = bc >= ab && bc >= ca ? 0 : ca >= ab ? 1 : 2;
                for (int k = 0; k < 3; k++)
                {
                    int src = triangles[f + k], dst = f + k;
                    outVertices[dst] = vertices[src];
                    if (outNormals != null) outNormals[dst] = normals[src];
                    if (outUv != null) outUv[dst] = uv[src];
                    var bary = new float[] { k == 0 ? 1 : 0, k == 1 ? 1 : 0, k == 2 ? 1 : 0 };
                    bary[hidden] = 1f;
                    colors[dst] = new Color(bary[0], bary[1], bary[2], 1f);
                    uv2[dst] = new Vector2(bary[0], bary[1]);
                    outTriangles[dst] = dst;
                }
            }
            var mesh = new Mesh { name = source.name + " (Wireframe)" };
            mesh.vertices = outVertices;
            if (outNormals != null) mesh.normals = outNormals;
            if (outUv != null) mesh.uv = outUv;
            mesh.uv2 = uv2;
            mesh.colors = colors;
            mesh.triangles = outTriangles;
            mesh.RecalculateBounds();
            return mesh;
        }
    }
}

// Stand-in for the community NormalSolver script: smoothing normals across faces within an angle, welding by position.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NormalSolver
{
    public static void RecalculateNormals(Mesh mesh, float angle)
    {
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;
        float cosLimit = Mathf.Cos(Mathf.Clamp(angle, 0f, 180f) * Mathf.Deg2Rad) - 1e-4f;

        var faceNormals = new Vector3[triangles.Length / 3];
        var facesAtVertex = new List<int>[vertices.Length];
        var facesAtPosition = new Dictionary<Vector3, List<int>>();
        for (int f = 0; f < faceNormals.Length; f++)
        {
            Vector3 a = vertices[triangles[f * 3]], b = vertices[triangles[f * 3 + 1]], c = vertices[triangles[f * 3 + 2]];
            faceNormals[f] = Vector3.Cross(b - a, c - a).normalized;
            for (int k = 0; k < 3; k++)
            {
                int v = triangles[f * 3 + k];
                (facesAtVertex[v] ??= new List<int>()).Add(f);
                if (!facesAtPosition.TryGetValue(vertices[v], out var list)) facesAtPosition[vertices[v]] = list = new List<int>();
                list.Add(f);
            }
        }

        var normals = new Vector3[vertices.Length];
        for (int v = 0; v < vertices.Length; v++)
        {
            if (facesAtVertex[v] == null) { normals[v] = Vector3.up; continue; }
            Vector3 own = Vector3.zero;
            foreach (int f in facesAtVertex[v]) own += faceNormals[f];
            own = own.normalized;
            Vector3 sum = Vector3.zero;
            foreach (int f in new HashSet<int>(facesAtPosition[vertices[v]]))
                if (Vector3.Dot(faceNormals[f], own) >= cosLimit) sum += faceNormals[f];
            normals[v] = sum.sqrMagnitude > 0f ? sum.normalized : own;
        }
        mesh.normals = normals;
    }
}

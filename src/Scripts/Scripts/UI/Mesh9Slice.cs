/*
 * Builds a 4x4-vertex, nine-cell quad mesh whose corner and edge caps keep fixed sizes while the
 * middle stretches to fill `bounds`. Awake creates the mesh and its fixed triangle list, assigns
 * it to the first MeshFilter found in children, then fills positions and both UV sets. UpdateMesh
 * refreshes all three afterwards. The vertex and UV arrays are reused on every update and pushed
 * to the mesh each time. In the editor outside play mode, gizmo drawing rebuilds the mesh so field
 * edits show immediately.
 */
using UnityEngine;

public class Mesh9Slice : MonoBehaviour {
	/// <summary>
	/// Target rectangle. SetVerticies widens its extents when they are smaller than the combined
	/// caps, so opposite caps never overlap.
	/// </summary>
	public Bounds bounds;
	public TextAnchor anchor = TextAnchor.MiddleCenter;

	public float topCapHeight = 1;
	public float bottomCapHeight = 1;
	public float leftCapWidth = 1;
	public float rightCapWidth = 1;

	MeshFilter meshFilter;
	/// <summary>
	/// UV rectangle that the whole grid maps onto; the cap fractions below are interpolated inside
	/// it.
	/// </summary>
	public float topUV;
	public float bottomUV = 1;
	public float rightUV = 1;
	public float leftUV;

	Mesh mesh;

	/// <summary>
	/// topCapUVEnd sets the v of vertex row 8, and bottomCapUVStart sets the v of row 4. Both are
	/// measured from topUV toward bottomUV.
	/// </summary>
	public float topCapUVEnd = 0.333f;
	public float bottomCapUVStart = 0.666f;
	public float leftCapUVEnd = 0.333f;
	public float rightCapUVStart = 0.666f;

	/// <summary>
	/// Reusable buffers for a 4x4 grid indexed row*4 + column, with rows running from the top. The
	/// 54 indices form 18 triangles, two per cell of the 3x3 grid.
	/// </summary>
	Vector3[] verticies = new Vector3[16];
	Vector2[] uv = new Vector2[16];
	Vector2[] uv2 = new Vector2[16];
	int[] triangles = new int[54];

	/// <summary>
	/// Lazily caches the first MeshFilter on this object or its children; it stays null when there
	/// is none, and Awake then skips mesh creation.
	/// </summary>
	MeshFilter MeshFilter {
		get {
			if(meshFilter == null)
			{
				meshFilter = this.GetComponentInChildren<MeshFilter>();
			}
			return meshFilter;
		}
	}

	/// <summary>
	/// Call after changing bounds, anchor, caps or UV fields. Each setter returns early until Awake
	/// has created the mesh.
	/// </summary>
	public void UpdateMesh()
	{
		SetVerticies ();
		SetUV ();
		SetUV2();
	}

	public void SetVerticies()
	{
		if(mesh == null)
		{
			return;
		}
		
		// Example: bounds width 1 with left and right caps of 1 gives extents.x = max(0.5, 1) = 1,
		// so the mesh is 2 wide and the middle column has zero width.
		Vector3 extents = bounds.extents;

		extents.x = Mathf.Max(extents.x, ( leftCapWidth + rightCapWidth)*0.5f );
		extents.y = Mathf.Max(extents.y, ( topCapHeight + bottomCapHeight)*0.5f);

		Vector3 c = bounds.center;

		// The anchor moves the centre so the named edge lands on bounds.center. For example,
		// LowerLeft shifts the centre up and right by the extents, putting the bottom-left corner
		// on bounds.center.
		if( anchor == TextAnchor.LowerLeft || anchor == TextAnchor.LowerCenter || anchor == TextAnchor.LowerRight )
		{
			c.y += extents.y;
		}


		if(anchor == TextAnchor.UpperLeft || anchor == TextAnchor.UpperCenter || anchor == TextAnchor.UpperRight)
		{
			c.y -= extents.y;
		}

		if(anchor == TextAnchor.UpperLeft || anchor == TextAnchor.MiddleLeft || anchor == TextAnchor.LowerLeft)
		{
			c.x += extents.x;
		}
	
		if( anchor == TextAnchor.UpperRight || anchor == TextAnchor.MiddleRight || anchor == TextAnchor.LowerRight )
		{
			c.x -= extents.x;
		}

		// Rows run from the outer top edge, to the top cap's inner edge, to the bottom cap's inner
		// edge, to the outer bottom edge. Columns follow the same pattern left to right using the
		// cap widths.
		verticies[0] = c + new Vector3(-extents.x, extents.y, 0);
		verticies[1] = c + new Vector3(-extents.x+leftCapWidth, extents.y, 0 );
		verticies[2] = c + new Vector3(extents.x - rightCapWidth, extents.y, 0);
		verticies[3] = c + new Vector3(extents.x, extents.y, 0 );

		verticies[4] = c + new Vector3(-extents.x, extents.y - topCapHeight, 0);
		verticies[5] = c + new Vector3(-extents.x+leftCapWidth, extents.y - topCapHeight, 0 );
		verticies[6] = c + new Vector3(extents.x - rightCapWidth, extents.y - topCapHeight, 0);
		verticies[7] = c + new Vector3(extents.x, extents.y - topCapHeight, 0 );
		
		verticies[8] = c + new Vector3(-extents.x, -extents.y + bottomCapHeight, 0);
		verticies[9] = c + new Vector3(-extents.x+leftCapWidth, -extents.y + bottomCapHeight, 0 );
		verticies[10] = c + new Vector3(extents.x - rightCapWidth, -extents.y + bottomCapHeight, 0);
		verticies[11] = c + new Vector3(extents.x, -extents.y + bottomCapHeight, 0 );

		verticies[12] = c + new Vector3(-extents.x, -extents.y, 0);
		verticies[13] = c + new Vector3(-extents.x + leftCapWidth, -extents.y, 0 );
		verticies[14] = c + new Vector3(extents.x - rightCapWidth, -extents.y, 0);
		verticies[15] = c + new Vector3(extents.x, -extents.y, 0 );

		// Bounds must be recalculated after the vertices move, or the mesh keeps its old extent.
		mesh.vertices = verticies;
		mesh.RecalculateBounds();
	}

	void SetUV2()
	{
		if(mesh == null)
		{
			return;
		}

		// uv2 spans 0..1 across the whole shape, with cap lines at their fraction of bounds.size
		// rather than of the widened extents. Example: size.x 4 with 1-unit side caps gives
		// columns 0, 0.25, 0.75 and 1. InverseLerp clamps, and it returns 0 for a zero size.
		float u_0 = 0;
		float u_1 = 1;
		float v_0 = 0;
		float v_1 = 1;

		float v_0_uv2 = Mathf.InverseLerp(0, bounds.size.y, topCapHeight);
		float v_1_uv2 = Mathf.InverseLerp(0, bounds.size.y, bounds.size.y - bottomCapHeight );

		float u_0_uv2 = Mathf.InverseLerp(0, bounds.size.x, leftCapWidth);
		float u_1_uv2 = Mathf.InverseLerp(0, bounds.size.x, bounds.size.x - rightCapWidth );

		// Row 0 gets v 1 and row 12 gets v 0. Row 4 takes 1 minus the bottom cap fraction, and row
		// 8 takes the top cap fraction.
		uv2[0] = new Vector2(v_0,u_1);
		uv2[1] = new Vector2(u_0_uv2,u_1);
		uv2[2] = new Vector2(u_1_uv2,u_1);
		uv2[3] = new Vector2(v_1,u_1);

		uv2[4] = new Vector2(v_0,v_1_uv2);
		uv2[5] = new Vector2(u_0_uv2,v_1_uv2);
		uv2[6] = new Vector2(u_1_uv2,v_1_uv2);
		uv2[7] = new Vector2(v_1,v_1_uv2);
		
		uv2[8] = new Vector2(v_0,v_0_uv2);
		uv2[9] = new Vector2(u_0_uv2,v_0_uv2);
		uv2[10] = new Vector2(u_1_uv2,v_0_uv2);
		uv2[11] = new Vector2(v_1,v_0_uv2);

		uv2[12] = new Vector2(v_0,u_0);
		uv2[13] = new Vector2(u_0_uv2,u_0);
		uv2[14] = new Vector2(u_1_uv2,u_0);
		uv2[15] = new Vector2(v_1,u_0);

		mesh.uv2 = uv2;
	}

	void SetUV()
	{
		if(mesh == null)
		{
			return;
		}

		// Row 0, the top edge, takes bottomUV and row 12 takes topUV. Example with topUV 0,
		// bottomUV 1 and the default fractions: rows get v 1, 0.666, 0.333 and 0, and columns get
		// u 0, 0.333, 0.666 and 1.
		float topTextureVStart = Mathf.Lerp(topUV, bottomUV, topCapUVEnd);
		float bottomTextureVEnd = Mathf.Lerp(topUV, bottomUV, bottomCapUVStart);

		float leftTextureUEnd = Mathf.Lerp(leftUV, rightUV, leftCapUVEnd);
		float rightTextureUStart = Mathf.Lerp(leftUV, rightUV, rightCapUVStart);

		uv[0] = new Vector2(leftUV, bottomUV);
		uv[1] = new Vector2(leftTextureUEnd, bottomUV);
		uv[2] = new Vector2(rightTextureUStart, bottomUV);
		uv[3] = new Vector2(rightUV, bottomUV);

		uv[4] = new Vector2(leftUV, bottomTextureVEnd);
		uv[5] = new Vector2(leftTextureUEnd, bottomTextureVEnd);
		uv[6] = new Vector2(rightTextureUStart, bottomTextureVEnd);
		uv[7] = new Vector2(rightUV, bottomTextureVEnd);
		
		uv[8] = new Vector2(leftUV, topTextureVStart);
		uv[9] = new Vector2(leftTextureUEnd, topTextureVStart);
		uv[10] = new Vector2(rightTextureUStart, topTextureVStart);
		uv[11] = new Vector2(rightUV, topTextureVStart);

		uv[12] = new Vector2(leftUV, topUV);
		uv[13] = new Vector2(leftTextureUEnd, topUV);
		uv[14] = new Vector2(rightTextureUStart, topUV);
		uv[15] = new Vector2(rightUV, topUV);

		mesh.uv = uv;
	}

	void Awake()
	{
		if(MeshFilter == null)
		{
			return;
		}

		// MarkDynamic hints that the vertex data will be rewritten often.
		mesh = new Mesh();
		mesh.MarkDynamic();
		// Vertices are set before triangles because Unity rejects indices beyond the current
		// vertex count.
		mesh.vertices = verticies;
		mesh.uv = uv;

		int t = 0;

		// Each pass covers one row of cells between vertex rows i and i+1 (j = 4i), with two
		// triangles per cell. For example, the first cell uses 0-1-4 and 4-1-5. Three rows of
		// three cells at six indices each fill all 54 entries.
		for(int i = 0; i < 3; i++)
		{
			int j = i * 4;

			triangles[t++]=0+j;
			triangles[t++]=1+j;
			triangles[t++]=4+j;

			triangles[t++]=4+j;
			triangles[t++]=1+j;
			triangles[t++]=5+j;


			triangles[t++]=1+j;
			triangles[t++]=2+j;
			triangles[t++]=5+j;
			
			triangles[t++]=5+j;
			triangles[t++]=2+j;
			triangles[t++]=6+j;
			
			
			triangles[t++]=2+j;
			triangles[t++]=3+j;
			triangles[t++]=6+j;
			
			triangles[t++]=6+j;
			triangles[t++]=3+j;
			triangles[t++]=7+j;
		}
		mesh.triangles = triangles;

		MeshFilter.mesh = mesh;
		SetVerticies ();
		SetUV ();
		SetUV2 ();
	}

	/// <summary>
	/// In the editor outside play mode, every gizmo draw calls Awake, which builds and assigns a
	/// fresh mesh with UVs, and then sets the vertices again.
	/// </summary>
	public void OnDrawGizmos()
	{
		if(Application.isEditor && !Application.isPlaying)
		{
			Awake();
			SetVerticies();
		}
	}
}

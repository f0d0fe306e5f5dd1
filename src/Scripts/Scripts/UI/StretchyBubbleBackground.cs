/*
 * Sizes a nine-cell background mesh around a content transform. CalculateContentBounds measures
 * the content, applies the anchor, clamps the size to min/max dimensions and adds padding.
 * MakeBubbleFitContent then moves the bubble onto the content, or the content onto the bubble, and
 * rebuilds the mesh with that size as the middle cell and fixed caps outside it. It also positions
 * and mirrors an optional speech-bubble tag. Awake builds the mesh once, guarded by initialised.
 * LateUpdate calls Awake and refits every frame when makeBubbleFitContent is on, or in edit mode
 * when the edit-mode flag is on.
 */
using UnityEngine;


[ExecuteInEditMode]
public class StretchyBubbleBackground : MonoBehaviour 
{
	public bool clampPadding = false;
	public Transform content;
	public AnchorType anchorType = AnchorType.AnchorToContent;
	/// <summary>
	/// When set, the point with the content's local origin on that axis is encapsulated, so the
	/// bounds always reach the content's pivot on that axis.
	/// </summary>
	public bool includeContentPivotX = false;
	public bool includeContentPivotY = false;
	public bool makeBubbleFitContent;
	public bool makeBubbleFitContentInEditMode;
	public bool includeDisabled;
	public bool fitContentOnStart;
	

	public Vector3 padding = Vector3.zero;
	public Vector3 offset = Vector3.zero;

	/// <summary>
	/// A negative component means no limit on that axis, so the default -1 disables both clamps.
	/// </summary>
	public Vector3 maxDimensions = Vector3.one*-1;
	public Vector3 minDimensions = Vector3.one*-1;

	/// <summary>
	/// Result of the last CalculateContentBounds, with padding included. MakeBubbleFitContent reads
	/// its centre and size immediately after computing it.
	/// </summary>
	public Bounds contentBounds = new Bounds();

	public TextAnchor anchor = TextAnchor.MiddleCenter;
	
	public float topCapHeight = 1;
	public float bottomCapHeight = 1;
	public float leftCapWidth = 1;
	public float rightCapWidth = 1;
	
	MeshFilter meshFilter;
	public float topUV;
	public float bottomUV = 1;
	public float rightUV = 1;
	public float leftUV;
	
	Mesh mesh;
	
	public float topCapUVEnd = 0.333f;
	public float bottomCapUVStart = 0.666f;
	public float leftCapUVEnd = 0.333f;
	public float rightCapUVStart = 0.666f;

	public Renderer speechBubbleTagRenderer;
	public bool speechBubbleTag;
	/// <summary>
	/// Center puts the tag's x at the middle of the bounds and Left at the positive x extent. Any
	/// other value leaves it at the negative extent.
	/// </summary>
	public SpeechBubbleTagPosition speechBubbleTagPosition;
	public float speechBubbleTagScale = 1;
	public Vector3 speechBubbleTagOffset = Vector3.zero;
	public Vector3 speechBubblePlacementScalar = Vector3.one;
	public bool includeColliders = true;
	public SpeechBubbleTagPosition speechBubbleTagDirection = SpeechBubbleTagPosition.Left;

	/// <summary>
	/// Reusable buffers for a 4x4 vertex grid, indexed row*4 + column from the top-left, and 18
	/// triangles.
	/// </summary>
	Vector3[] verticies = new Vector3[16];
	Vector2[] uv = new Vector2[16];
	Vector2[] uv2 = new Vector2[16];
	int[] triangles = new int[54];
	
	public MeshFilter MeshFilter {
		get {
			if(meshFilter == null)
			{
				meshFilter = this.GetComponentInChildren<MeshFilter>();
			}
			return meshFilter;
		}
	}
	

	/// <summary>
	/// centerSize sets the middle cell, and the caps are added outside it, so the whole mesh is
	/// centerSize plus the caps. centerSize is divided by lossyScale so the middle matches it in
	/// world units, while caps stay local and scale with the transform. Example: centerSize (4, 2)
	/// at lossyScale 2 gives local middle extents (1, 0.5), which is 4 by 2 in the world. An axis
	/// with zero scale skips the division and gets a zero-width middle.
	/// </summary>
	void SetVerticies(Vector3 centerSize)
	{
		if(mesh == null)
		{
			return;
		}
		
		Vector3 centerExtents = centerSize*0.5f;

		Vector3 lossyScale = transform.lossyScale;

		if( lossyScale.x != 0 )
		{
			lossyScale.x = 1.0f/lossyScale.x;
		}

		if( lossyScale.y != 0 )
		{
			lossyScale.y = 1.0f/lossyScale.y;
		}

		if( lossyScale.z != 0 )
		{
			lossyScale.z = 1.0f/lossyScale.z;
		}

		centerExtents = Vector3.Scale(centerExtents, lossyScale );

		verticies[0] = new Vector3(-centerExtents.x-leftCapWidth, centerExtents.y+topCapHeight, 0);
		verticies[1] = new Vector3(-centerExtents.x, centerExtents.y+topCapHeight, 0 );
		verticies[2] = new Vector3(centerExtents.x, centerExtents.y+topCapHeight, 0);
		verticies[3] = new Vector3(centerExtents.x + rightCapWidth, centerExtents.y+topCapHeight, 0 );
		
		verticies[4] = new Vector3(-centerExtents.x-leftCapWidth, centerExtents.y, 0);
		verticies[5] = new Vector3(-centerExtents.x, centerExtents.y, 0 );
		verticies[6] = new Vector3(centerExtents.x, centerExtents.y, 0);
		verticies[7] = new Vector3(centerExtents.x + rightCapWidth, centerExtents.y, 0 );
		
		verticies[8] = new Vector3(-centerExtents.x-leftCapWidth, -centerExtents.y, 0);
		verticies[9] = new Vector3(-centerExtents.x, -centerExtents.y, 0 );
		verticies[10] = new Vector3(centerExtents.x, -centerExtents.y, 0);
		verticies[11] = new Vector3(centerExtents.x + rightCapWidth, -centerExtents.y, 0 );
		
		verticies[12] = new Vector3(-centerExtents.x-leftCapWidth, -centerExtents.y-bottomCapHeight, 0);
		verticies[13] = new Vector3(-centerExtents.x, -centerExtents.y-bottomCapHeight, 0 );
		verticies[14] = new Vector3(centerExtents.x, -centerExtents.y-bottomCapHeight, 0);
		verticies[15] = new Vector3(centerExtents.x + rightCapWidth, -centerExtents.y-bottomCapHeight, 0 );
		
		mesh.vertices = verticies;
		mesh.RecalculateBounds();
	}
	
	/// <summary>
	/// Row 0, the top edge, takes bottomUV and row 12 takes topUV, with the cap lines interpolated
	/// by the cap fractions. The result depends only on the UV fields, so resizing leaves it
	/// unchanged.
	/// </summary>
	void SetUVs()
	{
		if(mesh == null)
		{
			return;
		}
		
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
	
	/// <summary>
	/// Callers pass the middle size, so each cap line sits at cap/size. Example: size.x 4 with
	/// leftCapWidth 1 gives u 0.25. InverseLerp clamps, so caps larger than the size pin their
	/// lines to the edges.
	/// </summary>
	void SetUV2(Vector3 size)
	{
		if(mesh == null)
		{
			return;
		}
		
		float u_0 = 0;
		float u_1 = 1;
		float v_0 = 0;
		float v_1 = 1;
		
		float v_0_uv2 = Mathf.InverseLerp(0, size.y, topCapHeight);
		float v_1_uv2 = Mathf.InverseLerp(0, size.y, size.y - bottomCapHeight );
		
		float u_0_uv2 = Mathf.InverseLerp(0, size.x, leftCapWidth);
		float u_1_uv2 = Mathf.InverseLerp(0, size.x, size.x - rightCapWidth );
		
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

	/// <summary>
	/// Lets Awake run its setup once, even though LateUpdate calls it every frame while a refit
	/// flag is on.
	/// </summary>
	bool initialised = false;

	void Awake()
	{
		if( initialised )
		{
			return;
		}

		mesh = new Mesh();
		mesh.MarkDynamic();
		// Vertices are assigned before triangles because Unity rejects indices beyond the current
		// vertex count.
		mesh.vertices = verticies;
		mesh.uv = uv;
		
		int t = 0;
		
		// Each pass covers one row of cells (j = 4i), with two triangles per cell, giving 3 x 3 x
		// 6 = 54 indices.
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
		
		// A MeshFilter must exist on this object or a child. Otherwise the property returns null
		// and this line throws.
		MeshFilter.mesh = mesh;
		SetVerticies (Vector3.one);
		SetUVs ();
		SetUV2 (Vector3.one);

		initialised = true;

	}

	/// <summary>
	/// Uses the serialized limits.
	/// </summary>
	public void MakeBubbleFitContent()
	{
		MakeBubbleFitContent (maxDimensions, minDimensions);
	}

	/// <summary>
	/// The parameters shadow the fields of the same name. AnchorToContent moves this transform to
	/// the content's bounds centre plus offset, converted through the content's transform.
	/// AnchorOnBackground instead sets content.position to this position minus that centre
	/// converted through this transform. Both branches dereference content.
	/// </summary>
	public void MakeBubbleFitContent( Vector3 maxDimensions, Vector3 minDimensions )
	{
		CalculateContentBounds( maxDimensions, minDimensions );

		Vector3 contentCenter = contentBounds.center;

		contentCenter += offset;

		if( anchorType == AnchorType.AnchorToContent )
		{
			this.transform.position = content.TransformPoint( contentCenter );
		}
		else if ( anchorType == AnchorType.AnchorOnBackground )
		{
			Vector3 backgroundLocal = transform.TransformPoint( contentCenter );

			content.position = transform.position-backgroundLocal;
		}

		// The tag starts at the negative extents, the lower-left corner of the bounds relative to
		// this transform.
		Vector3 speechBubbleTagLocalPos = -contentBounds.extents;

		speechBubbleTagLocalPos = -contentBounds.extents;

		if( speechBubbleTagPosition == SpeechBubbleTagPosition.Center )
		{
			speechBubbleTagLocalPos.x = 0;
		}
		else if( speechBubbleTagPosition == SpeechBubbleTagPosition.Left )
		{
			speechBubbleTagLocalPos.x = contentBounds.extents.x;
		}

		// A child mesh holder gets its local transform reset so its vertices sit in this object's
		// space. SetVerticies' lossyScale division depends on that.
		if( MeshFilter.transform != transform )
		{
			MeshFilter.transform.localPosition = Vector3.zero;
			MeshFilter.transform.localRotation = Quaternion.identity;
			MeshFilter.transform.localScale = Vector3.one;
		}

		// The size already includes padding, so padding widens the middle cell and the caps sit
		// outside it.
		SetVerticies (contentBounds.size);
		SetUVs ();
		SetUV2 (contentBounds.size);

		if( speechBubbleTagRenderer != null )
		{
			Vector3 pos = speechBubbleTagOffset;
			
			Vector3 newScale = Vector3.one*speechBubbleTagScale;
			if( speechBubbleTagDirection == SpeechBubbleTagPosition.Left )
			{
				// Negating x scale mirrors the tag horizontally.
				newScale.x*= -1.0f;
			}
			
			speechBubbleTagRenderer.enabled = speechBubbleTag;
			// The placement scalar scales the corner-based position per axis before the offset is
			// added. The sum is converted from this transform's local space to world.
			speechBubbleTagLocalPos = Vector3.Scale(speechBubbleTagLocalPos, speechBubblePlacementScalar);
			speechBubbleTagRenderer.transform.position = this.transform.TransformPoint(speechBubbleTagLocalPos+pos);
			speechBubbleTagRenderer.transform.localScale = newScale;
		}
	}

	/// <summary>
	/// Starts from minDimensions at this position when content is null, otherwise from the measured
	/// content. It then anchors, clamps the size per axis to [min, max], re-centres, optionally
	/// clamps negative extents, and finally adds padding on both sides.
	/// </summary>
	public void CalculateContentBounds( Vector3 maxDimensions, Vector3 minDimensions )
	{
		contentBounds = new Bounds (transform.position, minDimensions);

		if (content != null) {
			contentBounds = GameObjectExtensions.CalculateBounds(content.gameObject, Space.Self, Vector3.zero, includeColliders, includeDisabled);
			// Only the size is scaled by the content's lossyScale; the centre stays as measured.
			contentBounds.size = Vector3.Scale (contentBounds.size, content.lossyScale);

			Vector3 contentCenter = contentBounds.center;

			if (includeContentPivotX) {
				contentCenter.x = 0;
			}

			if (includeContentPivotY) {
				contentCenter.y = 0;
			}

			contentBounds.Encapsulate (contentCenter);
		}

		Vector2 center = new Vector2 (0, 0);

		// center holds the anchor as half-size fractions: +0.5 keeps the lower or left edge fixed,
		// -0.5 the upper or right edge, and 0 the middle.
		switch (anchor) {
		case TextAnchor.LowerCenter:
		case TextAnchor.LowerLeft:
		case TextAnchor.LowerRight:

			center.y = 0.5f;
			break;

		case TextAnchor.UpperCenter:
		case TextAnchor.UpperLeft:
		case TextAnchor.UpperRight:

			center.y = -0.5f;
			break;
		}

		switch (anchor) {
		case TextAnchor.LowerLeft:
		case TextAnchor.MiddleLeft:
		case TextAnchor.UpperLeft:

			center.x = 0.5f;
			break;

		case TextAnchor.LowerRight:
		case TextAnchor.MiddleRight:
		case TextAnchor.UpperRight:

			center.x = -0.5f;
			break;
		}

		Vector3 btmLeft = contentBounds.size;
		Vector3 anchoredCenter = Vector3.Scale (-center, contentBounds.size);

		// A max below min is raised to min, so min wins when they conflict.
		if (maxDimensions.x >= 0) {
			maxDimensions.x = Mathf.Max (maxDimensions.x, minDimensions.x);
		}

		if (maxDimensions.y >= 0) {
			maxDimensions.y = Mathf.Max (maxDimensions.y, minDimensions.y);
		}

		if (maxDimensions.z >= 0) {
			maxDimensions.z = Mathf.Max (maxDimensions.z, minDimensions.z);
		}
		
		if (maxDimensions.x >= 0) {
			btmLeft.x = Mathf.Min (btmLeft.x, maxDimensions.x);
		}
		if (maxDimensions.y >= 0) {
			btmLeft.y = Mathf.Min (btmLeft.y, maxDimensions.y);
		}
		if (maxDimensions.z >= 0) {
			btmLeft.z = Mathf.Min (btmLeft.z, maxDimensions.z);
		}
		
		if (minDimensions.x >= 0) {
			btmLeft.x = Mathf.Max (btmLeft.x, minDimensions.x);
		}
		if (minDimensions.y >= 0) {
			btmLeft.y = Mathf.Max (btmLeft.y, minDimensions.y);
		}
		if (minDimensions.z >= 0) {
			btmLeft.z = Mathf.Max (btmLeft.z, minDimensions.z);
		}

		// Re-centres after clamping so the anchored edge stays put. Example: LowerLeft with
		// measured centre (0, 0), size (4, 2) and max x 3 gives a centre of (0, 0) + (-2, -1) +
		// (1.5, 1) = (-0.5, 0), so the left edge stays at -2.
		Vector3 newCenter = contentBounds.center + anchoredCenter + Vector3.Scale((Vector3)center, btmLeft);

		contentBounds = new Bounds (newCenter, btmLeft);

		// Negative extents are raised to zero before padding. These can come from a negative
		// minDimensions used as the starting size when content is null.
		if(clampPadding)
		{
			Vector3 contentExtents = contentBounds.extents;

			if(contentExtents.x < 0)
			{
				contentExtents.x = 0;
			}

			if(contentExtents.y < 0)
			{
				contentExtents.y = 0;
			}

			if(contentExtents.z < 0)
			{
				contentExtents.z = 0;
			}

			contentBounds.extents = contentExtents;

		}

		// Padding is added to each side, so the size grows by twice the padding; a negative
		// padding shrinks it.
		contentBounds.size += padding * 2.0f;
	}


	
	public void Start()
	{
		if( fitContentOnStart == true )
		{
			MakeBubbleFitContent();
		}
	}

	public void LateUpdate()
	{
		if( makeBubbleFitContent || ( makeBubbleFitContentInEditMode && !Application.isPlaying ) )
		{
			// Awake ensures the mesh exists before fitting; after the first call the initialised
			// guard returns at once.
			Awake();
			MakeBubbleFitContent(maxDimensions, minDimensions);
		}
	}
	
}

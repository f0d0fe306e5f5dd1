/*
 * Builds and updates a flat ribbon mesh through a list of control points, with two vertices per
 * point pushed half the line width to either side of the path, across from a facing normal. The
 * property setters, the coroutines and the public methods edit cached arrays and raise per-array
 * dirty flags. UpdateMesh, called from LateUpdate when updateSelf is set, copies only the dirty
 * arrays to the mesh. The refresh flag forces a full rebuild. FadeOut and SweepOnUVs animate the
 * colour alpha and UV arrays frame by frame and rely on that same flag-driven upload.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public class RJLineRenderer : MonoBehaviour {

   public enum NormalType {
      Billboard,
      Custom,
      StraightBillboard
   }

   /// <summary>
   /// Billboard turns each point toward the camera, Custom uses the fixed `normal` field as a
   /// world-space direction, and StraightBillboard computes one camera-facing normal and direction
   /// for the whole line.
   /// </summary>
   public NormalType normalType = NormalType.Billboard;
   public float lineWidthStart = 1f;
   public float lineWidthEnd = 1f;
   /// <summary>
   /// With Space.World, points are converted into this transform's local space when vertices are
   /// built, because mesh vertices are always local.
   /// </summary>
   public Space pointSpace = Space.Self;
   public string cameraTag = "";
   public bool updateSelf = true;
   public Vector3 normal;
   public Vector3[] points;

   /// <summary>
   /// Each flag marks an array that UpdateMesh must copy into the mesh on its next call; UpdateMesh
   /// clears the flag after copying.
   /// </summary>
   bool pointsDirty;

   Vector3[] verticies;
   bool verticiesDirty;

   Color[] colours;
   bool coloursDirty;

   Vector2[] uv;
   bool uvDirty;

   int[] triangles;
   bool trianglesDirty;

   Mesh mesh;
   Camera cam;

   /// <summary>
   /// When set, UpdateMesh recomputes vertices, clears the mesh, rebuilds triangles and reassigns
   /// every array; it is reset at the end of UpdateMesh.
   /// </summary>
   public bool refresh;

   public Vector3[] Points {
      set {
         this.pointsDirty = true;
         this.points = value;
      }
      get {
         return this.points;
      }
   }

   public Vector3[] Verticies {
      set {
         this.verticiesDirty = true;

         // A change of length or nullness also needs a full rebuild, because the existing triangle
         // indices were built for the old vertex count.
         if (this.verticies == null || value == null || this.verticies.Length != value.Length) {
            refresh = true;
         }

         this.verticies = value;
      }
      get {
         return this.verticies;
      }
   }

   public Color[] Colours {
      set {
         if (value.Length != this.colours.Length) {
            Debug.LogError("colours array must be the correct length");
         } else {
            this.coloursDirty = true;
            this.colours = value;
         }
      }
      get {
         return this.colours;
      }
   }

   public Vector2[] UV {
      set {
         // A new array is accepted only when both arrays are null or both have the same length.
         // Switching between null and non-null is ignored silently.
         if (value != null && this.uv != null && value.Length != this.uv.Length) {
            Debug.LogError("uv array must be the correct length");

         } else if (value == null && this.uv != null) {
            return;

         } else if (value != null && this.uv == null) {
            return;
         } else {
            this.uvDirty = true;
            this.uv = value;
         }
      }
      get {
         return this.uv;
      }
   }

   int[] Triangles {
      set {
         this.trianglesDirty = true;
         this.triangles = value;
      }
      get {
         return this.triangles;
      }
   }

   /// <summary>
   /// The mapping is rotated against the default layout: v runs from yMin to yMax along the line,
   /// and u spans xMin to xMax across its width. For example, 3 points with yMin 0 and yMax 1 give
   /// v = 0, 0.5, 1.
   /// </summary>
   public void SetUVs(Rect newUVs) {
      float step = (1.0f/(this.points.Length-1));
      for(int i = 0; i < this.points.Length; ++i) {
         float y = Mathf.Lerp(newUVs.yMin,newUVs.yMax,i*step);
         this.uv[i*2].y = y;
         this.uv[(i*2)+1].y = y;
         this.uv[i*2].x = newUVs.xMin;
         this.uv[(i*2)+1].x = newUVs.xMax;
      }
   }

   /// <summary>
   /// Reallocates the vertex, UV and colour arrays at two entries per point. Even indices are one
   /// edge of the ribbon and odd indices are the other. Colours reset to opaque white.
   /// </summary>
   void SetVertCount(int pointCount) {
      if (this.verticies != null && pointCount != this.verticies.Length) {
         refresh = true;
      }

      this.verticies = new Vector3[pointCount*2];
      this.verticiesDirty = true;

      this.uv = new Vector2[pointCount*2];
      float step = 1.0f/(pointCount-1);
      for(int i = 0; i < this.uv.Length; i+=2) {
         this.uv[i].y = 0;
         this.uv[i+1].y = 1.0f;
         // Here i is a vertex index, so (step*i)*0.5 is the point index divided by (count-1). With
         // 3 points, step is 0.5 and u is 0, 0.5, 1 for i = 0, 2, 4.
         this.uv[i].x = Mathf.Lerp(0.0f,1.0f,(step*i)*0.5f);
         this.uv[i+1].x = Mathf.Lerp(0.0f,1.0f,(step*i)*0.5f);
      }
      this.uvDirty = true;

      this.colours = new Color[pointCount*2];
      for(int i = 0; i < this.colours.Length; i++) {
         this.colours[i] = Color.white;
      }
      this.coloursDirty = true;

      UpdateTriangles();
   }

   /// <summary>
   /// Each pair of neighbouring points forms a quad from two triangles, (a, a+1, a+2) and (a+1,
   /// a+3, a+2). Eight vertices give 6 triangles, 18 indices, and loop passes at a = 0, 2, 4.
   /// </summary>
   void UpdateTriangles() {
      this.trianglesDirty = true;

      var newTriCount = (this.verticies.Length-2);
      if (this.triangles == null || this.triangles.Length != newTriCount) {
         this.Triangles = new int[(newTriCount)*3];
      }

      for (int i = 0; i < newTriCount; i+=2) {
         var a = i;
         var aa = a*3;
         this.triangles[aa+0] = a;
         this.triangles[aa+1] = a+1;
         this.triangles[aa+2] = a+2;
         this.triangles[aa+3] = a+1;
         this.triangles[aa+4] = a+3;
         this.triangles[aa+5] = a+2;
      }
   }

   /// <summary>
   /// Ensures a points array of the requested size exists, then rebuilds every derived array for
   /// that count.
   /// </summary>
   public void Initialise(int pointCount) {
      if (this.points == null || this.points.Length != pointCount) {
         this.Points = new Vector3[pointCount];
      }

      this.SetVertCount(pointCount);
   }

   void UpdateVerticies() {
      this.verticiesDirty = true;
      // The arrays are rebuilt when their size no longer matches twice the point count.
      if (refresh || verticies == null || (points.Length*2) != verticies.Length) {
         SetVertCount(points.Length);
      }

      if (cam == null) {
         cam = Camera.main;
         // A non-empty tag replaces Camera.main with the tagged object's camera. If no camera is
         // found that way, vertices stay as they are.
         if (cameraTag != "") {
            var c = CachedUniqueTagObjectMap.GetObject(cameraTag);
            if (c != null) {
               cam = c.GetComponent<Camera>();
            }
            if (cam == null) {
               return;
            }
         }
      }

      if (cam == null) {
         return;
      }

      if (points == null || points.Length == 0) {
         return;
      }

      var outNormal = normal;
      var forward = Vector3.forward;
      float step = 1.0f/(points.Length-1);

      var cameraPosition = cam.transform.position;

      // Computed once here from the first point and the first-to-last direction, so the ribbon
      // stays flat and straight instead of twisting per point.
      if (normalType == NormalType.StraightBillboard) {

         var firstPointLocation = pointSpace == Space.Self ? transform.TransformPoint(points[0]) : points[0];

         outNormal = (cameraPosition - firstPointLocation).normalized;
         forward = transform.TransformDirection((points[points.Length-1] - points[0]).normalized);
      }

      var dir = Vector3.Cross(outNormal, forward).normalized;

      for (int i = 0; i < this.points.Length; ++i) {
         if (normalType == NormalType.Billboard) {
            var localPoint = pointSpace == Space.Self ? transform.TransformPoint(points[i]) : points[i];
            outNormal = (cameraPosition - localPoint ).normalized;
         }

         // Forward is the direction toward the next point. The last point has no next point and
         // reuses the previous segment's direction.
         if (normalType != NormalType.StraightBillboard) {
            if (this.points.Length > i + 1) {
               // Calculate the direction from the current control point to the next point
               // in case of a line renderer that follows a curve that's likely to be a tangent
               forward = (this.points[i + 1] - this.points[i]).normalized;
               if (pointSpace == Space.Self) {
                  forward = transform.TransformDirection(forward);
               }
            }

            dir = Vector3.Cross(outNormal, forward).normalized;
         }

         // Width is interpolated by position along the line. With a start of 1, an end of 0 and 3
         // points, the widths are 1, 0.5 and 0, and the half offsets are 0.5, 0.25 and 0.
         var offsetWidth = Mathf.Lerp(this.lineWidthStart, this.lineWidthEnd, step*i);
         var halfDir = dir * offsetWidth * 0.5f;

         var ppi = pointSpace == Space.World ? transform.InverseTransformPoint(points[i]) : points[i];
         // The side direction is computed in world space and converted back to local so that it
         // can be added to the local-space point.
         halfDir = transform.InverseTransformDirection(halfDir);

         this.verticies[i*2+0] = ppi + halfDir;
         this.verticies[i*2+1] = ppi - halfDir;
      }
   }

   public void UpdateMesh() {
      // Objects on the disabled layer skip all mesh work.
      if (gameObject.layer == LayerManager.disabledLayer) {
         return;
      }

      // Billboard vertices depend on the camera position, so they are recomputed on every call;
      // the other modes recompute only when points or refresh change.
      if (refresh || pointsDirty || normalType == NormalType.Billboard) {
         pointsDirty = false;
         UpdateVerticies();
      }

      if (verticiesDirty || refresh) {
         if (refresh) {
            // Clearing first, and assigning vertices before triangles, keeps the mesh from holding
            // triangle indices beyond a new, shorter vertex array.
            mesh.Clear();
            UpdateTriangles();
         }

         verticiesDirty = false;
         mesh.vertices = verticies;
         mesh.RecalculateBounds();
      }

      if (trianglesDirty || refresh) {
         trianglesDirty = false;
         mesh.triangles = triangles;
      }

      if (uvDirty || refresh) {
         uvDirty = false;
         mesh.uv = uv;
      }

      if (coloursDirty || refresh) {
         coloursDirty = false;
         mesh.colors = colours;
      }

      refresh = false;
   }

   void LateUpdate() {
      if (updateSelf) {
         UpdateMesh();
      }
   }

   void Awake() {
     this.mesh = new Mesh();
     this.mesh.MarkDynamic();
     this.GetComponent<MeshFilter>().sharedMesh = this.mesh;
     // Assigning through the property sets pointsDirty, so the first UpdateMesh builds geometry
     // from the serialized points.
     this.Points = this.Points;
   }

   void OnDisable() {
      // Stops FadeOut or SweepOnUVs coroutines started on this component, so they cannot keep
      // editing the arrays while it is disabled.
      this.StopAllCoroutines();
   }

   public IEnumerator FadeOut(float fadeTime, bool realtime = false) {
      if (fadeTime >= 0) {

         // Alpha falls at 1/fadeTime per second from its current value. With fadeTime 2, each
         // frame subtracts 0.5 times the frame delta.
         var inverseFadeTime = 1 / fadeTime;
         while (fadeTime >= 0) {
            // Needed incase the colours array is not set at runtime or in the editor during playmode.
            this.coloursDirty = true;

            if (realtime) {
               fadeTime-= TimeController.deltaRealtime;
            } else {
               fadeTime-= Time.deltaTime;
            }

            // Needed incase the colours array is not set at runtime or in the editor during playmode.
            this.coloursDirty = true;

            for (var i = 0; i < this.colours.Length; ++i) {
               this.colours[i].a -= inverseFadeTime * (realtime ? TimeController.deltaRealtime : Time.deltaTime);
            }

            yield return null;
         }
      }

      // Needed incase the colours array is not set at runtime or in the editor during playmode.
      this.coloursDirty = true;

      // On completion, every alpha is forced to exactly 0, whatever rounding the per-frame steps
      // left.
      for (var i = 0; i < this.colours.Length; ++i) {
         this.colours[i].a = 0;
      }
   }

   public IEnumerator SweepOnUVs(float sweepTime, bool realtime = false) {
      if (sweepTime >= 0) {
         // The inverse is taken from the starting time, so sweepTime*inverseSweepTime goes from 1
         // down to 0 over the sweep.
         var inverseSweepTime = 1 / sweepTime;
         while (sweepTime >= 0) {

            if (realtime) {
               sweepTime -= TimeController.deltaRealtime;
            } else {
               sweepTime -= Time.deltaTime;
            }

            float step = 1.0f/(points.Length-1);
            for (int n = 0; n < uv.Length; n+=2) {
               this.uv[n].y = 0;
               this.uv[n+1].y = 1.0f;
               // Each point's u is its fraction along the line plus the remaining sweep fraction,
               // clamped to [0,1]. With 3 points halfway through, u is 0.5, 1, 1.
               var newUVx = Mathf.Lerp(0.0f,1.0f,(step*n)*0.5f + sweepTime*inverseSweepTime);
               this.uv[n].x = Mathf.Lerp(0.0f,1.0f, newUVx);
               this.uv[n+1].x = Mathf.Lerp(0.0f,1.0f, newUVx);

               this.colours[n].a = newUVx > 1.0f  ? 0 : 1;
               this.colours[n+1].a = newUVx > 1.0f  ? 0 : 1;
            }

            this.uvDirty = true;
            this.coloursDirty = true;

            yield return null;
         }
      }

      {
         // Restores the default UV layout from SetVertCount and full alpha once the sweep ends.
         float step = 1.0f/(points.Length-1);
         for (int n = 0; n < uv.Length; n+=2) {
            this.uv[n].y = 0;
            this.uv[n+1].y = 1.0f;
            this.uv[n].x = Mathf.Lerp(0.0f,1.0f,(step*n)*0.5f);
            this.uv[n+1].x = Mathf.Lerp(0.0f,1.0f,(step*n)*0.5f);

            this.colours[n].a = 1;
            this.colours[n+1].a = 1;
         }

         this.uvDirty = true;
         this.coloursDirty = true;
      }
   }
}

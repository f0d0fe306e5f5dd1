// Stand-in for Unity (UnityEngine): Camera (projection maths for world/viewport/screen conversions and rays; the render
// step's OnPreRender/OnPostRender messages, nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public int eventMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture;
        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [NonSerialized] float m_Aspect;
        [NonSerialized] bool m_AspectSet;

        static Camera s_Main;
        public static Camera current { get; internal set; }

        // The render step after LateUpdate: each enabled camera, in depth order, tells its scripts before and after it renders.
        internal static void RenderAll()
        {
            var cameras = new List<Camera>(Engine.LiveComponents<Camera>());
            cameras.RemoveAll(c => !c.enabled);
            cameras.Sort((a, b) => a.depth.CompareTo(b.depth));
            foreach (var camera in cameras)
            {
                current = camera;
                // Only OnPreRender and OnPostRender are sent. Unity also sends messages such as
                // OnPreCull and OnRenderImage to camera scripts, and none of those reach scripts
                // here.
                camera.SendMessage("OnPreRender", SendMessageOptions.DontRequireReceiver);
                camera.SendMessage("OnPostRender", SendMessageOptions.DontRequireReceiver);
            }
            current = null;
        }

        public static Camera main
        {
            get
            {
                if (s_Main != null && s_Main.enabled && s_Main.gameObject.activeInHierarchy && s_Main.gameObject.tag == "MainCamera") return s_Main;
                s_Main = null;
                foreach (Camera c in Engine.LiveComponents<Camera>())
                    if (c.enabled && c.gameObject.tag == "MainCamera") { s_Main = c; break; }
                return s_Main;
            }
        }

        public Rect rect
        {
            get => m_Rect;
            set
            {
                float xMin = Mathf.Clamp01(value.x), yMin = Mathf.Clamp01(value.y);
                m_Rect = new Rect(xMin, yMin, Mathf.Clamp01(value.x + value.width) - xMin, Mathf.Clamp01(value.y + value.height) - yMin);
            }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
            }
        }

        public int pixelWidth => (int)Math.Round(pixelRect.width);
        public int pixelHeight => (int)Math.Round(pixelRect.height);

        public float aspect
        {
            get
            {
                if (m_AspectSet) return m_Aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { m_Aspect = value; m_AspectSet = true; }
        }

        public void ResetAspect() => m_AspectSet = false;

        /// <summary>
        /// This matrix is rebuilt from the transform on every read and has no setter. Unity lets
        /// scripts assign worldToCameraMatrix until ResetWorldToCameraMatrix is called.
        /// </summary>
        public Matrix4x4 worldToCameraMatrix => Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f)).inverse;
        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        /// <summary>
        /// This matrix is rebuilt from the fields on every read and has no setter. Unity allows a
        /// custom projectionMatrix to be assigned, and ResetProjectionMatrix undoes it.
        /// </summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                float a = aspect;
                return orthographic
                    ? Matrix4x4.Ortho(-orthographicSize * a, orthographicSize * a, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
                    : Matrix4x4.Perspective(fieldOfView, a, nearClipPlane, farClipPlane);
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint(position);
            Vector3 ndc = projectionMatrix.MultiplyPoint(view);
            return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -view.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        // Camera-space point at distance z in front of the camera along the viewport position's line of sight.
        Vector3 ViewportToView(float x, float y, float z)
        {
            Matrix4x4 inv = projectionMatrix.inverse;
            Vector3 n0 = inv.MultiplyPoint(new Vector3(2f * x - 1f, 2f * y - 1f, -1f));
            Vector3 n1 = inv.MultiplyPoint(new Vector3(2f * x - 1f, 2f * y - 1f, 0f));
            return n0 + (n1 - n0) * ((-z - n0.z) / (n1.z - n0.z));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position) => cameraToWorldMatrix.MultiplyPoint(ViewportToView(position.x, position.y, position.z));
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            Matrix4x4 toWorld = cameraToWorldMatrix;
            Vector3 near = toWorld.MultiplyPoint(ViewportToView(position.x, position.y, nearClipPlane));
            Vector3 far = toWorld.MultiplyPoint(ViewportToView(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }
}

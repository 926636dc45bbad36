// Stand-in for Unity's Camera (Unity is not available here); a renderer is not rebuilt: nothing is drawn. The camera
// keeps its settings and projects points with a real perspective or orthographic projection onto Screen (or its
// target texture).
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float m_aspect = -1f;
        Rect m_rect = new Rect(0, 0, 1, 1);

        public float fieldOfView { get; } = 60f;
        public bool orthographic { get; }
        public float orthographicSize { get; } = 5f;
        public RenderTexture targetTexture { get; }

        // the enabled camera tagged "MainCamera"
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); } }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(m_rect.x * w, m_rect.y * h, m_rect.width * w, m_rect.height * h);
            }
        }
        public float aspect
        {
            get { return m_aspect > 0 ? m_aspect : pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f; }
        }

        // half the view's height at distance 1 (perspective) or its half height (orthographic)
        float halfheight { get { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); } }

        // viewport: 0..1 over the camera's rect; z = distance along the view direction
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float k = orthographic ? 1f : p.z, hh = halfheight * k, hw = hh * aspect;
            return new Vector3(p.x / hw * 0.5f + 0.5f, p.y / hh * 0.5f + 0.5f, p.z);
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
    }
}

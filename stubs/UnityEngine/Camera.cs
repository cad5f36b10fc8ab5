// Stand-in for Unity's Camera: Camera.main and orthographic screen/world mapping (it draws nothing).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> s_All = new List<Camera>();
        private float m_Aspect = -1f;

        public Camera() { s_All.Add(this); }

        // The first enabled camera, in creation order, on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => c.m_Destroyed);
                foreach (var c in s_All)
                    if (c.m_Enabled && c.gameObject != null && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        // Screen.width / Screen.height unless set.
        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height;
            set => m_Aspect = value;
        }

        // Orthographic projection around the camera's position and rotation; a negative size turns the view upside down.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = orthographicSize, w = h * aspect;
            var local = new Vector3((position.x / Screen.width * 2f - 1f) * w, (position.y / Screen.height * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}

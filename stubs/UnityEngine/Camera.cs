// Stand-in for the Unity engine: Camera, its perspective and orthographic projection from its transform and the screen size.
using System;

namespace UnityEngine
{
    // The camera sits at transform.position and looks along transform.forward with transform.up as up (scale is ignored).
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);

        public float aspect => (float)Screen.width / Screen.height;

        // Half width and half height of the view at distance z along the view.
        Vector2 half(float z)
        {
            float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 h = half(l.z);
            return new Vector3(0.5f + l.x / (2 * h.x), 0.5f + l.y / (2 * h.y), l.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 h = half(position.z);
            return transform.position + transform.rotation * new Vector3((position.x - 0.5f) * 2 * h.x, (position.y - 0.5f) * 2 * h.y, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);

        // The ray starts on the near plane; it points away from the camera (perspective) or along forward (orthographic).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 v = ScreenToViewportPoint(pos);
            Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(o, orthographic ? transform.forward : o - transform.position);
        }
    }
}

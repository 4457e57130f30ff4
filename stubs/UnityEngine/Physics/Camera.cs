// Stand-in for Unity's engine (UnityEngine): a camera with perspective/orthographic maths from its transform and the Screen size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A 60 degree field of view, near plane 0.3; orthographic: 5 units half the view height.</summary>
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();
        static readonly float tan = (float)Math.Tan(30.0 * Math.PI / 180.0);

        public bool orthographic;

        public Camera() { all.Add(this); }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c == null);
                return all.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
            }
        }

        static float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>x, y in 0..1 across the view; z the depth along the camera's forward.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographic ? 5f : local.z * tan;
            if (halfHeight == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + 0.5f * local.x / (halfHeight * aspect), 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        /// <summary>A ray from the near plane through the pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            float sx = 2f * v.x - 1f, sy = 2f * v.y - 1f;
            Quaternion rotation = transform.rotation;
            if (orthographic)
            {
                return new Ray(transform.position + rotation * new Vector3(sx * 5f * aspect, sy * 5f, 0.3f), rotation * Vector3.forward);
            }
            Vector3 local = new Vector3(sx * tan * aspect, sy * tan, 1f);
            return new Ray(transform.position + rotation * (local * 0.3f), rotation * local.normalized);
        }
    }
}

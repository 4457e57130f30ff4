// Stand-in for Unity's engine (UnityEngine): a camera with perspective/orthographic maths from its transform and the Screen size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // Every camera ever made, in creation order; destroyed ones are dropped when walked.
        static readonly List<Camera> all = new List<Camera>();

        [field: SerializeField]
        public float fieldOfView { get; set; } = 60f;

        [field: SerializeField]
        public float nearClipPlane { get; set; } = 0.3f;

        [field: SerializeField]
        public float farClipPlane { get; set; } = 1000f;

        [field: SerializeField]
        public bool orthographic { get; set; }

        // Half the view height in world units when orthographic.
        [field: SerializeField]
        public float orthographicSize { get; set; } = 5f;

        public Camera()
        {
            all.Add(this);
        }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                for (int i = 0; i < all.Count; i++)
                {
                    Camera c = all[i];
                    if (c == null)
                    {
                        all.RemoveAt(i);
                        i--;
                        continue;
                    }
                    if (c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public float aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        float TanHalfFov
        {
            get { return (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0); }
        }

        // x, y in 0..1 across the view; z = depth along the camera's forward in world units.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight;
            if (orthographic)
            {
                halfHeight = orthographicSize;
            }
            else
            {
                halfHeight = local.z * TanHalfFov;
            }
            float halfWidth = halfHeight * aspect;
            if (halfHeight == 0f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            float w = Screen.width > 0 ? Screen.width : 1f;
            float h = Screen.height > 0 ? Screen.height : 1f;
            return new Vector3(position.x / w, position.y / h, position.z);
        }

        // A ray from the near plane through the pixel.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewportPoint(position);
            float sx = 2f * v.x - 1f;
            float sy = 2f * v.y - 1f;
            Quaternion rotation = transform.rotation;
            if (orthographic)
            {
                Vector3 offset = new Vector3(sx * orthographicSize * aspect, sy * orthographicSize, nearClipPlane);
                return new Ray(transform.position + rotation * offset, rotation * new Vector3(0f, 0f, 1f));
            }
            float tan = TanHalfFov;
            Vector3 local = new Vector3(sx * tan * aspect, sy * tan, 1f);
            return new Ray(transform.position + rotation * (local * nearClipPlane), rotation * local.normalized);
        }
    }
}

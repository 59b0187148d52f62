// Stand-in for Unity's Camera: nothing renders; holds its settings and projects points with a plain perspective model.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> _all = new List<Camera>();
        private float? _aspect;

        public Camera()
        {
            _all.Add(this);
        }

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                _all.RemoveAll(camera => camera.IsDestroyed);
                foreach (Camera camera in _all)
                {
                    if (camera.isActiveAndEnabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }

                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        private int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public float aspect
        {
            get => _aspect ?? (pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight);
            set => _aspect = value;
        }

        /// <summary>
        /// Does nothing, unlike Unity, which draws the camera's view into its target texture or
        /// onto the screen.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>Screen pixels from the bottom left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = local.x / (depth * tan * aspect);
            float y = local.y / (depth * tan);
            return new Vector3((x + 1f) * 0.5f * pixelWidth, (y + 1f) * 0.5f * pixelHeight, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (position.x / pixelWidth * 2f - 1f) * tan * aspect * position.z;
            float y = (position.y / pixelHeight * 2f - 1f) * tan * position.z;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        /// <summary>A ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }
    }
}

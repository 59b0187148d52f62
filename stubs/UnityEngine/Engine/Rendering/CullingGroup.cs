// Stand-in for Unity's CullingGroup: nothing is rendered, so its spheres never change visibility; holds its spheres.
using System;

namespace UnityEngine
{
    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        private BoundingSphere[] _spheres = new BoundingSphere[0];
        private int _count;

        public Camera targetCamera { get; set; }
        /// <summary>
        /// Never invoked in this stub, unlike Unity, which calls it when a sphere's visibility
        /// changes.
        /// </summary>
        public StateChanged onStateChanged { get; set; }

        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            _spheres = array ?? new BoundingSphere[0];
            _count = _spheres.Length;
        }

        public void SetBoundingSphereCount(int count)
        {
            _count = Mathf.Clamp(count, 0, _spheres.Length);
        }

        public void Dispose()
        {
            _spheres = new BoundingSphere[0];
            _count = 0;
            onStateChanged = null;
        }
    }
}

// Stand-in for Unity's Renderer: nothing is drawn; holds its materials and settings.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] _shared = new Material[0];
        private bool _ownsMaterials;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        /// <summary>Like Unity, the world box around the mesh's bounds placed by the transform; a point at the position without a mesh.</summary>
        public Bounds bounds
        {
            get
            {
                Mesh mesh = this is SkinnedMeshRenderer skinned ? skinned.sharedMesh : GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Matrix4x4 toWorld = transform.localToWorldMatrix;
                Bounds local = mesh.bounds;
                Bounds world = new Bounds(toWorld.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int corner = 0; corner < 8; corner++)
                {
                    Vector3 sign = new Vector3((corner & 1) == 0 ? -1f : 1f, (corner & 2) == 0 ? -1f : 1f, (corner & 4) == 0 ? -1f : 1f);
                    world.Encapsulate(toWorld.MultiplyPoint3x4(local.center + Vector3.Scale(local.extents, sign)));
                }
                return world;
            }
        }

        public Material sharedMaterial
        {
            get => _shared.Length > 0 ? _shared[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_shared.Clone();
            set
            {
                _shared = value == null ? new Material[0] : (Material[])value.Clone();
                _ownsMaterials = false;
            }
        }

        /// <summary>Like Unity, the first read copies the shared materials so changes stay on this renderer.</summary>
        public Material material
        {
            get
            {
                Material[] own = materials;
                return own.Length > 0 ? own[0] : null;
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                if (!_ownsMaterials)
                {
                    for (int i = 0; i < _shared.Length; i++)
                    {
                        // Copies keep the source name, unlike Unity, which adds " (Instance)" to
                        // it.
                        _shared[i] = _shared[i] == null ? null : new Material(_shared[i]);
                    }

                    _ownsMaterials = true;
                }

                return (Material[])_shared.Clone();
            }
            set => sharedMaterials = value;
        }

        public void SetMaterials(List<Material> materials) => sharedMaterials = materials.ToArray();

        /// <summary>
        /// The block is dropped, unlike Unity, where its values override this renderer's materials
        /// when it is drawn.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
        }

        public void UpdateGIMaterials()
        {
        }
    }
}

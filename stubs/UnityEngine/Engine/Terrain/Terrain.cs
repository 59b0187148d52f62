// Stand-in for Unity's Terrain: a flat ground at its object's height; holds its drawing settings.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        private static readonly List<Terrain> _all = new List<Terrain>();

        public Terrain()
        {
            _all.Add(this);
        }

        /// <summary>The first enabled terrain in the scene, or null.</summary>
        public static Terrain activeTerrain => activeTerrains.FirstOrDefault();

        public static Terrain[] activeTerrains
        {
            get
            {
                _all.RemoveAll(t => t == null);
                return _all.Where(t => t.isActiveAndEnabled).ToArray();
            }
        }

        public TerrainData terrainData { get; set; }
        public bool drawTreesAndFoliage { get; set; } = true;
        public float detailObjectDensity { get; set; } = 1f;
        public float detailObjectDistance { get; set; } = 80f;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.TwoSided;

        /// <summary>Heights are not held, so the ground is flat at the terrain's own height.</summary>
        public float SampleHeight(Vector3 worldPosition) => transform.position.y;
    }
}

// Stand-in for Unity's Terrain: a flat ground at its object's height; holds its drawing settings.
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class Terrain : Behaviour
    {
        /// <summary>The first enabled terrain in the scene, or null.</summary>
        public static Terrain activeTerrain => activeTerrains.FirstOrDefault();

        public static Terrain[] activeTerrains => FindObjectsOfType<Terrain>().Where(t => t.isActiveAndEnabled).ToArray();

        public TerrainData terrainData { get; set; }
        public bool drawTreesAndFoliage { get; set; } = true;
        public float detailObjectDensity { get; set; } = 1f;
        public float detailObjectDistance { get; set; } = 80f;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.TwoSided;

        /// <summary>Heights are not held, so the ground is flat at the terrain's own height.</summary>
        public float SampleHeight(Vector3 worldPosition) => transform.position.y;
    }
}

/*
 * Wraps converted building data as a colliding map object whose ground box is taken from the
 * foundation polygon once, at construction. The lists start empty and are filled from outside.
 * Destroying a building destroys its parts first, then its own game object.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Data.ConvertedData;
using UnityEngine;

namespace MapOperator.Runtime.MapObjects
{
    /// <summary>
    /// A generated building: its data, box on the ground plane, parts and decorations, and the
    /// points of interest inside it.
    /// </summary>
    public class Building : CollidingMapObject
    {
        public BuildingData Data { get; }
        public float Height => Data.Height;
        public List<Building> BuildingsParts { get; } = new List<Building>();
        public List<SimpleMapObject> Entrances { get; } = new List<SimpleMapObject>();
        public List<RoofElement> RoofElements { get; } = new List<RoofElement>();
        public List<SimpleMapObject> Balconies { get; } = new List<SimpleMapObject>();
        public List<SimpleMapObject> PoiBanners { get; } = new List<SimpleMapObject>();
        public List<PoiData> PointsOfInterest { get; } = new List<PoiData>();

        public Building(BuildingData data)
        {
            Data = data;
            // The box is a Rect value computed once, so later changes to the foundation polygon do
            // not move it.
            AABB = data.UnitySpacePosition.FoundationPolygon.GetBoundingRect();
        }

        public override long ID => Data.Id;

        public override void Destroy()
        {
            // Only the parts are destroyed recursively. Entrances, roof elements, balconies and
            // banners are not destroyed here.
            foreach (var part in BuildingsParts)
            {
                part.Destroy();
            }

            base.Destroy();
        }
    }
}

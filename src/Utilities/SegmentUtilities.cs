/*
 * Fills a list supplied by the caller with count evenly spaced points along a 3D segment. The list
 * is cleared first, so the same list can be reused across calls.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;
using GeometryUtility = MapOperator.Runtime.Utils.Geometry.GeometryUtility;

namespace Utilities
{
   public static class SegmentUtilities
   {
      public static void PointsOnSegment3(Vector3 segmentA, Vector3 segmentB, int count, List<Vector3> result)
      {
         result.Clear();

         if (count <= 0)
         {
            return;
         }
         
         // A single point is handled separately because count - 1 would be zero in the division
         // below.
         if (count == 1)
         {
            result.Add(segmentA);
            return;
         }

         for (int i = 0; i < count; i++)
         {
            // The parameter runs from 0 to 1 inclusive; for example, count 3 gives 0, 0.5 and 1.
            result.Add(GeometryUtility.PointOnSegment3(segmentA, segmentB, i / (float) (count - 1)));
         }
      }
   }
}

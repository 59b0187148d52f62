/*
 * Helpers for map objects. One finds the scene folder that holds objects of a given MapObject
 * subtype. Another feeds a polygon and its holes into a LibTessDotNet tessellator. A private
 * mapping converts each polygon's Orientation into the ContourOrientation that the tessellator
 * expects.
 */
using System;
using MapOperator.Packages.LibTessDotNet;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Geometry;
using MapOperator.Runtime.Utils.LibTessDotNet;
using UnityEngine;

namespace Utilities
{
   public static class MapObjectsUtils
   {
      public static GameObject GetMapObjectsParent<T>() where T : MapObject
      {
         // This needs an active root object named MapObjects in the scene.
         GameObject mapObjectsParent = GameObject.Find("MapObjects");
         GameObject typeFolder = null;
         for (int i = 0; i < mapObjectsParent.transform.childCount; i++)
         {
            // The folder name is the type name with an "s" added; for example, a type named
            // Building matches "Buildings". The loop does not break, so the last match wins, and
            // the result is null if no child matches.
            if (mapObjectsParent.transform.GetChild(i).name == typeof(T).Name + "s")
            {
               typeFolder = mapObjectsParent.transform.GetChild(i).gameObject;
            }
         }

         return typeFolder;
      }

      /// <summary>
      /// The outer contour is added first, then each hole as a separate contour, each with its own
      /// orientation.
      /// </summary>
      public static void AddPolygon(this Tessellator tessellator, Polygon polygon)
      {
         tessellator.AddContour(polygon.Nodes, polygon.GetOrientation());
         if (polygon.HaveHoles)
         {
            foreach (var p in polygon.Holes)
            {
               tessellator.AddContour(p.Nodes, p.GetOrientation());
            }
         }
      }

      private static ContourOrientation GetOrientation(this Polygon polygon)
      {
         // Negative maps to CounterClockwise, while Positive and Undefined both map to Clockwise.
         // Any other value throws.
         return polygon.Orientation switch
         {
            Orientation.Negative => ContourOrientation.CounterClockwise,
            //как-то некорректно определяет Orientation для полигонов поэтому тут кастомное поведение
            Orientation.Positive => ContourOrientation.Clockwise,
            Orientation.Undefined => ContourOrientation.Clockwise, // Отверстия
            _ => throw new ArgumentOutOfRangeException()
         };
      }
   }
}

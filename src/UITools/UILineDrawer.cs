/*
 * Draws a polyline on a UI canvas as a strip of quads, one for each pair of neighbouring points in
 * positions. Each quad is widened sideways by half of width around its segment. Changing the
 * points takes effect when Unity next rebuilds the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UITools
{
    public class UILineDrawer : Graphic
    {
        public float width;
        public List<Vector3> positions;
         
        protected override void Awake()
        {
            positions = new List<Vector3>();
        }
                     
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            // On every rebuild, the canvas gets its own sorting with order 12.
            canvas.overrideSorting = true;
            canvas.sortingOrder = 12;
            // With fewer than two points, nothing is drawn and the mesh stays empty.
            if(positions.Count <= 1)
                return;
                     
            UIVertex v1_ = UIVertex.simpleVert;
            v1_.color = color;
            UIVertex v2_ = UIVertex.simpleVert;
            v2_.color = color;
            UIVertex v3_ = UIVertex.simpleVert;
            v3_.color = color;
            UIVertex v4_ = UIVertex.simpleVert;
            v4_.color = color;
             
            for(int i = 0; i < positions.Count - 1; i++)
            {
                var dir = (positions[i + 1] - positions[i]);
                dir.Normalize();
                // The cross product with Vector3.back gives the in-plane perpendicular to the
                // segment. A segment along (1,0,0) with width 4 is offset by (0,2,0) to each side.
                var offset = Vector3.Cross(dir,Vector3.back);
                offset *= width / 2;
                 
                v1_.position = positions[i] - offset;
                vh.AddVert(v1_);
                v2_.position = positions[i] + offset;
                vh.AddVert(v2_);
                v3_.position = positions[i + 1] - offset;
                vh.AddVert(v3_);
                v4_.position = positions[i + 1] + offset;
                vh.AddVert(v4_);
                 
                // Each segment adds four vertices, so its indices start at i * 4. The two
                // triangles cover the quad between the segment's start and end pairs.
                vh.AddTriangle(i * 4 + 0, i * 4 + 1, i * 4 + 2);
                vh.AddTriangle(i * 4 + 2, i * 4 + 3, i *4 + 1);
            }            
        }   
    }
}

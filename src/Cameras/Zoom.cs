/*
 * Serializable zoom level record: index, Y bounds minY to maxY, and tile zoom.
 */
using System;
using UnityEngine;

namespace Cameras
{
    [Serializable]
    public struct Zoom
    {
        public int index;
        public float maxY;
        public float minY;
        public int tileZoom;
    }
}

/*
 * Serializable zoom range, from minZoom to maxZoom, with the scene objects that belong to that
 * level of detail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MapTiler
{
    [Serializable]
    public struct ZoomLOD
    {
        public int minZoom;
        public int maxZoom;
        public List<GameObject> lodElements;
    }
}

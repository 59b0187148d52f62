using System;
using System.Collections.Generic;
using MapOperator.Runtime.Data;
using UnityEngine;

namespace MapOperator.Runtime.Providers.Poi
{
    /// <summary>
    /// A named group of OSM tags that mark one kind of point of interest.
    /// </summary>
    [Serializable]
    public class PoiGroup
    {
        [SerializeField] private string id;
        [SerializeField] private string name;
        [SerializeField] private List<OsmTag> tags = new List<OsmTag>();

        public string Id => string.IsNullOrEmpty(id) ? name : id;
        public string Name => name;
        public List<OsmTag> Tags => tags;

        public bool Contains(OsmTag tag) => tags.Contains(tag);
    }
}

/*
 * Holds the lands that search can find and indexes each one by its OSM tag key and value. Add
 * appends the land to a list, which Objects exposes, and files it under every tag it carries. The
 * nested Land class wraps a map land object and answers id and tag queries for search and for
 * event methods.
 */
using System;
using System.Collections.Generic;
using Gameplay.ObjectsSearching;
using JetBrains.Annotations;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using EventMethod = EventsSystem.EventMethods.Attributes.EventMethod;

namespace Controllers
{
    [UsedImplicitly]
    public class LandsContainer : IObjectsContainer
    {
        private readonly List<Land>                          _lands    = new();
        /// <summary>
        /// Maps each tag pair to the set of lands that carry it. A set is created the first time a
        /// pair is seen, and a land is stored only once per set.
        /// </summary>
        private readonly Dictionary<OsmTag, HashSet<Land>> _tagToLand = new();

        public SearchType SearchType => SearchType.Land;

        public Type ContainerObjectType => typeof(Land);

        /// <summary>
        /// The list of Land can be returned as IReadOnlyList&lt;ISearchableObject&gt; because that
        /// interface is covariant.
        /// </summary>
        public IReadOnlyList<ISearchableObject> Objects => _lands;

        public IReadOnlyDictionary<OsmTag, HashSet<Land>> TagToLands => _tagToLand;

        public void Add(Land land)
        {
            _lands.Add(land);

            foreach (var tag in land.Data.Data.Tags)
            {
                var osmTag = new OsmTag(tag.Key, tag.Value);

                if (_tagToLand.TryGetValue(osmTag, out var tagObjects))
                {
                    tagObjects.Add(land);
                }
                else
                {
                    // The first land seen with this tag creates the set for it.
                    _tagToLand.Add(osmTag, new HashSet<Land> { land });
                }
            }
        }

        public class Land : ISearchableObject
        {
            public readonly MapOperator.Runtime.MapObjects.Land Data;

            public Land(MapOperator.Runtime.MapObjects.Land data)
            {
                Data = data;
            }

            public Vector3 Position => Data.Data.UnitySpacePosition.GameObjectPosition;

            [EventMethod(nameof(HasId))]
            public bool HasId(string id)
            {
                // A non-numeric id fails to parse and matches no land. For example, "42" matches
                // only the land whose ID is 42.
                if (long.TryParse(id, out long intId))
                    return Data.ID == intId;
                return false;
            }

            public string Type => nameof(Land);

            [EventMethod(nameof(ContainsTag))]
            public bool ContainsTag(string key, string value) => 
                Data.Data.Tags.ContainsOsmTag(key, value);
        }
    }
}

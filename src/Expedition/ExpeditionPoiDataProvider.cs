/*
 * Turns a tile's amenity statistics into POI data for the expedition map. Each amenity type is
 * looked up in the POI container as an "amenity" tag, and only types that resolve to a
 * GameplayPoiGroup are counted, summed per archetype and per tag. Per-archetype totals go into the
 * caller's dictionary. Archetypes reaching their configured threshold add one PoiData per tag at
 * the tile pivot.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.ObjectOnMap.POI;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.ConvertedData;
using ScriptableObjectScripts.Containers;
using UI.MapIcons;
using Zenject;

namespace Expedition
{
    public class ExpeditionPoiDataProvider
    {
        [Inject] GameplayPoiContainer _poiContainer;
        [Inject] private ExpeditionConfig _expeditionConfig;
        /// <summary>
        /// Scratch table reused on every call and cleared at its start, so no counts carry over
        /// from one tile to the next.
        /// </summary>
        private readonly Dictionary<PoiArchetype, Dictionary<OsmTag, int>> _archetypeOccurencesCounter = new Dictionary<PoiArchetype, Dictionary<OsmTag, int>>();
        
        public void GeneratePoiData(ExpeditionTilerTile tile, Dictionary<PoiArchetype, int> archetypesOccurences)
        {
            if(_archetypeOccurencesCounter.Count > 0)
                _archetypeOccurencesCounter.Clear();

            var tag = "amenity";
            
            var extractedTag = new OsmTag("", "");

            for (int i = 0; i < tile.Stats.amenities.Count; i++)
            {
                extractedTag.Key = tag;
                extractedTag.Value = tile.Stats.amenities[i].type;
                if (_poiContainer.Get(extractedTag) as GameplayPoiGroup is { } group)
                {
                    var archetype = group.Archetype;
                    if (!_archetypeOccurencesCounter.ContainsKey(archetype))
                        _archetypeOccurencesCounter.Add(archetype, new Dictionary<OsmTag, int> { { extractedTag, tile.Stats.amenities[i].count }});
                    else
                    {
                        if (!_archetypeOccurencesCounter[archetype].ContainsKey(extractedTag))
                        {
                            _archetypeOccurencesCounter[archetype].Add(extractedTag, tile.Stats.amenities[i].count);
                        }
                        else
                        {
                            _archetypeOccurencesCounter[archetype][extractedTag] += tile.Stats.amenities[i].count;
                        }
                    }
                }
            }
            
            if(_archetypeOccurencesCounter.Count > 0)
            {
                foreach (var archetype in _archetypeOccurencesCounter)
                {
                    var occurences = archetype.Value.Values.Sum((v => v));
                    // Dictionary.Add throws if the caller's dictionary already holds this
                    // archetype, so it must arrive without these keys. Example: cafe 3 and
                    // restaurant 2 in one archetype with threshold 4 sum to 5, so both tags get a
                    // PoiData; with threshold 6 neither does.
                    archetypesOccurences.Add(archetype.Key, occurences);
                    if (occurences >= _expeditionConfig.GetArchetypeTreshold(archetype.Key))
                    {
                        foreach (var pair in archetype.Value.Keys)
                        {
                            Dictionary<string, string> match = new Dictionary<string, string> {{pair.Key, pair.Value}};
                            tile.AddPoiData(new PoiData(0, 0, tile.Pivot, match));
                        }
                    }
                }
            }
            else
            {
                // The generic expedition tag is used only when no amenity matched a group. If
                // groups matched but all missed their thresholds, the tile gets no PoiData at all.
                Dictionary<string, string> match = new Dictionary<string, string> { { ExpeditionPoiIconsManager.ExpeditionTag.Key, ExpeditionPoiIconsManager.ExpeditionTag.Value } };
                tile.AddPoiData(new PoiData(0, 0, tile.Pivot, match));
            }
        }
    }
}

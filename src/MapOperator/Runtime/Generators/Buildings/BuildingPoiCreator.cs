/*
 * Stores each building's extra points of interest as an id list in a tag on its map data, and
 * restores them from that tag when the map was loaded from a save. On a freshly generated map, it
 * writes the ids of every point of interest except the building's own into the AddedPoiDataTag
 * tag. On a loaded map, it removes those extra points from each building and re-attaches each one
 * whose id appears in the tag and in PoisDataGenerator.PoiDatas. Both passes walk
 * BuildingsGenerator.Buildings and report Progress as they go.
 */
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Attributes;

namespace MapOperator.Runtime.Generators.Buildings
{
    public class BuildingPoiCreator : Generator
    {
        /// <summary>
        /// The tag's value is a semicolon-separated list of ids, for example "5;7".
        /// </summary>
        public const string AddedPoiDataTag = "addedPoiData";

        [GeneratorInject] private PoisDataGenerator _poisDataGenerator;
        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;
        [GeneratorInject] private MapData _mapData;

        protected override Task GenerateAsync(CancellationToken token)
        {
            if (MapEssentials.Map.LoadedFromSave == false)
            {
                CreateOnGenerate();
            }
            else
            {
                CreateOnLoad();
            }

            // Both passes report i/count, which stops short of 1, so completion is set here.
            Progress = 1f;
            return Task.CompletedTask;
        }

        private void CreateOnGenerate()
        {
            // A single builder is reused for every building and cleared after each one.
            var stringBuilder = new StringBuilder();

            var count = _buildingsGenerator.Buildings.Count;

            for (var i = 0; i < count; i++)
            {
                Building building = _buildingsGenerator.Buildings[i];
                // Buildings without any points of interest get no tag written at all.
                if (building.PointsOfInterest.Count == 0)
                {
                    continue;
                }

                for (var j = 0; j < building.PointsOfInterest.Count; j++)
                {
                    // The point whose Id equals the building's own ID is left out. For points
                    // [building.ID, 5, 7], the loop writes "5;7".
                    if (building.PointsOfInterest[j].Id != building.ID)
                    {
                        if (j == building.PointsOfInterest.Count - 1)
                        {
                            stringBuilder.Append($"{building.PointsOfInterest[j].Id}");
                        }
                        else
                        {
                            stringBuilder.Append($"{building.PointsOfInterest[j].Id};");
                        }
                    }
                }

                if (_mapData.TryGet(building.ID, out Data.Dto.OsmBuilding osmData))
                {
                    // TryAdd leaves any tag value that is already present unchanged.
                    osmData.Tags.TryAdd(AddedPoiDataTag, stringBuilder.ToString());
                }

                stringBuilder.Clear();

                // For 4 buildings, Progress moves through 0, 0.25, 0.5 and 0.75.
                Progress = (float)i / count;
            }

            if (stringBuilder.Length > 0)
            {
                stringBuilder.Clear();
            }

            stringBuilder = null;
        }

        private void CreateOnLoad()
        {
            var currentPoiDatas = _poisDataGenerator.PoiDatas;
            var count = _buildingsGenerator.Buildings.Count;

            for (var i = 0; i < count; i++)
            {
                Building building = _buildingsGenerator.Buildings[i];

                // Walking backwards lets entries be removed without shifting the indices still to
                // be visited; only the point sharing the building's ID is kept.
                for (var j = building.PointsOfInterest.Count - 1; j >= 0; j--)
                {
                    if (building.PointsOfInterest[j].Id != building.ID)
                    {
                        building.PointsOfInterest.Remove(building.PointsOfInterest[j]);
                    }
                }

                if (_mapData.TryGet(building.ID, out Data.Dto.OsmBuilding osmData))
                {
                    string addedPoiDataTag = string.Empty;
                    // A building without the tag ends up with only its own point of interest.
                    if (!osmData.Tags.TryGetValue(AddedPoiDataTag, out addedPoiDataTag))
                    {
                        continue;
                    }

                    string[] splitIds = addedPoiDataTag.Split(";");

                    // Ids that fail to parse are logged and skipped; ids missing from PoiDatas are
                    // skipped silently.
                    foreach (var idAsString in splitIds)
                    {
                        if (!long.TryParse(idAsString, out long parsedId))
                        {
                            LogPrinter.PrintLogEditorOrDevBuild("CreateOnLoaded - Id:" + idAsString + " cannot be parsed!", "[BuildingPoiCreator] ");
                        }
                        else if (currentPoiDatas.ContainsKey(parsedId))
                        {
                            building.PointsOfInterest.Add(currentPoiDatas[parsedId]);
                        }
                    }
                }

                Progress = (float)i / count;
            }
        }
    }
}

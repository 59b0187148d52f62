/*
 * Checks two pieces of city bookkeeping against the engine's objects. The first test saves cities
 * through one DownloadedCitiesController and deletes one of them. A second controller then loads
 * the saved list on its first frame and hands it over through OnLoadData. The second test fills a
 * SugestedMapContainer by hand and probes its exact lookups and its near-match lookup. Both tests
 * run in the Engine collection, so the persistent data folder is a temporary one that only one
 * test uses at a time.
 */
using System.Collections.Generic;
using System.IO;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Tiles;
using MapSelector;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class CitySelectionTests
    {
        [Fact]
        public void DownloadedCitiesAreKeptOncePerTileAndSurviveARestart()
        {
            var first = new GameObject("cities");
            var second = new GameObject("cities again");
            try
            {
                var controller = first.AddComponent<DownloadedCitiesController>();
                PlayerLoopRunner.RunFrame(0.02f);
                controller.SaveNewCity(new GoogleGeoTileCoordinate(100, 200, 15), "Gdansk", "Poland");
                // A second city on the same tile as Gdansk is not kept, because the reloaded list
                // holds Gdansk only.
                controller.SaveNewCity(new GoogleGeoTileCoordinate(100, 200, 15), "Sopot", "Poland");
                controller.SaveNewCity(new GoogleGeoTileCoordinate(5, 6, 15), DownloadedCitiesController.UndefinedPlaceSaveKey, "Chile");
                // These are two undefined places. After the first one is deleted, the other comes
                // back under the name Outskirts 1.
                controller.SaveNewCity(new GoogleGeoTileCoordinate(7, 8, 15), DownloadedCitiesController.UndefinedPlaceSaveKey, "Chile");

                string mapsDir = Path.Combine(Application.persistentDataPath, "Maps");
                Directory.CreateDirectory(mapsDir);
                // The test expects DeleteCity on the city at (5, 6) to remove this tile file from
                // disk as well.
                string tileFile = Path.Combine(mapsDir, "dataTile_tx_4-ty_7-zoom_15.data");
                File.WriteAllText(tileFile, "tile");
                controller.DeleteCity(controller.GetCity(5, 6));
                Assert.False(File.Exists(tileFile));

                List<SugestedMapContainer.EarthlyPlace> loaded = null;
                var reloaded = second.AddComponent<DownloadedCitiesController>();
                // The callback is hooked up before the frame below. After that frame, loaded is
                // expected to hold the saved list.
                reloaded.OnLoadData = data => loaded = data.cities;
                PlayerLoopRunner.RunFrame(0.02f);

                Assert.Equal(new[] { "Gdansk", "Outskirts 1" }, loaded.ConvertAll(c => c.name));
                Assert.Equal("Outskirts 1", reloaded.GetCity(7, 8).name);
                // A tile with no city still yields an object, but its name is null.
                Assert.Null(reloaded.GetCity(5, 6).name);
            }
            finally
            {
                Object.DestroyImmediate(first);
                Object.DestroyImmediate(second);
                // Removes the saved city list so that later tests in the collection start without
                // it.
                File.Delete(Path.Combine(Application.persistentDataPath, "DownloadedCitiesData.json"));
            }
        }

        [Fact]
        public void SuggestedCitiesMatchThePickedGridOrANearbyStartingTile()
        {
            var container = ScriptableObject.CreateInstance<SugestedMapContainer>();
            container.mapsName = new List<SugestedMapContainer.EarthlyPlace>
            {
                new SugestedMapContainer.EarthlyPlace("Warsaw", "Poland", 101, 199),
                new SugestedMapContainer.EarthlyPlace("Lodz", "Poland", 300, 300),
            };

            // A 3×3 grid anchored bottom-left at tile (100, 200). Its StartingTile is expected to
            // count as suggested.
            var pickedWarsaw = new TileGrid(new GoogleTile(100, 200, 15), new Vector2Int(3, 3), Vector2Int.one, TileGridAlignment.BottomLeft);
            Assert.True(container.IsSuggested(pickedWarsaw.StartingTile));
            // A GoogleTile with Warsaw's raw numbers does not match, while the Vector3Int lookups
            // below do match. The two overload families therefore read coordinates differently.
            Assert.False(container.IsSuggested(new GoogleTile(101, 199, 15)));
            Assert.True(container.IsSuggested(new Vector3Int(300, 300, 15)));
            Assert.True(container.TryGetSuggested(new Vector3Int(101, 199, 0), out var place) && place.name == "Warsaw");

            // Near matches: offsets (-1, +1) and (-2, 0) from Lodz both find it, while offset (+1,
            // -1) returns a place whose name is null.
            Assert.Equal("Lodz", container.TryGetSuggestedOrClose(new GoogleTile(299, 301, 15)).name);
            Assert.Equal("Lodz", container.TryGetSuggestedOrClose(new GoogleTile(298, 300, 15)).name);
            Assert.Null(container.TryGetSuggestedOrClose(new GoogleTile(301, 299, 15)).name);
            Object.DestroyImmediate(container);
        }
    }
}

/*
 * Searches city names through the menu's CitiesManager and its CityFinder. Two known names must
 * give Berlin and Gdansk, and an unknown name must give no result. Gdansk's coordinates are then
 * turned into a zoom 15 tile, and the tile grid is opened on that tile and loads it. Once the Game
 * scene's map is generated, the test checks that the map's centre lies in Gdansk. It also checks
 * that the tile was saved to the downloaded cities file with the gazetteer's name and country.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MapEssentials;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Units;
using MapOperator.Runtime.TileSelector.CityFinder;
using MapOperator.Runtime.Utils.Async;
using MapSelector;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class CitySearchTests
    {
        [Fact]
        public void SearchFindsPlacesByNameAndAGameStartsOnOne() => Play.Run(SearchThenStart, "");

        private static IEnumerable<Func<bool>> SearchThenStart()
        {
            Play.NeverOfferLocation();
            yield return () => Object.FindObjectOfType<CitiesManager>() != null;
            var cities = Object.FindObjectOfType<CitiesManager>();
            var found = new List<CitySuggestion>();
            // Each answer goes to found.Add, so the two results can arrive in either order; the
            // assert sorts the names.
            cities.GetCity("gdansk", found.Add);
            cities.GetCity("berlin", found.Add);
            var finder = (CityFinder)Play.Get(cities, "_cityFinder");
            // The unknown name goes straight to CityFinder, which gives a task whose empty result
            // can be checked.
            var unknown = finder.FindCityAsync("atlantis", "en", new UnityCancellationTokenSource());
            yield return () => found.Count == 2 && unknown.IsCompleted;
            Assert.Equal(new[] { "Berlin, Germany", "Gdansk, Poland" }, found.Select(city => city.place_name).OrderBy(name => name));
            Assert.Empty(unknown.Result);

            // The search screen opens the tile grid at the picked place, and its start button loads the tile.
            CitySuggestion gdansk = found.First(city => city.text == "Gdansk");
            // The coordinates hold longitude then latitude.
            var coordinate = new GeoCoordinate(new Longitude(gdansk.geometry.coordinates[0]), new Latitude(gdansk.geometry.coordinates[1]));
            // Latitude and longitude become Mercator meters, then a tile at zoom 15, then Google
            // tile numbering, which the tile selector's x is compared against.
            var tile = MercatorGrid.ConvertToGoogleTileCoordinate(new MercatorGrid(1).MetersToTile(MercatorGrid.LatLonToMeters(coordinate), 15));
            var grid = Object.FindObjectOfType<TilesGridController>();
            grid.Init(tile, 15, false, true, coordinate);
            yield return () => ((MapTiler.TileSelector)Play.Get(grid, "tileSelector")).CurrentTileCoord.x == tile.Tx;
            grid.LoadTile();
            // Map is resolved from the Game scene's container, so the test waits for both the
            // scene and its SceneContext.
            yield return () => SceneManager.GetActiveScene().name == "Game" && Object.FindObjectOfType<SceneContext>() != null;
            var map = Object.FindObjectOfType<SceneContext>().Container.Resolve<Map>();
            yield return () => map.Generated;
            GeoCoordinate centre = map.GetGeoCoordinate();
            // Gdansk lies near 54.35 N, 18.65 E, so the centre must fall within these
            // tenth-of-a-degree bands.
            Assert.InRange((double)centre.Latitude, 54.3, 54.4);
            Assert.InRange((double)centre.Longitude, 18.6, 18.7);
            // The tile, not a suggested one, joined the downloaded cities under the gazetteer's name, which the menu lists.
            var downloaded = JsonUtility.FromJson<DownloadedCitiesController.DownloadedCitiesData>(
                File.ReadAllText(Path.Combine(Application.persistentDataPath, "DownloadedCitiesData.json")));
            // The saved file is read straight from persistentDataPath as JSON and must hold the
            // exact tile's tx and ty.
            Assert.Contains(downloaded.cities, city => city.tx == tile.Tx && city.ty == tile.Ty && city.name == "Gdansk" && city.country == "Poland");
        }
    }
}

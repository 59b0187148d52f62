/*
 * Keeps the list of saved cities in a JSON file under the application's persistent data path and
 * shares it with other components. Awake fixes the file path. Start reads the file through Load,
 * raises OnLoadData, hands the data to the WorkshopController, adopts the data it returns and
 * writes it back. SaveNewCity and DeleteCity both change the one shared _data list and then
 * rewrite the whole file; DeleteCity also removes the city's tile files from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELROZO.Workshop;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Tiles;
using UnityEngine;

namespace MapSelector
{
    public class DownloadedCitiesController : MonoBehaviour
    {
        public const string UndefinedPlaceSaveKey = "Outskirts";
        /// <summary>
        /// Raised once by Load on each of its paths, with an empty list when the file is missing or
        /// holds no cities; handlers added in another component's Awake are already in place
        /// because Load runs from Start.
        /// </summary>
        public Action<DownloadedCitiesData> OnLoadData;
        private DownloadedCitiesData _data;
        private string _saveFile;

        public WorkshopController Workshop => _workshop;
        private readonly WorkshopController _workshop = new WorkshopController();

        [Serializable]
        public class DownloadedCitiesData
        {
            public List<SugestedMapContainer.EarthlyPlace> cities;

            public SugestedMapContainer.EarthlyPlace GetCity(int tx, int ty)
            {
                for (var i = 0; i < cities.Count; i++)
                {
                    var place = cities[i];
                    if (place.tx == tx && place.ty == ty) return place;
                }

                // The first match by tx and ty wins; a miss yields a freshly constructed
                // EarthlyPlace rather than null.
                return new SugestedMapContainer.EarthlyPlace();
            }
        }

        private void Awake()
        {
            _saveFile = $"{Application.persistentDataPath}/DownloadedCitiesData.json";
        }

        private void Start()
        {
            Load();

            // Workshop failures are only logged, so the locally loaded list stays in use; Load
            // itself is outside this guard.
            try
            {
                LoadWorkshop();
            }
            catch (Exception ex)
            {
                Debug.Log("Error on load workshop: " + ex);
            }
        }

        void LoadWorkshop()
        {
            _workshop.Init(_data);
            // After Init, the workshop's Data replaces the local list and is saved at once, so the
            // file matches what the workshop returned.
            _data = _workshop.Data;
            Save();
        }

        public SugestedMapContainer.EarthlyPlace GetCity(int tx, int ty)
        {
            // Before Load has run, _data is null and the result is the default EarthlyPlace.
            return _data?.GetCity(tx, ty) ?? default;
        }

        public void SaveNewCity(GoogleGeoTileCoordinate centerCoords, string cityName, string countryName)
        {
            if (_data == null)
            {
                _data = new DownloadedCitiesData()
                {
                    cities = new List<SugestedMapContainer.EarthlyPlace>(),
                };
            }

            var name = cityName;

            // Each "Outskirts" save is numbered by how many stored names already contain that
            // word: with "Outskirts" and "Outskirts 1" stored, the new name is "Outskirts 2".
            if (cityName == UndefinedPlaceSaveKey)
            {
                var outskirtsCount = _data.cities.Count(p => p.name.Contains(UndefinedPlaceSaveKey));
                name = "Outskirts " + outskirtsCount;
            }

            var coord = new SugestedMapContainer.EarthlyPlace(
                name,
                countryName,
                centerCoords.Tx,
                centerCoords.Ty);

            // A tile that is already saved keeps its existing entry; the call returns before the
            // PlayerPrefs flag or the file is touched.
            if (_data.cities.Any(p => p.tx == coord.tx && p.ty == coord.ty)) return;

            _data.cities.Add(coord);

            PlayerPrefs.SetInt("CityFinderTipBlock", 1);

            Save();
        }

        public void DeleteCity(SugestedMapContainer.EarthlyPlace place)
        {
            if (_data == null)
            {
                _data = new DownloadedCitiesData()
                {
                    cities = new List<SugestedMapContainer.EarthlyPlace>(),
                };
            }

            // Removes the entry equal to place, then deletes each path DownloadedCitiesUtils lists
            // for that tile, skipping files that do not exist.
            _data.cities.Remove(place);

            var allPlaceTiles = DownloadedCitiesUtils.GetAllDataTilePaths(place.tx, place.ty);

            foreach (var tilePath in allPlaceTiles)
            {
                if (File.Exists(tilePath))
                {
                    File.Delete(tilePath);
                }
            }

            Save();
        }

        private void Load()
        {
            if (!File.Exists(_saveFile))
            {
                _data = new DownloadedCitiesData()
                {
                    cities = new List<SugestedMapContainer.EarthlyPlace>(),
                };

                OnLoadData?.Invoke(_data);

                return;
            }

            var serializedString = File.ReadAllText(_saveFile);

            _data = JsonUtility.FromJson<DownloadedCitiesData>(serializedString);

            // A file that parses to null, has no list, or holds an empty list is treated the same
            // as a missing file.
            if (_data?.cities == null || _data.cities.Count == 0)
            {
                _data = new DownloadedCitiesData()
                {
                    cities = new List<SugestedMapContainer.EarthlyPlace>(),
                };

                OnLoadData?.Invoke(_data);

                return;
            }

            OnLoadData?.Invoke(_data);
        }

        private void Save()
        {
            var json = JsonUtility.ToJson(_data);
            File.WriteAllText(_saveFile, json);
        }
    }
}

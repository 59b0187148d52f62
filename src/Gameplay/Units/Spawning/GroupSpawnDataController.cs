/*
 * Keeps the group spawn assets that the saved content state has unlocked and draws one at random,
 * weighted by time of day, weather and whether the spawn is inside a building. The constructor
 * indexes every configured asset by name. Initialize then unlocks those whose content state is
 * already unlocked and listens for later changes. Each unlock or lock rebuilds four candidate
 * lists, one per weight kind, and GetSpawnData rolls a cumulative-weight draw over one of them.
 * Until Initialize runs, all lists are empty and draws return null.
 */
using System;
using System.Collections.Generic;
using Controllers.Weather;
using Gameplay.Immigrants;
using JetBrains.Annotations;
using Sirenix.Utilities;
using Utilities;
using Random = UnityEngine.Random;
using Time = Controllers.Time.TimeController;
using Zenject;

namespace Gameplay.Units.Spawning
{
    [UsedImplicitly]
    public class GroupSpawnDataController : IDisposable, IInitializable
    {
        private readonly GroupSpawningConfig _config;
        private ContentStateController _contentStateController;
        [Inject] private ImmigrantsSpawner _immigrantsSpawner;
        [Inject] private WeatherController _weatherController;

        /// <summary>
        /// Candidate lists rebuilt by RefreshWeightedSets; an asset sits in a list only while it is
        /// unlocked and its matching weight is above zero.
        /// </summary>
        private readonly List<GroupSpawnData> _daySet = new List<GroupSpawnData>();
        private readonly List<GroupSpawnData> _nightSet = new List<GroupSpawnData>();

        private readonly List<GroupSpawnData> _daySetInBuilding = new List<GroupSpawnData>();
        private readonly List<GroupSpawnData> _nightSetInBuilding = new List<GroupSpawnData>();

        /// <summary>
        /// Keyed by the asset's object name, which must match a content state Id for unlocking to
        /// find it.
        /// </summary>
        private readonly Dictionary<string, GroupSpawnData> _allData = new Dictionary<string, GroupSpawnData>();
        private readonly Dictionary<string, GroupSpawnData> _unlockedData = new Dictionary<string, GroupSpawnData>();

        [Inject]
        public GroupSpawnDataController(GroupSpawningConfig config)
        {
            _config = config;
            FillDataDictionary(config.GroupSpawnData);
        }

        public void Initialize()
        {
            // The content state controller is read from save data here rather than injected, so
            // save data must be loaded by the time Initialize runs.
            _contentStateController = SaveHandler.SaveData.ContentStateController;
            _contentStateController.OnContentStateChanged += ContentStateChanged;

            UnlockStartingData();
        }

        public void Dispose()
        {
            _contentStateController.OnContentStateChanged -= ContentStateChanged;
        }

        private void ContentStateChanged(ContentState contentState)
        {
            // States for content that has no spawn asset are ignored, so unrelated unlocks do not
            // rebuild the lists.
            if (!_allData.ContainsKey(contentState.Id))
            {
                return;
            }

            if (contentState.Unlocked)
            {
                UnlockData(contentState.Id);
            }
            else
            {
                LockData(contentState.Id);
            }

            RefreshWeightedSets();
        }

        private void FillDataDictionary(GroupSpawnData[] datas)
        {
            foreach (var t in datas)
            {
                // Dictionary.Add throws on a repeated key, so two assets with the same name stop
                // construction.
                _allData.Add(t.name, t);
            }
        }

        private void UnlockStartingData()
        {
            for (var i = 0; i < _contentStateController.ContentStatesCount; i++)
            {
                var state = _contentStateController.GetContentByIndex(i);
                if (state.Unlocked && _allData.ContainsKey(state.Id))
                {
                    UnlockData(state.Id);
                }
            }

            RefreshWeightedSets();
        }

        private void UnlockData(string id)
        {
            if (_allData.TryGetValue(id, out var data))
            {
                // An id that is already unlocked is logged as an error and left as it is, keeping
                // one entry per asset.
                if (_unlockedData.ContainsKey(id))
                {
                    UnityEngine.Debug.LogError("GroupSpawnData with id : " + id + " already unlocked");
                    return;
                }

                _unlockedData.Add(id, data);

                return;
            }

            UnityEngine.Debug.LogError("Can't unlock GroupSpawnData with id : " + id);
        }

        private void LockData(string id)
        {
            if (_unlockedData.ContainsKey(id))
            {
                _unlockedData.Remove(id);
            }
        }

        public GroupSpawnData GetSpawnData(bool inBuilding)
        {
            LogPrinter.PrintLogEditor("----------- Drawing spawn data ---------------");
            GroupSpawnData data;
            // The night lists are used at night without a super moon, and by day during a mega
            // storm; a super moon night and every other case use the day lists.
            if (Time.IsNight() && !_weatherController.CurrentWeather.IsSuperMoon() ||
                !Time.IsNight() && _weatherController.CurrentWeather.IsMegaStorm())
            {
                // Returns null when the chosen list is empty.
                data = inBuilding
                    ? GetRandom(_nightSetInBuilding, GetWeights(_nightSetInBuilding, WeightType.BuildingNight))
                    : GetRandom(_nightSet, GetWeights(_nightSet, WeightType.Night));
            }
            else
            {
                data = inBuilding
                    ? GetRandom(_daySetInBuilding, GetWeights(_daySetInBuilding, WeightType.BuildingDay))
                    : GetRandom(_daySet, GetWeights(_daySet, WeightType.Day));
            }

            LogPrinter.PrintLogEditor((data != null ? data.name : null) + " - was drawn");
            LogPrinter.PrintLogEditor("----------- End ---------------");
            return data;
        }

        /// <summary>
        /// Weighted pick: weights become running totals, a float is drawn between zero and the last
        /// total, and the first entry whose total reaches it wins. With weights 0.2, 0.5 and 0.3
        /// the totals are 0.2, 0.7 and 1.0, so a draw of 0.65 selects the second entry.
        /// </summary>
        private T GetRandom<T>(IList<T> list, IEnumerable<float> weights) where T : class
        {
            if (list.IsNullOrEmpty())
            {
                return default;
            }

            // A single candidate is returned without enumerating its weights, so the multiplier
            // and the weight logs are skipped for it.
            if (list.Count == 1)
            {
                return list[0];
            }

            // The pooled list goes back to its pool when the using scope ends.
            using var pool = new ZenjectExtension.PooledList<float>();
            var weightsList = pool.List;
            weightsList.AddRange(weights);

            for (var i = 1; i < weightsList.Count; i++)
            {
                weightsList[i] += weightsList[i - 1];
            }

            foreach (var weight in weightsList)
            {
                LogPrinter.PrintLogEditor($"{weight}");
            }

            var randomIndex = Random.Range(0, weightsList[weightsList.Count - 1]);
            LogPrinter.PrintLogEditor($"Random Index : {randomIndex}");
            // If every weight comes out as zero, the total is zero, the draw is zero and the first
            // entry is returned.
            var listIndex = weightsList.FindIndex(a => a >= randomIndex);
            if (listIndex == -1)
            {
                throw new ArgumentException("Weights must be positive");
            }

            return list[listIndex];
        }

        /// <summary>
        /// Filtering uses only the base weights; the citizen multiplier is applied later at draw
        /// time, so a multiplied weight of zero still leaves the asset in its list.
        /// </summary>
        private void RefreshWeightedSets()
        {
            _daySet.Clear();
            _nightSet.Clear();
            _daySetInBuilding.Clear();
            _nightSetInBuilding.Clear();
            foreach (var data in _unlockedData.Values)
            {
                if (data.DayWeight > 0f)
                {
                    _daySet.Add(data);
                }

                if (data.DayBuildingWeight > 0f)
                {
                    _daySetInBuilding.Add(data);
                }

                if (data.NightWeight > 0f)
                {
                    _nightSet.Add(data);
                }

                if (data.NightBuildingWeight > 0f)
                {
                    _nightSetInBuilding.Add(data);
                }
            }
        }

        /// <summary>
        /// Yields one weight per entry in list order, so the running totals in GetRandom line up
        /// with the list indexes. The iterator is lazy and runs inside GetRandom, so the multiplier
        /// is read when the draw happens.
        /// </summary>
        private IEnumerable<float> GetWeights(IList<GroupSpawnData> groupSpawnData, WeightType weightType)
        {
            foreach (var data in groupSpawnData)
            {
                var weight = weightType switch
                {
                    WeightType.Day => data.DayWeight,
                    WeightType.Night => data.NightWeight,
                    WeightType.BuildingDay => data.DayBuildingWeight,
                    WeightType.BuildingNight => data.NightBuildingWeight,
                    _ => throw new ArgumentOutOfRangeException(nameof(weightType), weightType, null)
                };
                
                // Example: a day weight of 0.4 with a multiplier of 0.5 contributes 0.2.
                if (data.WeightDependsOnCitizensCount)
                {
                    weight *= _immigrantsSpawner.CitizenshipFlexibilityMultiplier;
                }

                LogPrinter.PrintLogEditor($"{data.name} - weight : {weight}");
                yield return weight;
            }
        }

        private enum WeightType
        {
            Day,
            Night,
            BuildingDay,
            BuildingNight,
        }
    }
}

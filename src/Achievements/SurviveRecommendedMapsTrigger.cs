/*
 * Tracks which suggested maps have been survived for the configured number of days, and completes
 * once that list's size reaches the number of suggested maps. On a suggested map, each day change
 * adds a day, and the city's stat rises whenever the count beats its stored best. A sunrise with
 * the count at or above the threshold records the city. A one-time migration turns old progress
 * entries keyed by save name into city results. The running count is kept per save in
 * SurvivedMapsProgress.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Achievements
{
	public sealed class SurviveRecommendedMapsTrigger : TimeAchievementTrigger
	{
		private readonly List<string> _survivedMaps = new List<string>();
		private int _mapsTreshold;
		private int _progressDay;
		
		private const int updatePrefsValue = 3;
		private const string UpdatePrefsKey = "achivRecommendedUpdate";
		
		private StringBuilder _stringBuilder;
		
		public override string ProgressToString
		{
			get
			{
				if(!IsCompleted)
					return string.Format("{0}/{1}{2}", _survivedMaps.Count, _mapsTreshold, (object)_stringBuilder ?? string.Empty);
				
				return string.Format("{0}/{1}", _mapsTreshold, _mapsTreshold);
			}
		}

		public SurviveRecommendedMapsTrigger(AchievementsManager achievementsManager, string achId, int gameplayDay)
			: base(achievementsManager, achId, gameplayDay)
		{
			if (IsCompleted)
				return;

			// Migration runs when the marker key is missing or below updatePrefsValue; storing
			// updatePrefsValue afterwards makes later runs skip it.
			bool updatePlayerPrefs = !PlayerPrefs.HasKey(UpdatePrefsKey) || PlayerPrefs.GetInt(UpdatePrefsKey) <= updatePrefsValue - 1;

			if (updatePlayerPrefs)
			{
				UpdateMapsProgresses(achievementsManager.AchievementsData);
				PlayerPrefs.SetInt(UpdatePrefsKey, updatePrefsValue);
			}
			
			LoadMapStats();
			
			PrintSurvivedMaps();
			
			if(!IsMapRecommended())
				return;
				
			_achievementsManager.TimeController.AtSunrise += AtSunrise;
		}
		
		protected override void LoadProgress(AchievementsData data)
		{
			_mapsTreshold = _achievementsManager.SugestedMapContainer.mapsName.Count;
			_survivedMaps.AddRange(data.SurvivedMaps);
			// _progressDay starts as the best day count already stored for the current city.
			_achievementsManager.GetAchievementStat("achiv_stat_recommended_" + _achievementsManager.Map.CityName, out _progressDay);
			
			if(!_achievementsManager.IsSaveLoaded)
				return;
			
			if (data.SurvivedMapsProgress.TryGetProgress(
				    SaveHandler.LastMapPlayed,
				    out int progress))
			{
				_achivedDays = progress;
			}
		}

		private void LoadMapStats()
		{
			for (int i = 0; i < _achievementsManager.SugestedMapContainer.mapsName.Count; i++)
			{
				string mapCityName = _achievementsManager.SugestedMapContainer.mapsName[i].name;
				
				if(_survivedMaps.Contains(mapCityName))
					continue;
				
				_achievementsManager.GetAchievementStat("achiv_stat_recommended_" + mapCityName, out int progress);
				// A city whose stored stat reached the threshold counts as survived even if saved
				// data lacks it.
				if(progress >= _gameplayDayTreshold)
					_survivedMaps.Add(mapCityName);
			}
		}
		
		public override void OnGameSave(string saveId)
		{
			if(!IsMapRecommended())
				return;
			
			if(_survivedMaps.Contains(_achievementsManager.Map.CityName))
				return;
			
			// A zero count is not written.
			if(_achivedDays == 0)
				return;
			
			_achievementsManager.AchievementsData.SurvivedMapsProgress.AddProgress(saveId, _achivedDays);
		}

		public override void SaveProgress()
		{
			base.SaveProgress();
			
			for (int i = 0; i < _survivedMaps.Count; i++)
			{
				if (!_achievementsManager.AchievementsData.SurvivedMaps.Contains(_survivedMaps[i]))
					_achievementsManager.AchievementsData.SurvivedMaps.Add(_survivedMaps[i]);
			}
		}
		
		protected override void ResetProgress()
		{
			base.ResetProgress();
			
			if(!_achievementsManager.IsSaveLoaded)
				return;
			
			_achievementsManager.AchievementsData.SurvivedMapsProgress.AddProgress(SaveHandler.LastMapPlayed, _achivedDays);
		}
		
		protected override void OnDayChanged(int day)
		{
			if(!IsMapRecommended())
				return;
			
			SetAchivedDays(day);
		}
		
		protected override void OnDispose()
		{
			base.OnDispose();
			_achievementsManager.TimeController.AtSunrise -= AtSunrise;
			
			_stringBuilder?.Clear();
		}
		
		
		private void AtSunrise()
		{
			// Uses >= after checking both values for zero, so a zero threshold or zero count never
			// records a city.
			if(_gameplayDayTreshold == 0)
				return;
			
			if(_achivedDays == 0)
				return;
			
			if(_achivedDays >= _gameplayDayTreshold)
				SetProgress();
		}
		/// <summary>
		/// SetProgress is redirected to record the current city instead of completing directly.
		/// </summary>
		protected override void SetProgress()
		{
			SetMapProgress(_achievementsManager.Map.CityName);
		}
		
		private void SetMapProgress(string cityName)
		{
			if(_survivedMaps.Contains(cityName))
				return;
			
			_survivedMaps.Add(cityName);
			// The city's stat takes the current day count, and the survived-maps stat takes the
			// new list size.
			_achievementsManager.SetAchievementStat("achiv_stat_recommended_" + cityName, _achivedDays);
			LogPrinter.PrintLog($"Progress of <b>{Id}</b>: completed " + cityName, "[Achievements] ");
			_achievementsManager.SetAchievementStat("achiv_stat_maps_recommended", _survivedMaps.Count);
			
			PrintSurvivedMaps();
			
			AnalyticsHandler.Instance.Send("ACHIV_CITY_COMPLETE", new Dictionary<string, object>
			{
				["gameplayDay"] = _achivedDays,
				["cityName"] = cityName,
				["intValue"] = _survivedMaps.Count
			}, false);
			
			// Example: with 5 suggested maps, adding the fifth city makes the count 5 and
			// completes.
			if (_survivedMaps.Count == _mapsTreshold)
				Complete();
		}
		
		protected override void SetAchivedDays(int day)
		{
			base.SetAchivedDays(day);
			
			if (_achivedDays > _progressDay)
			{
				_achievementsManager.SetAchievementStat("achiv_stat_recommended_" + _achievementsManager.Map.CityName, _achivedDays);
				_progressDay = _achivedDays;
			}
		}
		
		
		/// <summary>
		/// Atualiza o savedata de mapas que foram salvos com o nome da save, e faz
		/// os mapas serem salvos com o nome da cidade do gerador de mundo.
		/// </summary>
		private void UpdateMapsProgresses(AchievementsData data)
		{
			Dictionary<string, int> newDict = new Dictionary<string, int>();

			Vector3Int suggestedPos = default;
			
			for (int i = 0; i < data.SurvivedMapsProgress.progresses.Count; i++)
			{
				SaveProgres saveProgres = data.SurvivedMapsProgress.progresses[i];

				// Only save names containing "-zoom" are migrated; the text before it holds the
				// position.
				int zoomId = saveProgres.SaveName.IndexOf("-zoom");

				if (zoomId < 0)
					continue;

				string[] coords = saveProgres.SaveName.Remove(zoomId).Split('-');
				// Example: "abc12-abc34-zoom" becomes "abc12-abc34" and splits into two parts;
				// dropping three characters from each gives x 12 and y 34. Remainders that are not
				// numbers make int.Parse throw.
				int x = int.Parse(coords[0].Substring(3));
				int y = int.Parse(coords[1].Substring(3));

				suggestedPos.x = x;
				suggestedPos.y = y;
				if(!_achievementsManager.SugestedMapContainer.TryGetSuggested(suggestedPos, out SugestedMapContainer.EarthlyPlace place))
					continue;
				
				// When several saves resolve to the same city, the highest progress wins.
				if(newDict.ContainsKey(place.name))
				{
					if (newDict[place.name] < saveProgres.Progress)
						newDict[place.name] = saveProgres.Progress;
				}
				else
					newDict.Add(place.name, saveProgres.Progress);
			}
			
			for (int i = 0; i < _achievementsManager.SugestedMapContainer.mapsName.Count; i++)
			{
				var cityName = _achievementsManager.SugestedMapContainer.mapsName[i].name;
				
				if(newDict.TryGetValue(cityName, out int progress))
				{
					// Cities at or past the threshold are recorded; lower ones are taken out of
					// both survived lists.
					if (progress >= _gameplayDayTreshold)
						SetMapProgress(cityName);
					else
					{
						if (_survivedMaps.Contains(cityName))
						{
							_survivedMaps.Remove(cityName);
							_achievementsManager.AchievementsData.SurvivedMaps.Remove(cityName);
						}
					}
				}
				else if (_survivedMaps.Contains(cityName))
					_achievementsManager.SetAchievementStat("achiv_stat_recommended_" + cityName, _gameplayDayTreshold);
			}
		}
		
		private bool IsMapRecommended()
		{
			return _achievementsManager.Map.IsSuggested;
		}
		
		private void PrintSurvivedMaps()
		{
			// With no survived maps the builder is left untouched.
			if (_survivedMaps == null || _survivedMaps.Count == 0)
				return;
			
			if (_stringBuilder == null)
				_stringBuilder = new StringBuilder();
			else
				_stringBuilder.Clear();

			_stringBuilder.AppendLine(":");
			for (int i = 0; i < _survivedMaps.Count; i++)
			{
				_stringBuilder.AppendLine(_survivedMaps[i]);
			}
		}

	}
}

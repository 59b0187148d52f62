/*
 * Stores one game event as an asset (its condition expressions, start actions, triggers, slot cost
 * and flags) and decides whether it may fire. OnSave checks every condition expression, saves each
 * start action and trigger and records their ids, and only then writes the event to JSON.
 * CheckConditions reads the expressions from left to right. Each expression passes when all of its
 * conditions pass, and its result is joined to the running result by the previous expression's
 * operator. The static helpers check a single condition against live game state and compare
 * numbers with a small tolerance.
 */
using System;
using System.Collections.Generic;
using EventsSystem.Actions;
using EventsSystem.Conditions;
using EventsSystem.Triggers;
using Gameplay.Immigrants;
using Newtonsoft.Json;
using UnityEngine;
using ConditionsType = EventsSystem.Conditions.ConditionsType;

namespace EventsSystem
{
	[CreateAssetMenu(fileName = "Event", menuName = "EventsSystem/Event")]
    public class EventDraft : SaveableScriptableObject
	{
		/// <summary>
		/// Each expression passes only when all of its own conditions pass. Its mathOperator
		/// decides how the next expression joins the result.
		/// </summary>
		[HideInInspector] [JsonProperty] public List<ConditionExpression> conditionsExpressions = new List<ConditionExpression>();
		/// <summary>
		/// Kept out of JSON; OnSave stores the ids of these actions in actionsOnStartIds instead.
		/// </summary>
		[HideInInspector] [JsonIgnore] public List<ActionDraft> actionsOnStart = new List<ActionDraft>();
		[HideInInspector] [JsonIgnore] public List<TriggerEvent> triggers = new List<TriggerEvent>();
		[MinAttribute(0f)]
		[JsonProperty] public int SlotsCost;
		[JsonProperty] public bool Limited;
		public bool RunMultipleTimes => runMultipleTimes;

		[JsonProperty] public InviteReactionType InviteReactionType;
		[SerializeField] [JsonProperty] private bool runMultipleTimes;
		[JsonProperty] public bool tutorialEvent;
		[JsonProperty] public bool storyEvent;
		[Multiline(3)]
		[JsonProperty] public string comment;
		/// <summary>
		/// True both when the list is null and when it is empty.
		/// </summary>
		public bool EventWithoutTriggers => this.triggers == null || this.triggers.Count == 0;
		
		/// <summary>
		/// Rebuilt on every save and matches triggers index for index.
		/// </summary>
		[HideInInspector]
		public string[] triggerIds;
		[HideInInspector]
		public string[] actionsOnStartIds;

		#region UnityInteraction
		protected override void Awake()
		{
			base.Awake();
			
			directoryToSaveScriptableObj = EventsSystemSerializer.EventPathScriptableObjects;
		}
		#endregion

		#region Serialize

		/// <summary>
		/// A failing condition or a null entry returns early, so SaveEventToJson is never reached.
		/// Arrays already rebuilt at that point keep their partly filled contents.
		/// </summary>
		public override void OnSave()
		{
			// check conditions
			foreach (ConditionExpression condition in conditionsExpressions)
			{
				if (!condition.SaveConditions())
				{
					Debug.LogError($"Saving event interrupted - conditions have incorrect values!");
					return;
				}
			}

			// Sized from the current list, so an earlier save that had more entries leaves no
			// stale ids behind.
			actionsOnStartIds = new string[actionsOnStart.Count];
			for (int i = 0; i < actionsOnStart.Count; i++)
			{
				if (actionsOnStart[i] == null)
				{
					Debug.LogError($"Saving event interrupted - actionOnStart at index: {i} is null!");
					return;
				}

				actionsOnStartIds[i] = actionsOnStart[i].Id;
				actionsOnStart[i].OnSave();
			}

			triggerIds = new string[triggers.Count];
			for (int i = 0; i < triggers.Count; i++)
			{
				if (triggers[i] == null)
				{
					Debug.LogError($"Saving event interrupted - trigger at index: {i} is null!");
					return;
				}

				triggerIds[i] = triggers[i].Id;
				triggers[i].OnSave();
			}
			
			EventsSystemSerializer.SaveEventToJson(this);
		}

		#endregion

		#region MainLogic

		/// <summary>
		/// There is no operator precedence. Example with A And B Or C, where A=true, B=false and
		/// C=true: the result starts at true, A's And gives true&amp;false=false, and B's Or gives
		/// false|true=true. The last expression's operator is never read.
		/// </summary>
		public bool CheckConditions(EventsSystemController eventsController)
		{
			// if there is no condition - true
			if (conditionsExpressions.Count == 0)
			{
				return true;
			}

			// get first condition - result
			bool isAllowedToTrigger = false;
			for (int i = 0; i < conditionsExpressions.Count; i++)
			{
				ConditionExpression conditionExpression = conditionsExpressions[i];
				bool isCurrentConditionSuccessful = true;
				// An expression with no conditions counts as passed.
				foreach (Condition condition in conditionExpression.conditionsToMet)
				{
					if (!CheckCondition(condition, eventsController))
					{
						isCurrentConditionSuccessful = false;
						break;
					}
				}

				if (i == 0)
				{
					isAllowedToTrigger = isCurrentConditionSuccessful;
				}
				else if (conditionsExpressions[i - 1].mathOperator == MathOperator.And)
				{
					isAllowedToTrigger &= isCurrentConditionSuccessful;
				}
				else
				{
					isAllowedToTrigger |= isCurrentConditionSuccessful;
				}
			}

			return isAllowedToTrigger;
		}

		/// <summary>
		/// Most cases compute a "failed" flag, which IsConditionFailed flips when negation is set,
		/// and return its inverse. SquadCount, ActiveObjectivesCount, EventComplete, SomeoneDied
		/// and WeatherType break out and return true whatever the negation. Command hands the whole
		/// condition to the invoker and does not apply negation here.
		/// </summary>
		public static bool CheckCondition(Condition condition, EventsSystemController eventsController)
		{
			bool negation = condition.negation;
			switch (condition.conditionType)
			{
				case ConditionType.BuildType:
					// Fails when buildType differs from the ALPHA stage name, so without negation
					// it passes only on that exact name.
					return !IsConditionFailed(negation, condition.buildType != ApplicationStageContainer.StageNames[AppStage.ALPHA]);
				case ConditionType.Day:
					return !IsConditionFailed(negation, !CheckNumericValue(condition, Controllers.Time.TimeController.Day));
				case ConditionType.Hour:
					return !IsConditionFailed(negation, !CheckNumericValue(condition, Controllers.Time.TimeController.Hour));
				case ConditionType.ResearchFinished:
					return !IsConditionFailed(negation, !eventsController.ResearchController.IsResearchCompleted(condition.research));
				case ConditionType.NotRecommendedPlace:
					// The save's tile is looked up in the recommended-tile list, and the HQ
					// building id of the matching entry is then looked up in the buildings
					// controller.
					var startingTile = JutsuGamesConfig.Runtime.Configs.GetConfig<Game.GameConfig>().defaultConfigurationData.IsExistsOnRecommendedTileList(SaveHandler.SaveData.TileCoordinates);
					var isRecommendedPlaceChosen = startingTile != null && eventsController.BuildingsController.GetBuildingById(startingTile.BuildingIdForHq);
					// The recommended-place result is passed as the failed flag, so without
					// negation this passes when no recommended tile matched or its building was
					// not found.
					return !IsConditionFailed(negation, isRecommendedPlaceChosen);
				case ConditionType.HasResource:
					return !IsConditionFailed(negation, !CheckNumericValue(condition, eventsController.StockroomsController.GetResourceCratesCount(condition.resourceType)));
				case ConditionType.SquadCount:
				case ConditionType.ActiveObjectivesCount:
				case ConditionType.EventComplete:
				case ConditionType.SomeoneDied:
					break;
				case ConditionType.PercentOfAvailableWorkers:
					return !IsConditionFailed(negation, !CheckNumericValue(condition, Gameplay.Units.Player.Workers.WorkersController.PercentOfAvailableWorkers));
				case ConditionType.AvailableWorkersCount:
					return !IsConditionFailed(negation, !CheckNumericValue(condition, Gameplay.Units.Workers.WorkSystem.WorkController.AvailableWorkersCount));
				case ConditionType.DependOnSunSystem:
				{
					// The failed flag is "hour is before the reference hour plus hourInterval", so
					// the condition passes from that hour on. Example: sunrise at 6 with interval
					// 2 passes at hour 8 and later.
					switch (condition.sunSystemCondition.hourAddictedTo)
					{
						case ConditionsType.SunPosition.Sunrise:
							return !IsConditionFailed(negation, Controllers.Time.TimeController.Hour < Controllers.Time.TimeController.SunriseHour + condition.sunSystemCondition.hourInterval);
						case ConditionsType.SunPosition.Sunset:
							return !IsConditionFailed(negation, Controllers.Time.TimeController.Hour < Controllers.Time.TimeController.SunsetHour + condition.sunSystemCondition.hourInterval);
						case ConditionsType.SunPosition.HighestSunPositionHour:
							return !IsConditionFailed(negation, Controllers.Time.TimeController.Hour < Controllers.Time.TimeController.HighestSunPositionHour + condition.sunSystemCondition.hourInterval);
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
				case ConditionType.MissionComplete:
					return !IsConditionFailed(negation, !eventsController.IsMissionComplete(condition.missionId));
				case ConditionType.ActionDidNotHappen:
					return !IsConditionFailed(negation, !SaveHandler.SaveData.IsActionDidNotHappen(condition.actionIdToCheck));
				case ConditionType.ContentUnlocked:
					return !IsConditionFailed(negation, !SaveHandler.SaveData.ContentStateController.IsContentUnlocked(condition.contentId));
				case ConditionType.Command:
					return eventsController.EventMethodInvoker.CheckCondition(condition, null);
				case ConditionType.WeatherType:
					break;
				case ConditionType.DuringDay:
					// The failed flag is IsNight, so this passes in daytime; DuringNight below
					// uses the inverse flag.
					return !IsConditionFailed(negation, Controllers.Time.TimeController.IsNight());
				case ConditionType.DuringNight:
					return !IsConditionFailed(negation, !Controllers.Time.TimeController.IsNight());
				default:
					throw new ArgumentOutOfRangeException();
			}

			return true;
		}

		/// <summary>
		/// Works as an exclusive OR: negation inverts the failed flag.
		/// </summary>
		private static bool IsConditionFailed(bool negation, bool isConditionFailed)
		{
			if (negation)
				return !isConditionFailed;
			return isConditionFailed;
		}

		public static bool CheckNumericValue(Condition condition, float valueToCheck) => 
			CheckNumericValue(condition.numericalCondition.numericValue, condition.numericalCondition.mathSign, valueToCheck);

		/// <summary>
		/// Equal, HigherOrEqual and LowerOrEqual allow the 0.001 tolerance; Higher and Lower are
		/// strict. Example with an expected value of 5: 4.9995 passes Equal but fails Higher, and
		/// 5.0005 passes both. An unknown sign throws.
		/// </summary>
		public static bool CheckNumericValue(float expectedValue, ConditionsType.MathSign mathSign, float valueToCheck)
		{
			switch (mathSign)
			{
				case ConditionsType.MathSign.Equal:
				{
					if (IsFloatsEqual(expectedValue, valueToCheck))
						return true;
				}
					break;
				case ConditionsType.MathSign.Higher:
				{
					if (valueToCheck > expectedValue)
						return true;
				}
					break;
				case ConditionsType.MathSign.Lower:
				{
					if (valueToCheck < expectedValue)
						return true;
				}
					break;
				case ConditionsType.MathSign.HigherOrEqual:
				{
					if (valueToCheck > expectedValue || IsFloatsEqual(expectedValue, valueToCheck))
						return true;
				}
					break;
				case ConditionsType.MathSign.LowerOrEqual:
				{
					if (valueToCheck < expectedValue || IsFloatsEqual(expectedValue, valueToCheck))
						return true;
					break;
				}
				default:
					throw new ArgumentOutOfRangeException();
			}

			return false;
		}
		
		/// <summary>
		/// The comparison is strict, so a difference of exactly 0.001 is not equal.
		/// </summary>
		private static bool IsFloatsEqual(float expectedValue, float valueToCheck, float precision = 0.001f) => 
			Math.Abs(valueToCheck - expectedValue) < precision;

		#endregion
	}
}

/*
 * Saves and loads the event-system records (missions, objectives, actions, conditions, triggers
 * and events) as JSON files, one directory per kind. On load, it rebuilds the references between
 * records by following the ids they store. Loading an event reads its conditions, triggers and
 * start actions. An action with a mission id then reads that mission, and a mission reads each
 * objective its expressions name, so one call can open many files. All paths are built once in
 * static fields from UseResources, which picks between the resource directory of JsonSerializer
 * and Unity's streaming assets path.
 */
using System;
using System.IO;
using System.Collections.Generic;
using EventsSystem.Actions;
using EventsSystem.Conditions;
using EventsSystem.Missions;
using EventsSystem.Objectives;
using EventsSystem.Triggers;
using JetBrains.Annotations;
using UnityEngine;
using Utilities;

namespace EventsSystem
{
	public static class EventsSystemSerializer
	{
		private const string EventsSystemDirectoryName = "EventsSystem";

		private const string ObjectivesDirectoryName = "Objectives";
		private const string ActionsDirectoryName = "Actions";
		private const string ConditionsDirectoryName = "Conditions";
		private const string MissionsDirectoryName = "Missions";
		private const string EventsDirectoryName = "Events";
		private const string TriggersDirectoryName = "Triggers";
		
		/// <summary>
		/// Chooses the storage root for every path below, the dataPath prefix in SaveToJson and the
		/// listing branch in GetFileNamesOfPath.
		/// </summary>
		private static readonly bool UseResources = true;
		
		/// <summary>
		/// Static fields initialize in text order, so UseResources must stay above this line;
		/// placed below, it would still read its default false here.
		/// </summary>
		private static readonly string MainDirectoryPath = Path.Combine(UseResources
			? JsonSerializer.ResourceDirectoryName
			: Application.streamingAssetsPath, EventsSystemDirectoryName);
		
		/// <summary>
		/// Each kind gets its own folder under the main directory, e.g. EventsPath is the main
		/// directory joined with "Events".
		/// </summary>
		public static readonly string EventsPath = Path.Combine(MainDirectoryPath, EventsDirectoryName);
		private static readonly string ObjectivePath = Path.Combine(MainDirectoryPath, ObjectivesDirectoryName);
		public static readonly string ActionPath = Path.Combine(MainDirectoryPath, ActionsDirectoryName);
		public static readonly string MissionPath = Path.Combine(MainDirectoryPath, MissionsDirectoryName);
	
		public static readonly string ConditionPath = Path.Combine(MainDirectoryPath, ConditionsDirectoryName);
		private static readonly string TriggersPath = Path.Combine(MainDirectoryPath, TriggersDirectoryName);
		
		private static readonly string EventsSystemDirectory = "ScriptableObjects/EventsSystem";
		/// <summary>
		/// These asset paths point into the project's Assets folder and are used as the folders
		/// where ScriptableObject assets are saved, e.g.
		/// "Assets/ScriptableObjects/EventsSystem/Triggers".
		/// </summary>
		private static readonly string EventsSystemAssetDirectory = "Assets/" + EventsSystemDirectory;
		
		public static readonly string ObjectivePathScriptableObjects =
			Path.Combine(EventsSystemAssetDirectory, ObjectivesDirectoryName);

		public static readonly string ActionPathScriptableObjects =
			Path.Combine(EventsSystemAssetDirectory, ActionsDirectoryName);

		public static readonly string ConditionPathScriptableObjects =
			Path.Combine(EventsSystemAssetDirectory, ConditionsDirectoryName);

		public static readonly string MissionPathScriptableObjects =
			Path.Combine(EventsSystemAssetDirectory, MissionsDirectoryName);

		public static readonly string EventPathScriptableObjects =
			Path.Combine(EventsSystemAssetDirectory, EventsDirectoryName);

		public static readonly string TriggersPathScriptableObjects =
			Path.Combine(EventsSystemAssetDirectory, TriggersDirectoryName);

		/// <summary>
		/// One list instance is shared by every call of GetFileNamesOfPath, so a list returned
		/// earlier is cleared and refilled by the next call.
		/// </summary>
		private static readonly List<string> HelpfulIdList = new List<string>();

		//serialize

		public static void SaveMissionToJson(Mission mission)
		{
			SaveToJson(mission, MissionPath, mission.Id);
		}

		public static void SaveObjectiveToJson(Objective objective)
		{
			SaveToJson(objective, ObjectivePath, objective.Id);
		}

		public static void SaveActionToJson(ActionDraft actionDraft)
		{
			SaveToJson(actionDraft, ActionPath, actionDraft.Id);
		}
		
		public static void SaveConditionToJson(Condition condition)
		{
			SaveToJson(condition, ConditionPath, condition.Id);
		}

		public static void SaveTriggerToJson(TriggerEvent trigger)
		{
			SaveToJson(trigger, TriggersPath, trigger.Id);
		}

		public static void SaveEventToJson(EventDraft eventDraft)
		{
			SaveToJson(eventDraft, EventsPath, eventDraft.Id);
		}

		/// <summary>
		/// Removes the existing file at the path joined under Application.dataPath (or at the bare
		/// path when UseResources is false), then writes obj under path/id with the ".json"
		/// extension through JsonSerializer. File.Delete does not throw when the file is absent, so
		/// a first save also works.
		/// </summary>
		private static void SaveToJson(object obj, string path, string id)
		{
			var fullPath = Path.Combine(UseResources? Application.dataPath : string.Empty, path, id);
			File.Delete(fullPath);
			JsonSerializer.SaveJsonNonTypeHandling(Path.Combine(path, id), obj, ".json");
		}

		// Deserialize

		public static Mission LoadMission(string name)
		{
			// Exceptions from this read or from any objective read are not caught here and reach
			// the caller.
			var mission = JsonSerializer.LoadJsonNonTypeHandling<Mission>(Path.Combine(MissionPath, name), ".json");
			foreach (var expression in mission.ObjectiveExpressions)
			{
				// Each expression is paired with its objective by reading the objective file named
				// by objectiveId.
				expression.objective = LoadObjective(expression.objectiveId);
			}
			return mission;
		}

		private static TriggerEvent LoadTrigger(string id)
		{
			var trigger = JsonSerializer.LoadJsonNonTypeHandling<TriggerEvent>(Path.Combine(TriggersPath, id), ".json");
			// Init resolves the trigger's stored success condition id into a loaded Condition.
			trigger.Init();
			return trigger;
		}

		private static Objective LoadObjective(string id)
		{
			return JsonSerializer.LoadJsonNonTypeHandling<Objective>(Path.Combine(ObjectivePath, id), ".json");
		}

		public static Condition LoadCondition(string id)
		{
			return JsonSerializer.LoadJsonNonTypeHandling<Condition>(Path.Combine(ConditionPath, id), ".json");
		}

		public static EventDraft LoadEvent(string id)
		{
			try
			{
				// Any failure in this read or in the nested condition, trigger, action, mission or
				// objective reads lands in the catch below, so callers must handle a null result.
				var eventDraft = JsonSerializer.LoadJsonNonTypeHandling<EventDraft>(Path.Combine(EventsPath, id), ".json");
				foreach (var conditionExpression in eventDraft.conditionsExpressions)
				{
					foreach (var conditionId in conditionExpression.conditionIds)
					{
						var condition = LoadCondition(conditionId);
						conditionExpression.conditionsToMet.Add(condition);
					}
				}

				// Triggers and start actions are appended in the order their ids appear in the
				// arrays.
				for (int i = 0; i < eventDraft.triggerIds.Length; i++)
				{
					eventDraft.triggers.Add(LoadTrigger(eventDraft.triggerIds[i]));
				}

				for (int i = 0; i < eventDraft.actionsOnStartIds.Length; i++)
				{
					eventDraft.actionsOnStart.Add(LoadAction(eventDraft.actionsOnStartIds[i]));
				}

				return eventDraft;
			}
			catch (Exception e)
			{
				// The id and the full exception are logged before null is returned.
				Debug.LogError($"Can't load event with id: {id} [ERROR]: {e}");
				return null;
			}
		}

		/// <summary>
		/// A mission is read only when missionId is not null; an empty string is not null and still
		/// leads to a load attempt.
		/// </summary>
		public static ActionDraft LoadAction(string id)
		{
			var action = JsonSerializer.LoadJsonNonTypeHandling<ActionDraft>(Path.Combine(ActionPath, id), ".json");
			
			if (action.missionId != null)
				action.mission = LoadMission(action.missionId);

			return action;
		}

		public static List<string> GetEventNames()
		{
			return GetFileNamesOfPath(EventsPath);
		}
		
		/// <summary>
		/// Returns record names without extension, refilling the shared HelpfulIdList.
		/// </summary>
		public static List<string> GetFileNamesOfPath(string path)
		{
			if (HelpfulIdList.Count > 0)
				HelpfulIdList.Clear();
			
			if (UseResources)
			{
				// Every occurrence of the resource directory name is stripped from the path, and
				// what remains is passed to Resources.LoadAll; the names used are TextAsset names,
				// which carry no extension.
				var files = Resources.LoadAll<TextAsset>(path.Replace(JsonSerializer.ResourceDirectoryName, string.Empty));					
				foreach (var file in files)
				{
					HelpfulIdList.Add(file.name);
				}
			}
			else
			{
				// Lists only .json files; Directory.GetFiles throws if the directory does not
				// exist.
				var files = Directory.GetFiles(path, "*.json");
				foreach (var file in files)
				{
					HelpfulIdList.Add(Path.GetFileNameWithoutExtension(file));
				}
			}
			return HelpfulIdList;
		}
	}
}

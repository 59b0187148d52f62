/*
 * Loads event drafts through EventsSystemSerializer, caches them by id, and selects them by
 * GameStarted trigger or by day condition. LoadEventNames must run first, since PreLoadEventFiles
 * and both selection methods iterate the name list it fills. Every lookup goes through
 * GetEventById, which serves cached drafts and otherwise loads from the serializer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EventsSystem
{
    public class EventsLoader
    {
        /// <summary>
        /// Holds only drafts that loaded successfully.
        /// </summary>
        private readonly Dictionary<string, EventDraft> _loadedEvents = new Dictionary<string, EventDraft>();
        
        /// <summary>
        /// This stays null until LoadEventNames runs.
        /// </summary>
        List<string> _eventNames;

        public void LoadEventNames()
        {
            _eventNames =  EventsSystemSerializer.GetEventNames();
        }

        /// <summary>
        /// Warms the cache by loading every named draft up front, so later lookups hit the
        /// dictionary.
        /// </summary>
        public void PreLoadEventFiles()
        {
            foreach (var eventName in _eventNames)
            {
                GetEventById(eventName);
            }
        }

        public EventDraft GetEventById(string eventId)
        {
            if (_loadedEvents.ContainsKey(eventId))
            {
                return _loadedEvents[eventId];
            }
            var eventDraft = EventsSystemSerializer.LoadEvent(eventId);
            // Drafts that test false are returned but not cached, so the next request for that id
            // loads again.
            if (eventDraft)
            {
                _loadedEvents.Add(eventId, eventDraft);
            }
            return eventDraft;
        }

        

        public List<EventDraft> GetEventsByGameStarted()
        {
            var result = new List<EventDraft>();
            foreach (var eventName in _eventNames)
            {
                var eventDraft = GetEventById(eventName);
                if (eventDraft)
                {
                    // An event with several GameStarted triggers is added once per matching
                    // trigger, so the list can hold duplicates.
                    foreach (var triggerEvent in eventDraft.triggers)
                    {
                        if (triggerEvent.triggerType == EventsSystem.Triggers.TriggerType.GameStarted)
                        {
                            result.Add(eventDraft);
                        }
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// Collects drafts with a Day condition that CheckNumericValue accepts for dayNumber,
        /// ignoring every other condition in the same expression.
        /// </summary>
        public List<EventDraft> GetEventsByDay(int dayNumber)
        {
            var result = new List<EventDraft>();
            foreach (var eventName in _eventNames)
            {
                var eventDraft = GetEventById(eventName);
                if (eventDraft)
                {
                    foreach (var conditionsExpression in eventDraft.conditionsExpressions)
                    {
                        foreach (var condition in conditionsExpression.conditionsToMet)
                        {
                            if (condition.conditionType == EventsSystem.Conditions.ConditionType.Day)
                            {
                                if (EventDraft.CheckNumericValue(condition, dayNumber))
                                {
                                    // A draft is added once per matching Day condition across all
                                    // its expressions, so the result can hold duplicates.
                                    result.Add(eventDraft);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }
    }

}

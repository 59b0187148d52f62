/*
 * Holds an action draft together with the marker position result it goes with; both values are set
 * once, in the constructor.
 */
using EventsSystem.Actions;
using SpawnSystem;

namespace EventsSystem
{
    internal class HordeSpawnSettings
    {
        public ActionDraft ActionDraft { get; }
        public SpawnSystemController.MarkerPositionResult MarkerPositionResult { get; }

        public HordeSpawnSettings(ActionDraft actionDraft, SpawnSystemController.MarkerPositionResult markerPositionResult)
        {
            ActionDraft = actionDraft;
            MarkerPositionResult = markerPositionResult;
        }
    }
}

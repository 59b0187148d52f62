/*
 * Names each action an event can run, from unlocking buildings and spawning hordes to camera,
 * time, resource, marker and group control. StringEnumConverter makes JSON hold these values by
 * name, so the JSON form depends on the names, not on the numeric values. Renaming a value changes
 * its JSON text and no longer matches data written with the old name.
 */
using EventsSystem.Conditions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine.Serialization;

namespace EventsSystem.Actions
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ActionType
    {
        UnlockBuilding,
        UnlockMechanic,
        SpawnHorde,
        SelectBuildingType,
        AddResourceToMarker,
        AddMarker,
        RemoveMarker,
        AddObjective,
        StartEvent,
        StartMission,
        PauseGame,
        UnpauseAndUnlockToLastSpeed,
        EndEvent,
        StartTransmission,
        AddCivilians,
        PrepareToAdapt,
        UnpauseAndUnlockToNormalSpeed,
        StartTimerForAction,
        AddEventToPool,
        RemoveEventFromPool,
        RemoveTimer,
        UnlockContentId,
        LockContentId,
        PrepareToAdaptHq,
        PlayAudio,
        SetTimeSpeed,
        CompleteResearch,
        UnlockResearchType,
        AddSpaceLeftToScavenge,
        AddSpaceToScavenge,
        SetMarkerVisibility,
        FollowMarkerByCamera,
        ChangeAffiliation,
        ChangeFraction,
        GiveOrder,
        ClearOrders,
        CenterCameraOnObject,
        AddResources,
        RemoveResources,
        SaveGroupData,
        DestroyGroup,
        SetEventSlots,
        AddEventSlots,
        RemoveEventSlots,
        SetEventSlotsPerDay,
        RemoveActiveEvent,
        SetGroupState,
        AddHelpingId,
        ConsoleCommand
    }
}

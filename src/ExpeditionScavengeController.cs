/*
 * Counts scavenge updates from expedition tiles against a randomly drawn volume. Each time the
 * volume drops below zero, it draws a new volume and rolls the ScavengingOnExpedition events
 * through the trigger manager. It also saves the current volume and restores it, along with each
 * tile's fight, lair, horde, occupant and scavenge progress state, by matching saved tiles to the
 * grid's available tiles. Injection draws the first volume and subscribes to the static tile
 * event. Dispose must unsubscribe, because the static event keeps a reference to this instance.
 */
using System.Collections.Generic;
using System.Linq;
using EventsSystem;
using EventsSystem.Triggers;
using Expedition;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Serialization;
using Serialization.Data;
using Zenject;

public class ExpeditionScavengeController : SerializableType
{
    [Inject] private EventSystemConfig _eventSystemConfig = default;
    [Inject] private EventTriggerManager _eventTriggerManager = default;

    [Inject] public ExpeditionGridController ExpeditionGridController = default;

    [Inject] private SquadsController _squadsController = default;
    [Inject] private GroupsController _groupsController = default;

    /// <summary>
    /// Remaining scavenge updates before the next trigger roll. Each update subtracts 1.
    /// </summary>
    private float _volumeForScavengingOnExpeditionTrigger;
    public float VolumeForScavengingOnExpeditionTrigger => _volumeForScavengingOnExpeditionTrigger;
    
    [Inject]
    private void Inject()
    {
        DrawScavengeVolume();
        
        ExpeditionTilerTile.OnExpeditionTileScavengeUpdate += OnExpeditionTileScavengeUpdate;
    }

    public override void Dispose()
    {
        base.Dispose();

        ExpeditionTilerTile.OnExpeditionTileScavengeUpdate -= OnExpeditionTileScavengeUpdate;
    }

    /// <summary>
    /// The serializer reads this controller's state, and the result is attached to the save data
    /// passed in the signal.
    /// </summary>
    public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
    {
        var expeditionControllerSerialized = new ExpeditionControllerSerialized();
        expeditionControllerSerialized.Serialize(this);
        
        saveSignal.SaveData.ExpeditionControllerSerialized = expeditionControllerSerialized;
    }

    public override void Load()
    {
        var expeditionControllerSerialized = SaveHandler.SaveData.ExpeditionControllerSerialized;
        // With no saved data, the volume drawn during injection stays in place.
        if (expeditionControllerSerialized == null)
            return;
        
        // Restores the saved volume as it was rather than drawing a new one.
        SetRandomVolumeToInvokeTrigger(expeditionControllerSerialized.VolumeForScavengingOnExpeditionTrigger);

        if (expeditionControllerSerialized.ExpeditionTiles == null)
            return;
        
        // Only characters in squads and groups can be placed back into tiles. Other characters
        // named in the save are ignored.
        var allCharactersToInvolve = new List<Character>();
        allCharactersToInvolve.AddRange(_squadsController.Squads.SelectMany(x => x.Characters));
        allCharactersToInvolve.AddRange(_groupsController.Groups.SelectMany(x => x.Characters));

        // Saved tiles are matched to available tiles by coordinates. A saved tile with no
        // available counterpart is skipped, and the first match wins.
        foreach (var tileSerialized in expeditionControllerSerialized.ExpeditionTiles)
        {
            foreach (var availableExpeditionTile in ExpeditionGridController.AvailableExpeditionTiles)
            {
                if (tileSerialized.Coords.Equals(availableExpeditionTile.Coords))
                {
                    LoadExpeditionTile(availableExpeditionTile, tileSerialized, allCharactersToInvolve);
                    break;
                }
            }
        }
    }

    private void SetRandomVolumeToInvokeTrigger(float value)
    {
        _volumeForScavengingOnExpeditionTrigger = value;
        EventsSystemController.PrintLog($"Volume to run trigger - scavengingOnExpedition: {value}");
    }
    
    private void OnExpeditionTileScavengeUpdate(ExpeditionTilerTile expeditionTile)
    {
        // Example: with a volume of 2.5, updates leave 1.5, 0.5 and then -0.5, so the trigger
        // fires on the third update. Reaching exactly 0 does not fire it.
        _volumeForScavengingOnExpeditionTrigger -= 1f;
        if (_volumeForScavengingOnExpeditionTrigger < 0)
            InvokeTrigger(expeditionTile);
    }

    private void InvokeTrigger(ExpeditionTilerTile expeditionTile)
    {
        // The volume is redrawn before the events run, so the countdown restarts at once.
        DrawScavengeVolume();
        
        var triggerType = TriggerType.ScavengingOnExpedition;
        
        _eventTriggerManager.TryRunEventsWithTriggerChance(triggerType, expeditionTile, 
            _eventTriggerManager.GetEventsWithTriggerType(triggerType));
    }
    
    private void DrawScavengeVolume()
    {
        SetRandomVolumeToInvokeTrigger(UnityEngine.Random.Range(_eventSystemConfig.MinExpeditionScavengeToTriggerEvent, _eventSystemConfig.MaxExpeditionScavengeToTriggerEvent));
    }

    private void LoadExpeditionTile(ExpeditionTilerTile availableExpeditionTile, ExpeditionTileSerialized expeditionTileSerialized, List<Character> charactersToInvolve)
    {
        availableExpeditionTile.IsFightInside = expeditionTileSerialized.IsFightInside;
        availableExpeditionTile.MarkedAsLairCount = expeditionTileSerialized.MarkedAsLairCount;

        availableExpeditionTile.LastSpawnedHordeTime = expeditionTileSerialized.LastSpawnedHordeTime;

        foreach (var characterInfo in expeditionTileSerialized.CharactersInside)
        {
            foreach (var characterToInvolve in charactersToInvolve)
            {
                // Characters are matched by name. The first character with that name enters the
                // tile immediately.
                if (characterInfo.CharacterInfo.Name == characterToInvolve.Name)
                {
                    characterToInvolve.EnteredEnterableImmediately(availableExpeditionTile);
                    break;
                }
            }
        }
        
        // InitializeScavengeWork must run before ScavengeWork is read on the next line.
        if (expeditionTileSerialized.IsScavengingInitialized)
        { 
            availableExpeditionTile.InitializeScavengeWork(
                expeditionTileSerialized.ResourcesToFind);
            // The remaining space is the total space times the unscavenged fraction, for example
            // 200 * (1 - 0.25) = 150.
            availableExpeditionTile.ScavengeWork.SetLeftSpaceToScavenge(availableExpeditionTile.ScavengeWork.SpaceToScavenge * (1f - expeditionTileSerialized.ScavengedProgress01));
        }
    }
}

/*
 * Registers every save-aware controller and loader for the load signal. Zenject calls the [Inject]
 * method once all fields below are filled, so each dependency exists before it subscribes. The
 * order of the calls fixes the order in which the objects subscribe. The id provider and game
 * customization subscribe first. The orders loader and events loader subscribe near the end. The
 * orders loader reads the live Squads and Groups lists, so it subscribes after the squads and
 * groups controllers. The class stores no state of its own beyond the injected references.
 */
using Controllers;
using Controllers.CharacterLogic;
using Controllers.Weather;
using Gameplay.GameResources;
using Gameplay.Mood;
using Gameplay.Military;
using Gameplay.Rebuilding.Farmlands;
using Gameplay.Rebuilding.Gates;
using Gameplay.Rebuilding.Towers;
using Gameplay.Rebuilding.Walls;
using Gameplay.Research;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using Gameplay.Units.Spawning;
using GameCustomization;
using Serialization;
using Serialization.Data;
using Serialization.SaveLoaders;
using UnityEngine;
using Zenject;

public class DeserializationOrderHandler
{
    [Inject] private IdProvider _idProvider;
    [Inject] private BuildingsController _buildingsController;
    [Inject] private TowersController _towersController;
    [Inject] private GatesController _gatesController;
    [Inject] private SquadsController _squadsController;
    [Inject] private GroupsController _groupsController;
    [Inject] private WorkSerializer _workSerializer;
    [Inject] private ResourcesController _resourcesController;
    [Inject] private FarmlandsController _farmlandsController;
    [Inject] private EventsSavedLoader _eventsSavedLoader;
    [Inject] private GameCustomizeSerialization _gameCustomize;
    [Inject] private WallsController _wallsController;
    [Inject] private VehiclesController _vehiclesController;
    [Inject] private ResearchController _researchController;
    [Inject] private MoodController _moodController;
    [Inject] private OrdersLoader _ordersLoader;
    [Inject] private StancesLoader _stancesLoader;
    [Inject] private ExpeditionScavengeController _expeditionScavengeController;
    [Inject] private WeatherController _weatherController;
    [Inject] private MarkersLoader _markersLoader;
    [Inject] private SwarmSpawner _swarmSpawner;
    [Inject] private VirtualGroupsController _virtualGroupsController;
    [Inject] private StockroomsController _stockroomsController;
    [Inject] private MilitaryBackupController _militaryBackupController;
    [Inject] private RegatherableObjectsController _regatherableObjectsController;
    [Inject] private CitizensController _citizensController;

    /// <summary>
    /// Runs only after Zenject has injected every field above. Reordering these calls changes the
    /// order of load subscriptions. For example, moving the orders loader above the squads or
    /// groups controller would place its subscription before the groups it gives orders to.
    /// </summary>
    [Inject]
    private void Inject()
    {
        _idProvider.SubscribeLoadSignal();
        _gameCustomize.SubscribeLoadSignal();
        _resourcesController.SubscribeLoadSignal();
        _buildingsController.SubscribeLoadSignal();
        _towersController.SubscribeLoadSignal();
        _gatesController.SubscribeLoadSignal();
        _farmlandsController.SubscribeLoadSignal();
        _wallsController.SubscribeLoadSignal();
        _vehiclesController.SubscribeLoadSignal();
        _squadsController.SubscribeLoadSignal();
        _groupsController.SubscribeLoadSignal();
        _markersLoader.SubscribeLoadSignal();
        _stancesLoader.SubscribeLoadSignal();
        _researchController.SubscribeLoadSignal();
        _moodController.SubscribeLoadSignal();
        _workSerializer.SubscribeLoadSignal();
        _expeditionScavengeController.SubscribeLoadSignal();
        _weatherController.SubscribeLoadSignal();
        _virtualGroupsController.SubscribeLoadSignal();
        _swarmSpawner.SubscribeLoadSignal();
        _stockroomsController.SubscribeLoadSignal();
        _militaryBackupController.SubscribeLoadSignal();
        _regatherableObjectsController.SubscribeLoadSignal();
        _citizensController.SubscribeLoadSignal();
        _ordersLoader.SubscribeLoadSignal();
        _eventsSavedLoader.SubscribeLoadSignal();
    }
}

/*
 * Keeps the player's squads and their selection in step with game events, and turns player input
 * into orders for the selected squads. Squads enter through the GroupCreateSignal handler, which
 * subscribes to their selection, click, state, disband, replenish, empty and vehicle events.
 * RemoveSquad detaches those handlers and purges the squad from the selection and from the nine
 * quick-select slots. Each squad's SelectionHandler calls back into SquadSelected and
 * SquadUnselected, which keep _selectedSquads, the static count, the cursor and the info panel
 * consistent. The static counters and events are shared across instances and are reset in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.CharacterLogic;
using Expedition;
using Cameras;
using Gameplay.Buildings;
using Gameplay.ObjectsSearching;
using Gameplay.Units.Characters;
using Gameplay.Units.Cursors;
using Gameplay.Units.FoodConsuming;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Orders;
using Gameplay.Units.Player;
using Gameplay.Units.States;
using Gameplay.Vehicles;
using Gameplay.Signals;
using GameInput;
using GameInput.Interfaces;
using JetBrains.Annotations;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Utils.Extensions;
using ModestTree;
using Serialization;
using UI.InfoPanels;
using UnityEngine;
using Zenject;

namespace Gameplay.Units
{
    /// <summary>
    /// Tracks player squads (only groups of Fraction.Player), their selection, and nine numbered
    /// quick-select groups, and issues orders to the selected squads.
    /// </summary>
    public class SquadsController : SerializableType, IUpdatable, IHasLoopingList, IObjectsContainer
    {
        /// <summary>
        /// Squads in the order they were created; SelectNextSquad and the panel looping methods
        /// walk this order.
        /// </summary>
        private readonly List<Group> _allSquads = new List<Group>();
        /// <summary>
        /// Squads in the order they were selected; index 0 is the one the camera centers on and the
        /// radio squad.
        /// </summary>
        private readonly List<Group> _selectedSquads = new List<Group>();

        public const int MaxSquadCount = 4;
        /// <summary>
        /// Used by GetRandomNearPlaces: the retry limit per spot, and the minimum spacing in world
        /// units between spots.
        /// </summary>
        private const int MaxAttempts = 1000;
        private const float MinDistance = 4f;
        /// <summary>
        /// Number of quick-select slots; keys 1 to 9 map to _squadGroups indices 0 to 8.
        /// </summary>
        private const int MaxSquadsGroups = 9;

        /// <summary>
        /// Static, so it outlives the controller; Dispose sets it back to zero.
        /// </summary>
        static public int AllSquadCount { get; private set; }
        static public int SoldiersCount { get; private set; }
        /// <summary>
        /// Starts at SquadsConfig.BaseMinSquadsGroup in Inject, then rises and falls as buildings
        /// are added or removed.
        /// </summary>
        public int MaxSquadToCreateCount { get; private set; }

        public IReadOnlyList<Group> Squads => _allSquads;
        public IReadOnlyList<Group> SelectedSquads => _selectedSquads;
        public SearchType SearchType => SearchType.Squad;
        public Type ContainerObjectType => typeof(Group);
        public IReadOnlyList<ISearchableObject> Objects => _allSquads;

        public event Action<Group> OnUpdateSquad;
        public event Action<bool> OnSquadsGroup;

        private SignalBus _signalBus;
        private SquadCursor _squadCursor;
        private SquadsConfig _squadsConfig;

        public static Action<Group> OnNewSquadSpawned;
        public static Action<Group> OnSquadRemoved;
        public static Action<Group> OnSquadSelected;
        public Action<int> OnMaxSquadCountChange;
        public static int SelectedSquadsCount { get; private set; }

        /// <summary>
        /// Quick-select slots filled by SaveSquadsGroup; slot index is groupId - 1.
        /// </summary>
        private List<Group>[] _squadGroups;
        [Inject] private VehiclesController _vehiclesController;
        [Inject] private GroupBuilder _groupBuilder;
        [Inject] private CharactersConverter _charactersConverter;
        [Inject] private ExpeditionGridController _expeditionGridController;
        [Inject] private CitizensController _citizensController;
        private GameKeysController _gameKeysController;
        private SquadsCreator _squadsCreator;
        private const string SquadSelectedMessage = "Player Action - Squad Selected";
        /// <summary>
        /// Last soldier count that was broadcast, so CustomUpdate fires SoldiersAmountChangedSignal
        /// only when the count changes.
        /// </summary>
        private int _previousSoldierAmount;

        [Inject] public void Inject(SignalBus signalBus, SquadsConfig squadsConfig, 
            DialogueSystem.Runtime.Core.DialogueManager dialogueManager, 
            SquadsCreator squadsCreator, GameKeysController gameKeysController)
        {
            SelectedSquadsCount = 0;
            _signalBus = signalBus;
            _squadsConfig = squadsConfig;
            // Registers this controller with the dialogue manager so dialogue can call public
            // members such as ReturnAllToHq.
            dialogueManager.AddFunctionLibrary<SquadsController>(this);
            _signalBus.Subscribe<GroupCreateSignal>(OnGroupCreated);
            _squadGroups = new List<Group>[MaxSquadsGroups];
            _squadsCreator = squadsCreator;
            for (var i = 0; i < MaxSquadsGroups; i++)
            {
                _squadGroups[i] = new List<Group>();
            }
            _gameKeysController = gameKeysController;
            // Number-key events: invoking a group selects its slot, creating a group stores the
            // current selection in it.
            _gameKeysController.OnGroupInvoked += LoadSquadsGroup;
            _gameKeysController.OnGroupCreated += SaveSquadsGroup;
            _gameKeysController.OnNextSquadPressed += SelectNextSquad;
            _squadCursor = new SquadCursor(this);
            _signalBus.DeclareSignal<SoldiersAmountChangedSignal>();
            // The property starts at zero, so after Inject it equals the config's base value.
            MaxSquadToCreateCount += squadsConfig.BaseMinSquadsGroup;
        }

        /// <summary>
        /// Static events and counters would otherwise keep handlers and counts from this instance,
        /// so they are cleared here along with the key subscriptions.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            _gameKeysController.OnGroupInvoked -= LoadSquadsGroup;
            _gameKeysController.OnGroupCreated -= SaveSquadsGroup;
            _gameKeysController.OnNextSquadPressed -= SelectNextSquad;
            OnNewSquadSpawned = null;
            OnSquadRemoved = null;
            OnSquadSelected = null;
            AllSquadCount = 0;
            SoldiersCount = 0;
            SelectedSquadsCount = 0;
        }

        /// <summary>
        /// Replaces the slot's contents with a copy of the current selection; for example groupId 3
        /// overwrites slot 2. Ids above nine are ignored.
        /// </summary>
        private void SaveSquadsGroup(int groupId)
        {
            if (groupId > MaxSquadsGroups)
            {
                return;
            }
            
            _squadGroups[groupId - 1].Clear();
            for (var i = 0; i < _selectedSquads.Count; i++)
            {
                _squadGroups[groupId - 1].Add(_selectedSquads[i]);
            }
        }

        private void LoadSquadsGroup(int groupId)
        {
            if (groupId > MaxSquadsGroups)
            {
                return;
            }
            // An empty slot leaves the current selection untouched instead of clearing it.
            if (_squadGroups[groupId - 1].Count > 0)
            {
                ClearSelectedSquads();
                for (var i = 0; i < _squadGroups[groupId - 1].Count; i++)
                {
                    // Select raises OnSelected, which runs SquadSelected and adds the squad to
                    // _selectedSquads.
                    _squadGroups[groupId - 1][i].SelectionHandler.Select();
                }
            }
        }

        /// <summary>
        /// Cycles the selection through active squads, meaning those not in InactiveState, then
        /// centers the camera on the first selected squad.
        /// </summary>
        private void SelectNextSquad()
        {
            var count = 0;
            for (var i = 0; i < _allSquads.Count; i++)
            {
                if (!_allSquads[i].StateMachine.InState<InactiveState>())
                {
                    count++;
                }
            }

            // Nothing to cycle when no squad is active or every active squad is already selected.
            if (count == 0 || count == _selectedSquads.Count)
            {
                return;
            }
            var availableSquads = _allSquads.FindAll((x) => !x.StateMachine.InState<InactiveState>());
            if (_selectedSquads.Count == 0)
            {
                availableSquads[0].SelectionHandler.Select();
            }
            else if (_selectedSquads.Count == 1 && availableSquads.Count > 1)
            {
                // Wraps around: with active squads [A, B, C] and C selected, idx is 2, the last
                // index, so A is selected next; with A selected, B is.
                var idx = availableSquads.IndexOf(_selectedSquads[0]);
                _selectedSquads[0].SelectionHandler.Unselect();
                if (idx == availableSquads.Count - 1)
                {
                    availableSquads[0].SelectionHandler.Select();
                }
                else
                {
                    availableSquads[idx + 1].SelectionHandler.Select();
                }
            }
            else if (_selectedSquads.Count > 1 && availableSquads.Count > _selectedSquads.Count)
            {
                for (var i = 0; i < availableSquads.Count; i++)
                {
                    if (!_selectedSquads.Contains(availableSquads[i]))
                    {
                        // Runs backwards because each Unselect removes the squad from
                        // _selectedSquads.
                        for (var j = _selectedSquads.Count - 1; j >= 0; j--)
                        {
                            _selectedSquads[j].SelectionHandler.Unselect();
                        }
                        availableSquads[i].SelectionHandler.Select();
                        GameCamera.Active.CenterOnObjectWithCamZoom(_selectedSquads[0].transform, false);
                        return;
                    }
                }
            }
            GameCamera.Active.CenterOnObjectWithCamZoom(_selectedSquads[0].transform, false);
        }

        /// <summary>
        /// Linear scan sorted by distance; First throws if there are no squads, so callers need at
        /// least one.
        /// </summary>
        public Group GetNearestSquad(Vector3 pos)
        {
            return _allSquads.OrderBy(p => Vector3.Distance(p.Position, pos)).First();
        }

        private void OnGroupCreated(GroupCreateSignal groupCreateSignal)
        {
            // Only squads of Fraction.Player are tracked; groups of other fractions are ignored.
            if(groupCreateSignal.Group.Fraction != Fraction.Player)
                return;

            var squad = groupCreateSignal.Group;
            // The squad is tracked and counted before OnNewSquadSpawned fires, so listeners
            // already see it in Squads.
            _allSquads.Add(squad);
            AllSquadCount++;
            
            // RemoveSquad detaches these same handlers; a new subscription here needs a matching
            // removal there.
            squad.OnDisband += OnDisband;
            squad.OnReadyToReplenish += ReplenishSquad;
            squad.OnEmpty += RemoveSquad;
            squad.StateMachine.OnStateChange += OnSquadStateChange;

            squad.SelectionHandler.OnSelected += SquadSelected;
            squad.SelectionHandler.OnUnselected += SquadUnselected;

            squad.GroupMouseEventsHandler.OnClicked += OnSquadClicked;

            squad.OnCharacterRemoved += RemoveSoldier;

            squad.VehicleHandler.OnVehicleChanged += SquadChangedTransport;

            OnNewSquadSpawned?.Invoke(squad);
        }

        private void OnSquadStateChange()
        {
            _signalBus.Fire<SquadStateChangedSignal>();
        }

        /// <summary>
        /// Click rules: on a selected squad, Ctrl removes it from a multi-selection; otherwise the
        /// selection shrinks to this squad, or a single selected squad is unselected and its panel
        /// closed. On an unselected squad, without Ctrl or with nothing selected, everything is
        /// cleared first, and a squad ready for exchange raises OnClickedForExchange instead of
        /// being selected.
        /// </summary>
        public void OnSquadClicked(Group squad, ICursor cursor, bool b)
        {
            if(squad.SelectionHandler.Selected)
            {
                if(_selectedSquads.Count > 1)
                {
                    if (_gameKeysController.IsControlPressed)
                    {
                        squad.SelectionHandler.Unselect();
                        return;
                    }
                    
                    // Backwards because Unselect removes entries from _selectedSquads while
                    // looping.
                    for (var i = _selectedSquads.Count - 1; i >= 0; i--)
                    {
                        if (_selectedSquads[i] != squad)
                        {
                            _selectedSquads[i].SelectionHandler.Unselect();
                        }
                    }

                    if(squad.PlayerGroupStatusHandler.IsReadyForExchange)
                    {
                        squad.OnClickedForExchange?.Invoke(squad);
                    }
                }
                else
                {
                    squad.SelectionHandler.Unselect();
                    InfoPanelController.Instance.CloseCurrentPanel(InfoPanelType.squads);
                }
            } 
            else
            {
                // With Ctrl held and something already selected, the clicked squad is added to the
                // selection.
                if (_selectedSquads.Count == 0 || !_gameKeysController.IsControlPressed) 
                { 
                    _signalBus.Fire<ClearAllSelectedObjectsSignal>(); 
                     
                    if (squad.PlayerGroupStatusHandler.IsReadyForExchange) 
                    { 
                        squad.OnClickedForExchange?.Invoke(squad); 
                        return;
                    }    
                } 
                squad.SelectionHandler.Select();
            }
        }

        /// <summary>
        /// Reached through the squad's OnEmpty event or by direct calls; anything that is not a
        /// Group is ignored.
        /// </summary>
        public void RemoveSquad(IGroup g)
        {
            if(!(g is Group squad))
                return;
            
            squad.OnDisband -= OnDisband;
            squad.OnReadyToReplenish -= ReplenishSquad;
            squad.OnEmpty -= RemoveSquad;
            squad.StateMachine.OnStateChange -= OnSquadStateChange;

            squad.SelectionHandler.OnSelected -= SquadSelected;
            squad.SelectionHandler.OnUnselected -= SquadUnselected;

            squad.GroupMouseEventsHandler.OnClicked -= OnSquadClicked;

            squad.OnCharacterAdded -= AddSoldier;
            squad.OnCharacterRemoved -= RemoveSoldier;
            squad.VehicleHandler.OnVehicleChanged -= SquadChangedTransport;
            _allSquads.Remove(squad);
            AllSquadCount--;
            // Called even if the squad was not selected; removing an absent item from the list
            // does nothing.
            SquadUnselected(squad);

            for (var i = 0; i < _squadGroups.Length; i++)
            {
                // Backwards per slot so each match can be removed without skipping entries.
                for (var j = _squadGroups[i].Count - 1; j >= 0; j--)
                {
                    if (_squadGroups[i][j] == squad)
                    {
                        _squadGroups[i].Remove(squad);
                    }
                }
            }
            OnSquadRemoved?.Invoke(squad);
        }

        /// <summary>
        /// A single selection without Ctrl shows that squad's info panel; a multi-selection hides
        /// all panels and raises OnSquadsGroup(true).
        /// </summary>
        private void SquadSelected(Group group)
        {
            AddSquadToSelected(group);
            if(!CursorsManager.IsCursorSelected(_squadCursor))
            {
                CursorsManager.SelectCursor(_squadCursor);
            }
            if(_selectedSquads.Count == 1 && !_gameKeysController.IsControlPressed)
            {
                ShowSquadInfoPanel(group);
            } 
            else
            {
                InfoPanelController.Instance.HideAllPanels();
                OnSquadsGroup?.Invoke(true);
            }
            OnSquadSelected?.Invoke(group);
            Debug.Log(SquadSelectedMessage);
        }
        
        private void SquadUnselected(Group group)
        {
            // Going from two selected squads to one switches back to the single-squad panel for
            // the remaining squad and raises OnSquadsGroup(false).
            if(_selectedSquads.Count == 2)
            {
                RemoveSquadFromSelected(group);
                ShowSquadInfoPanel(_selectedSquads[0]);
                OnSquadsGroup?.Invoke(false);
            }
            else
            {
                RemoveSquadFromSelected(group);
            }
            // With nothing selected, the squad cursor gives way to the default cursor.
            if(_selectedSquads.Count == 0)
            {
                CursorsManager.SelectDefaultCursor();
            }
        }

        private void AddSquadToSelected(Group group)
        {
            _selectedSquads.Add(group);
            SelectedSquadsCount = _selectedSquads.Count;
        }

        private void RemoveSquadFromSelected(Group group)
        {
            _selectedSquads.Remove(group);
            SelectedSquadsCount = _selectedSquads.Count;
            if(SelectedSquadsCount < 0)
                Debug.LogError("Negative number of selected squads!");
        }

        public void SetSquadCursor(bool closeCurrentInfoPanel = true)
        {
            if (!CursorsManager.IsCursorSelected(_squadCursor))
            {
                CursorsManager.SelectCursor(_squadCursor, closeCurrentInfoPanel);
            }
        }

        /// <summary>
        /// Replenishes only when the squad's Enterable is a Building, using that building's workers
        /// and resources.
        /// </summary>
        private void ReplenishSquad(Group squad)
        {
            if (squad.Enterable is Building b)
                _squadsCreator.ReplenishGroup(squad, b);
        }

        /// <summary>
        /// Walks forward through _allSquads, relying on GetLooped to wrap the index, and returns
        /// the first squad not in InactiveState. The loop ends after reaching the starting squad,
        /// so the result is the starting squad itself if it is the only active one, and null if all
        /// are inactive.
        /// </summary>
        public IClickable GetNextElement(IClickable currentElement)
        {
            if (!(currentElement is ClickableMonoBehaviour clickableMonoBehaviour))
                return null;

            var localSquad = clickableMonoBehaviour.GetComponentInParent<Group>();
            var curIdx = _allSquads.IndexOf(localSquad);
            if (curIdx < 0 || _allSquads.Count <= 1)
                return null;

            Group nextSquad;
            do
            {
                curIdx++;
                nextSquad = _allSquads.GetLooped(curIdx);

                if (!nextSquad.StateMachine.InState<InactiveState>())
                    return nextSquad.Clickable;

            } while (localSquad != nextSquad);

            return null;
        }

        /// <summary>
        /// Mirror of GetNextElement that walks backwards with the same wrap and stop rules.
        /// </summary>
        public IClickable GetPreviousElement(IClickable currentElement)
        {
            if (!(currentElement is ClickableMonoBehaviour clickableMonoBehaviour))
                return null;

            var localSquad = clickableMonoBehaviour.GetComponentInParent<Group>();
            var curIdx = _allSquads.IndexOf(localSquad);
            if (curIdx < 0 || _allSquads.Count <= 1)
                return null;

            Group nextSquad;
            do
            {
                curIdx--;
                nextSquad = _allSquads.GetLooped(curIdx);

                if (!nextSquad.StateMachine.InState<InactiveState>())
                    return nextSquad.Clickable;

            } while(localSquad != nextSquad);

            return null;
        }

        public void CustomUpdate()
        {
            // Backwards so a squad that leaves _allSquads during its own update does not shift the
            // squads still to be visited.
            for (var i = _allSquads.Count - 1; i >= 0; i--)
            {
                var squad = _allSquads[i];
                squad.CustomUpdate();
                OnUpdateSquad?.Invoke(squad);
            }
            if(_previousSoldierAmount != SoldiersCount)
            {
                _previousSoldierAmount = SoldiersCount;
                _signalBus.Fire(new SoldiersAmountChangedSignal(SoldiersCount));
            }
        }

        public Group GetSquadByIdx(int index)
        {
            return _allSquads[index];
        }
        
        public Group GetSelectedSquad(int index)
        {
            return _selectedSquads[index];
        }
        
        /// <summary>
        /// Prefers the first selected squad, then the first squad overall; null only when there are
        /// no squads.
        /// </summary>
        [CanBeNull]
        public Group GetRadioSquad()
        {
            if (_selectedSquads.Count > 0)
            {
                return _selectedSquads[0];
            }
            if (_allSquads.Count > 0)
            {
                return _allSquads[0];
            }

            return null;
        }

        internal void MoveSelected()
        {
            var targetPoint = GameCamera.Active.GetMousePositionInWorldSpace();
            MoveSelectedTo(targetPoint);
        }

        /// <summary>
        /// Every selected squad except the target is ordered to follow it, so a squad is never told
        /// to follow itself.
        /// </summary>
        public void FollowWithSelected(Group groupToFollow)
        {
            if(_selectedSquads.Count <= 0)
            {
                return;
            }
            for (var i = _selectedSquads.Count - 1; i >= 0; i--)
            {
                var squad = _selectedSquads[i];
                if (squad == groupToFollow)
                {
                    continue;
                }
                squad.OrdersHandlers.GiveOrder(new FollowOrder(groupToFollow));
            }
        }

        public void MoveSelectedTo(Vector3 target)
        {
            // Outside the map bounds, squads can only be sent while the expedition view is active;
            // otherwise each selected squad answers negatively and no order is given.
            var targetInsideMap = MapEssentials.Map.Bound.Contains(target.ToVector2XZ());
            if (!targetInsideMap && !ExpeditionView.Active)
            {
                for (var i = _selectedSquads.Count - 1; i >= 0; i--)
                {
                    _selectedSquads[i].Radio.SayNegative();
                }
                return;
            }

            // Whether Alt is held is passed as MoveOrder's second argument.
            var issueMoveOrderToggle = _gameKeysController.IsAltPressed;
            if (_selectedSquads.Count > 1)
            {
                // Each selected squad gets its own spot around the target, matched by index, so a
                // group does not stack on one point.
                var randomPlaces = GetRandomNearPlaces(target, _selectedSquads.Count);
                for (var i = _selectedSquads.Count - 1; i >= 0; i--)
                {
                    var squad = _selectedSquads[i];
                    if (targetInsideMap)
                    {
                        squad.OrdersHandlers.GiveOrder(new MoveOrder(randomPlaces[i], issueMoveOrderToggle));
                    }
                }
            }
            else if(targetInsideMap && !_selectedSquads.IsEmpty())
            {
                _selectedSquads[0].OrdersHandlers.GiveOrder(new MoveOrder(target, issueMoveOrderToggle));
            }
        }

        /// <summary>
        /// Picks placesNum points around origin that are at least MinDistance apart. Each point is
        /// drawn inside a circle of radius placesNum * 1.5, and a point drawn after MaxAttempts
        /// tries is kept even if it is too close.
        /// </summary>
        private List<Vector3> GetRandomNearPlaces(Vector3 origin, int placesNum)
        {
            var places = new List<Vector3>();
            for (var i = 0; i < placesNum; i++)
            {
                var success = false;
                var count = 0;
                var cPlace = origin;
                while (!success && count < MaxAttempts)
                {
                    count++;
                    // Example: three squads draw points within a radius of 4.5 around origin, at
                    // the same height as origin.
                    var randomPlace2d = new Vector2(origin.x, origin.z) + UnityEngine.Random.insideUnitCircle * (placesNum * 1.5f);
                    cPlace = new Vector3(randomPlace2d.x, origin.y, randomPlace2d.y); 
                    success = true;
                    for (var j = 0; j < places.Count; j++)
                    {
                        if (Vector3.Distance(cPlace, places[j]) < MinDistance)
                            success = false;
                    }
                }
                places.Add(cPlace);
            }
            return places;
        }

        public void MoveSelected(Building building)
        {
            for (var i = _selectedSquads.Count - 1; i >= 0; i--)
            {
                var squad = _selectedSquads[i];
                squad.OrdersHandlers.GiveOrder(new MoveToBuildingOrder(building, false));
            }
        }

        public void MoveSelected(ExpeditionTilerTile tile)
        {
            for (var i = _selectedSquads.Count - 1; i >= 0; i--)
            {
                var squad = _selectedSquads[i];
                squad.OrdersHandlers.GiveOrder(new MoveToExpeditionTileOrder(tile, false));
            }
        }

        public void MoveToExpeditionTile(GoogleGeoTileCoordinate coords)
        {
            foreach (var exTile in _expeditionGridController.AvailableExpeditionTiles)
            {
                if(exTile.Coords.Equals(coords))
                {
                    MoveSelected(exTile);
                    break;
                }
            }
        }

        /// <summary>
        /// Backwards because each Unselect removes the squad from _selectedSquads through
        /// SquadUnselected.
        /// </summary>
        public void ClearSelectedSquads()
        {
            for (var i = _selectedSquads.Count - 1; i >= 0; i--)
            {
                var squad = _selectedSquads[i];
                squad.SelectionHandler.Unselect();
            }
        }
        
        private SpecificPanelInfo SelectSquadInfoPanelTemplate(Group squad, bool isFirst = true)
        {
            return InfoPanelController.Instance.ShowInfoPanelType(InfoPanelType.squads, null, null, isFirst);
        }
        
        /// <summary>
        /// Returns quietly when the controller shows no panel; otherwise fills the name, squad and
        /// vehicle data and enables stepping to neighbouring squads through this controller.
        /// </summary>
        public void ShowSquadInfoPanel(Group group, bool isFirst = true)
        {
            var panel = SelectSquadInfoPanelTemplate(group, isFirst); 
            if (panel == null)
            {
                return;
            }
            panel.FillName(group.GroupName, group.SetGroupName);
            (panel as SquadPanelInfo).SetSquad(group, _vehiclesController.GetVehiclesInfo());
            panel.SetPanelLooping(this, group.Clickable);
        }

        public void SetClickableToVisitBySquads(ClickableMonoBehaviour clickable)
        {
            for (int i = _selectedSquads.Count - 1; i >= 0; i--)
            {
                _selectedSquads[i].OrdersHandlers.GiveOrder(new MoveToClickableOrder(clickable));
            }
        }

        public void OnDisband(Group squad)
        {
            // Updates the controller's selection list directly before the characters are converted
            // back to workers.
            if (_selectedSquads.Contains(squad))
            {
                SquadUnselected(squad);
            }

            //Reverse due to char list shrinking
            for (int i = squad.Characters.Count - 1; i >= 0; i--)
            {
                var ch = squad.Characters[i];
                _charactersConverter.ConvertToWorker(ch); 
            }
        }

        [UsedImplicitly]
        public bool ReturnAllToHq()
        {
            // Returns false when there is no main headquarter; otherwise orders every squad not
            // already inside it to go there and returns true.
            var headquarters = BuildingsController.MainHeadquarter;
            if (headquarters == null)
            {
                return false;
            }
            foreach (var squad in _allSquads)
            {
                if (headquarters && squad.GetOccupiedBuilding() != headquarters)
                {
                    squad.OrdersHandlers.GiveOrder(new MoveToBuildingOrder(BuildingsController.MainHeadquarter, false), true);
                }
            }
            return true;
        }
        
        /// <summary>
        /// RemoveSoldier and AddSoldier keep the static SoldiersCount that CustomUpdate broadcasts
        /// when it changes.
        /// </summary>
        private void RemoveSoldier(Character character)
        {
            SoldiersCount--;
        }
        public void AddSoldier(Character character)
        {
            SoldiersCount++;
            _citizensController.AddCitizen(character);
        }
        
        /// <summary>
        /// Each squad's FoodConsumer takes the same consumption data.
        /// </summary>
        public void ConsumeFood(FoodConsumingData foodConsumingData)
        {
            for (int i = _allSquads.Count - 1; i >= 0; i--)
            {
                var squad = _allSquads[i];
                squad.FoodConsumer.ConsumeFood(foodConsumingData);
            }
        }

        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            SquadsControllerSerialized data = new SquadsControllerSerialized();
            data.Serialize(this);
            saveSignal.SaveData.SquadsControllerSerialized = data;
        }
        
        /// <summary>
        /// Rebuilds every saved squad through GroupBuilder with the configured draft, then selects
        /// those that were saved as selected.
        /// </summary>
        public override void Load()
        {
            foreach (var groupSerializedInfo in SaveHandler.SaveData.SquadsControllerSerialized.SquadsInfo)
            {
                var group = _groupBuilder.LoadGroup(groupSerializedInfo, _squadsConfig.GroupDraft);
                if(groupSerializedInfo.Selected)
                    group.SelectionHandler.Select(false);
            }
        }

        public void IncreaseMaxSquadsCount(Building building)
        {
            MaxSquadToCreateCount += GetSquadCreationCount(building);
            OnMaxSquadCountChange?.Invoke(MaxSquadToCreateCount);
        }
        
        /// <summary>
        /// Never drops below SquadsConfig.BaseMinSquadsGroup, even if more is removed than was
        /// added.
        /// </summary>
        public void DecreaseMaxSquadCount(Building building)
        {
            MaxSquadToCreateCount -= GetSquadCreationCount(building);
            MaxSquadToCreateCount = Mathf.Max(_squadsConfig.BaseMinSquadsGroup, MaxSquadToCreateCount);
            OnMaxSquadCountChange?.Invoke(MaxSquadToCreateCount);
        }

        /// <summary>
        /// Rounds up volume / 100 * partial value * squads per 100; for example volume 250, partial
        /// value 0.5 and 2 per 100 give 2.5, which becomes 3.
        /// </summary>
        private int GetSquadCreationCount(Building building)
        {
            return Mathf.CeilToInt(building.Volume * 0.01f 
                                                   * building.PartialBuildingHandler.CurrentPartialValue
                                                   * building.Draft.MaximumSquadsAmountPer100M);
        }

        /// <summary>
        /// With exactly one squad selected and a panel open, looping is reattached to that squad's
        /// Clickable after its vehicle changes.
        /// </summary>
        private void SquadChangedTransport(Vehicle vehicle)
        {
            if(_selectedSquads.Count == 1 && InfoPanelController.Instance.CurrentDisplayedPanel != null)
            {
                InfoPanelController.Instance.CurrentDisplayedPanel.SetPanelLooping(this, _selectedSquads[0].Clickable);
            }
        }

        /// <summary>
        /// Counts characters only in squads that are not in InactiveState.
        /// </summary>
        public int GetActiveSoldiersCount()
        {
            var count = 0;
            foreach (var squad in _allSquads)
            {
                if (!squad.StateMachine.InState<InactiveState>())
                {
                    count += squad.Characters.Count;
                }
            }
            return count;
        }

        /// <summary>
        /// Appends to the buffer without clearing it; a building detected by two squads is added
        /// twice.
        /// </summary>
        public void GetBuildingsInSquadsRange(List<ISearchableObject> buffer)
        {
            for (var i = 0; i < Squads.Count; i++)
            {
                var squad = Squads[i];
                for (var j = 0; j < squad.CollisionDetector.Buildings.Count; j++)
                {
                    var building = squad.CollisionDetector.Buildings[j];
                    buffer.Add(building);
                }
            }
        }
        
        /// <summary>
        /// Same appending rule as GetBuildingsInSquadsRange, for all detectable objects of each
        /// squad.
        /// </summary>
        public void GetDetectableObjectsInSquadsRange(List<ISearchableObject> buffer)
        {
            for (var i = 0; i < Squads.Count; i++)
            {
                var squad = Squads[i];
                buffer.AddRange(squad.CollisionDetector.DetectableObjects);
            }
        }
    }
}

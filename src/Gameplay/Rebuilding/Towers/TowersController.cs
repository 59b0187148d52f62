/*
 * Owns the list of placed towers and their creation, cycling, saving and loading. A tower is
 * created when the placement cursor needs one: the factory builds it, it is initialized from its
 * draft, registered with the Notificator and hooked for placement and destruction. Placing adds it
 * to the list and starts construction. Destruction unregisters it and removes it from the list,
 * and the radio reports it lost when hordes destroyed it. Load rebuilds towers from save data by
 * saved state, and GetNextTower and GetPreviousTower cycle between towers with the same draft id.
 */
using System;
using System.Collections.Generic;
using GameInput;
using Gameplay.GameResources;
using Gameplay.Notifications;
using Gameplay.ObjectsSearching;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units;
using JetBrains.Annotations;
using ScriptableObjectScripts;
using ScriptableObjectScripts.Radio;
using Serialization;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Towers
{
    [UsedImplicitly]
    public class TowersController : SerializableType, IObjectsContainer
    {
        private Controllers.StockroomsController _stockroomController;

        private readonly Notificator _notificator;
        private readonly Tower.Factory _factory;
        private readonly WorkersRadio _workersRadio;
        private readonly Controllers.InputTipsController _inputTipsController;
        private readonly PlaceableObjectRotator _placeableObjectRotator;
        private readonly SignalBus _signalBus;
        /// <summary>
        /// Remembered so PrepareTowerCursor can detach the previous call's deselect handlers before
        /// adding new ones.
        /// </summary>
        private Action _cursorDeselectedHandler;
        private Action _hideTowerCursorTipHandler;

        public IReadOnlyList<Tower> Towers => _towers;

        public SearchType SearchType => SearchType.Tower;
        public Type ContainerObjectType => typeof(Tower);

        public IReadOnlyList<ISearchableObject> Objects => Towers;

        public readonly PlaceObjectsCursor TowerCursor = new PlaceObjectsCursor();
        /// <summary>
        /// Holds placed towers only; a tower under the cursor joins on its OnPlaced event.
        /// </summary>
        private readonly List<Tower> _towers = new List<Tower>();

        public TowersController(Notificator notificator, Tower.Factory factory, WorkersRadio workersRadio,
            Controllers.InputTipsController inputTipsController, PlaceableObjectRotator placeableObjectRotator,
            SignalBus signalBus)
        {
            _notificator = notificator;
            _factory = factory;
            _workersRadio = workersRadio;
            _inputTipsController = inputTipsController;
            _placeableObjectRotator = placeableObjectRotator;
            _signalBus = signalBus;
        }

        public Tower GetNextTower(Tower currentTower)
        {
            // Searches forward from the current tower, then wraps from the start. The current
            // tower matches its own id, so the wrap returns it when no other tower shares the id.
            // With [A1, B1, A2] and A2 current, the forward pass finds nothing and the wrap
            // returns A1. A tower not in the list is returned unchanged.
            int index = _towers.IndexOf(currentTower);

            if (index < 0)
            {
                return currentTower;
            }

            for (int i = index + 1; i < _towers.Count; i++)
            {
                if (currentTower.Draft.Id.Equals(_towers[i].Draft.Id))
                {
                    return _towers[i];
                }
            }

            for (int i = 0; i <= index; i++)
            {
                if (currentTower.Draft.Id.Equals(_towers[i].Draft.Id))
                {
                    return _towers[i];
                }
            }

            return currentTower;
        }

        public Tower GetPreviousTower(Tower currentTower)
        {
            // Mirror of GetNextTower: searches backward from the current tower, then wraps from
            // the end down to it. With [A1, B1, A2] and A1 current, the wrap returns A2.
            int index = _towers.IndexOf(currentTower);

            if (index < 0)
            {
                return currentTower;
            }

            for (int i = index - 1; i >= 0; i--)
            {
                if (currentTower.Draft.Id.Equals(_towers[i].Draft.Id))
                {
                    return _towers[i];
                }
            }

            for (int i = _towers.Count - 1; i >= index; i--)
            {
                if (currentTower.Draft.Id.Equals(_towers[i].Draft.Id))
                {
                    return _towers[i];
                }
            }

            return currentTower;
        }

        public void PrepareTowerCursor(PlaceableObjectDraft placeableObjectDraft, Action OnCursorDeselected)
        {
            // Clears any selection, then re-initializes the cursor with a creator bound to this
            // draft on every call, even when the cursor is already selected.
            _signalBus.Fire<Units.Player.ClearAllSelectedObjectsSignal>();
            TowerCursor.Init(() => CreateTower(placeableObjectDraft), placeableObjectDraft, _placeableObjectRotator);

            // Deselect handlers and the tip are added only when the cursor is not already
            // selected, and the previous call's handlers are removed first, so repeated calls do
            // not stack handlers.
            if (!CursorsManager.IsCursorSelected(TowerCursor))
            {
                TowerCursor.OnDeselect -= _cursorDeselectedHandler;
                TowerCursor.OnDeselect -= _hideTowerCursorTipHandler;
                _cursorDeselectedHandler = OnCursorDeselected;
                _hideTowerCursorTipHandler = () =>
                    _inputTipsController.HideInputTip(ScriptableObjectScripts.InputTips.InputTipDataId.TowerCursorTip);
                TowerCursor.OnDeselect += _cursorDeselectedHandler;
                TowerCursor.OnDeselect += _hideTowerCursorTipHandler;
                _inputTipsController.ShowInputTip(ScriptableObjectScripts.InputTips.InputTipDataId.TowerCursorTip);
                CursorsManager.SelectCursor(TowerCursor);
            }
        }

        private Tower CreateTower(PlaceableObjectDraft placeableObjectDraft)
        {
            var tower = _factory.Create(placeableObjectDraft.Prefab);
            tower.Initialize(placeableObjectDraft);
            // Registration happens at creation, before placement, so a tower still on the cursor
            // is already a notification source.
            _notificator.AddSource(tower);
            tower.OnStructureDestroyed += OnTowerDestroyed;
            tower.OnPlaced += OnTowerPlaced;

            return tower;
        }

        private void OnTowerPlaced(Structure structure)
        {
            var tower = structure as Tower;

            _towers.Add(tower);
            // The handler detaches itself, so a tower joins the list and starts constructing only
            // on its first placement.
            tower.StateMachine.ChangeTo(StructureStateType.Constructing);

            tower.OnPlaced -= OnTowerPlaced;
        }

        private void OnTowerDestroyed(Structure structure, DestroyReason destroyReason)
        {
            // Only destruction by hordes is announced on the radio; other reasons remove the tower
            // without an announcement.
            if (destroyReason == DestroyReason.DestroyByHordes)
            {
                _workersRadio.SayBuildingLost(structure);
            }

            _notificator.RemoveSource(structure);
            var tower = structure as Tower;
            _towers.Remove(tower);
        }

        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            var towerControllerSerialized = new TowersControllerSerialized();
            towerControllerSerialized.Serialize(this);
            saveSignal.SaveData.TowersControllerSerialized = towerControllerSerialized;
        }

        public override void Load()
        {
            // Each saved tower is rebuilt by a path chosen from its saved state. None, Empty,
            // Abandoned, Placing, Demolishing and Rubble spawn nothing, and a value outside the
            // enum throws.
            foreach (var serializedTower in SaveHandler.SaveData.TowersControllerSerialized.Towers)
            {
                PlaceableObjectDraft placeableObjDraft =
                    Data.Building.BuildingsDatas.Instance.GetPlaceableObjectDraftById(serializedTower.PlaceableDraftId);
                PlaceableStructure spawnedPlaceable = null;

                switch (serializedTower.StructureStateType)
                {
                    case StructureStateType.Constructing:
                        spawnedPlaceable = SpawnTower(placeableObjDraft, serializedTower);
                        break;
                    case StructureStateType.Completed:
                        spawnedPlaceable = SpawnCompletedTower(placeableObjDraft, serializedTower);
                        break;
                    case StructureStateType.Ruined:
                        spawnedPlaceable = SpawnRuinedTower(placeableObjDraft, serializedTower);
                        break;
                    case StructureStateType.Repairing:
                        spawnedPlaceable = SpawnTowerReadyForRepair(placeableObjDraft, serializedTower);
                        break;
                    case StructureStateType.Deconstructing:
                        // A tower saved mid-deconstruction is loaded as a completed tower.
                        spawnedPlaceable = SpawnCompletedTower(placeableObjDraft, serializedTower);
                        break;
                    case StructureStateType.None:
                    case StructureStateType.Empty:
                    case StructureStateType.Abandoned:
                    case StructureStateType.Placing:
                    case StructureStateType.Demolishing:
                    case StructureStateType.Rubble:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Saved placeable data is applied only when something was spawned, and after the
                // state-specific setup.
                if (spawnedPlaceable)
                {
                    spawnedPlaceable.LoadPlaceable(serializedTower);
                }
            }
        }

        private Tower SpawnCompletedTower(PlaceableObjectDraft placeableObjDraft,
            SerializedDefensibleStructure serializedTower)
        {
            var tower = SpawnTower(placeableObjDraft, serializedTower);
            // The tower is finished instantly, then the defence module's attack timer is restored
            // from the save.
            tower.BuildImmediately();
            tower.DefenceModule.StructureAttackPerformer.SetTimer(serializedTower.AttackTimer);
            return tower;
        }

        private Tower SpawnTowerReadyForRepair(PlaceableObjectDraft placeableObjDraft,
            SerializedDefensibleStructure serializedTower)
        {
            var tower = SpawnTower(placeableObjDraft, serializedTower);
            tower.BuildImmediately();
            tower.DefenceModule.StructureAttackPerformer.SetTimer(serializedTower.AttackTimer);
            // A repair that started from the Ruined state switches the built tower back to Ruined.
            // Any other previous state leaves the tower as built.
            if (serializedTower.PreviousStructureStateType == StructureStateType.Ruined)
            {
                tower.StateMachine.ChangeTo(StructureStateType.Ruined, true);
            }

            return tower;
        }

        private Tower SpawnRuinedTower(PlaceableObjectDraft placeableObjDraft,
            SerializedDefensibleStructure serializedTower)
        {
            var tower = SpawnTower(placeableObjDraft, serializedTower);
            // A ruined tower is first built fully, then switched to Ruined.
            tower.BuildImmediately();
            tower.DefenceModule.StructureAttackPerformer.SetTimer(serializedTower.AttackTimer);
            tower.StateMachine.ChangeTo(StructureStateType.Ruined, true);
            return tower;
        }

        private Tower SpawnTower(PlaceableObjectDraft placeableObjDraft,
            SerializedPlaceableStructure serializedPlaceableStructure)
        {
            // Every load path starts with CreateTower, so loaded towers get the same Notificator
            // registration and event hooks as new ones.
            var tower = CreateTower(placeableObjDraft);
            tower.PlaceBeforeLoad(serializedPlaceableStructure);
            return tower;
        }

        public Tower GetById(string id)
        {
            // Returns null when no listed tower has the id.
            return _towers.Find(x => x.Id == id);
        }
    }
}

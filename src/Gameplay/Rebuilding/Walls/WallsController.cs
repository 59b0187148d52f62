/*
 * Tracks the walls placed on the map, prepares the wall-drawing cursor, steps through walls of the
 * same kind, and saves and rebuilds walls. It learns of each wall from the factory's OnWallCreated
 * but adds the wall to the list only once that wall raises OnPlaced. It drops a wall when its
 * structure is destroyed, unless the wall is ruined. Loading spawns each saved wall through the
 * same factory, brings it to its saved state, and then hands the saved data to the wall.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Gameplay.ObjectsSearching;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units.Player;
using ScriptableObjectScripts.InputTips;
using Serialization;
using GameInput;
using Data.Building;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Walls
{
    public class WallsController : SerializableType, IObjectsContainer
    {
        public IReadOnlyList<Wall> Walls => _walls;
        
        [Inject]
        public WallCursor WallCursor { get; }
      
        public SearchType SearchType => SearchType.Wall;
        public Type ContainerObjectType => typeof(Wall);
        public IReadOnlyList<ISearchableObject> Objects => _walls;

        /// <summary>
        /// Placed walls in placement order; GetNextWall and GetPreviousWall step through them in
        /// this order.
        /// </summary>
        private readonly List<Wall> _walls;
        private readonly InputTipsController _inputTipsController;
        private readonly SignalBus _signalBus;

        private readonly WallFactory _wallFactory;

        private Action _cursorDeselectedHandler;
        private Action _hideWallCursorTipHandler;

        [Inject]
        public WallsController(WallFactory factory, InputTipsController inputTipsController, SignalBus signalBus)
        {
            _walls = new List<Wall>();
            _inputTipsController = inputTipsController;
            _signalBus = signalBus;
            _wallFactory = factory;
            _wallFactory.OnWallCreated += HandleWallCreation;
        }

        public override void Dispose()
        {
            base.Dispose();
            
            _wallFactory.OnWallCreated -= HandleWallCreation;
        }

        private void HandleWallCreation(Wall wall)
        {
            wall.OnPlaced += OnPlaced;
        }

        private void OnPlaced(Wall wall)
        {
            // Unity's bool conversion is false for a destroyed wall, so such a wall is neither
            // unsubscribed nor added.
            if (wall)
            {
                // Unsubscribing first means each subscription adds the wall at most once, even if
                // OnPlaced fires again.
                wall.OnPlaced -= OnPlaced;
                AddWall(wall);
            }
        }

        private void AddWall(Wall wall)
        {
            wall.OnStructureDestroyed += RemoveWall;
            _walls.Add(wall);
        }

        private void RemoveWall(Structure wall, DestroyReason destroyReason)
        {
            // A ruined wall stays in the list and keeps this subscription, so it can still be
            // stepped to.
            if (wall.IsRuined)
                return;
            
            wall.OnStructureDestroyed -= RemoveWall;
            _walls.Remove((Wall) wall);
        }
        
        public void PrepareWallCursor(PlaceableObjectDraft placeableObjectDraft, Action OnCursorDeselected)
        {
            // Clears any current selection before switching into wall drawing.
            _signalBus.Fire(new ClearAllSelectedObjectsSignal());
            
            // Handlers from the previous call are removed before the new ones are added.
            WallCursor.OnDeselect -= _cursorDeselectedHandler;
            WallCursor.OnDeselect -= _hideWallCursorTipHandler;
            _cursorDeselectedHandler = OnCursorDeselected;
            // The lambda is kept in a field because a freshly created lambda would not match the
            // one subscribed earlier.
            _hideWallCursorTipHandler =
                () => _inputTipsController.HideInputTip(InputTipDataId.WallCursorTip);
            WallCursor.OnDeselect += _cursorDeselectedHandler;
            WallCursor.OnDeselect += _hideWallCursorTipHandler;

            // Reset and Init run on every call, while the tip is shown and the cursor selected
            // only if the cursor manager does not already report the wall cursor as current.
            WallCursor.Reset();
            WallCursor.Init(placeableObjectDraft);

            if (CursorsManager.CurrentCursor != WallCursor)
            {
                _inputTipsController.ShowInputTip(InputTipDataId.WallCursorTip);
                CursorsManager.SelectCursor(WallCursor);
            }
        }

        public Wall GetNextWall(Wall currentWall)
        {
            // Example: with walls [A, B, C] where A and C share a draft id and C is current, the
            // forward scan finds nothing and the wrap scan from index 0 returns A. A wall with no
            // match returns itself when the wrap reaches its own index, and a wall not in the list
            // is returned unchanged.
            var currWallIndex = _walls.IndexOf(currentWall);

            if (currWallIndex < 0)
                return currentWall;

            for (var i = currWallIndex + 1; i < _walls.Count; i++)
            {
                if (currentWall.Draft.Id.Equals(_walls[i].Draft.Id))
                    return _walls[i];
            }
            
            for (var i = 0; i <= currWallIndex; i++)
            {
                if (currentWall.Draft.Id.Equals(_walls[i].Draft.Id))
                    return _walls[i];
            }
            
            return currentWall;
        }
        
        public Wall GetPreviousWall(Wall currentWall)
        {
            // Scans backward, then wraps from the end; with walls [A, B, C] of one draft and A
            // current, the first loop is empty and the wrap returns C.
            var currWallIndex = _walls.IndexOf(currentWall);

            if (currWallIndex < 0)
                return currentWall;
            
            for (var i = currWallIndex - 1; i >= 0; i--)
            {
                if (currentWall.Draft.Id.Equals(_walls[i].Draft.Id))
                    return _walls[i];
            }
            
            for (var i =  _walls.Count-1 ; i >= currWallIndex; i--)
            {
                if (currentWall.Draft.Id.Equals(_walls[i].Draft.Id))
                    return _walls[i];
            }
            
            return currentWall;
        }

        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            var walls = new WallsControllerSerialized();
            // The serialized form is built from this controller and attached to the save data
            // carried by the signal.
            walls.Serialize(this);

            saveSignal.SaveData.WallsControllerSerialized = walls;
        }
        
        public override void Load()
        {
            // Each saved wall is rebuilt through the factory, so HandleWallCreation subscribes to
            // it like any new wall.
            foreach (var serializedWall in SaveHandler.SaveData.WallsControllerSerialized.Walls)
            {
                var placeableObjectDraft =
                    BuildingsDatas.Instance.GetPlaceableObjectDraftById(serializedWall.PlaceableDraftId);

                PlaceableStructure wall = null;

                // Deconstructing walls are restored as completed; None, Empty, Abandoned, Placing,
                // Demolishing and Rubble spawn nothing, and any other value throws.
                switch (serializedWall.StructureStateType)
                {
                    case StructureStateType.Constructing:
                        wall = SpawnWall(placeableObjectDraft, serializedWall);
                        break;
                    case StructureStateType.Completed:
                        wall = SpawnCompletedWall(placeableObjectDraft, serializedWall);
                        break;
                    case StructureStateType.Ruined:
                        wall = SpawnRuinedWall(placeableObjectDraft, serializedWall);
                        break;
                    case StructureStateType.Repairing:
                        wall = SpawnWallReadyForRepair(placeableObjectDraft, serializedWall);
                        break;
                    case StructureStateType.Deconstructing:
                        wall = SpawnCompletedWall(placeableObjectDraft, serializedWall);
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

                if (wall != null)
                {
                    // The generated mark is applied before LoadPlaceable receives the saved data.
                    if (serializedWall.IsGenerated)
                    {
                        wall.MarkAsGenerated();
                    }

                    wall.LoadPlaceable(serializedWall);
                }
            }
        }

        private Wall SpawnCompletedWall(PlaceableObjectDraft placeableObjDraft, 
            SerializedDefensibleStructure placeableStructure)
        {
            var wall = SpawnWall(placeableObjDraft, placeableStructure);

            wall.BuildImmediately();
            
            return wall;
        }
        
        private Wall SpawnRuinedWall(PlaceableObjectDraft placeableObjDraft, 
            SerializedDefensibleStructure placeableStructure)
        {
            var wall = SpawnWall(placeableObjDraft, placeableStructure);

            wall.BuildImmediately();
            wall.StateMachine.ChangeTo(StructureStateType.Ruined, true);
            
            return wall;
        }
        
        private Wall SpawnWallReadyForRepair(PlaceableObjectDraft placeableObjDraft, 
            SerializedDefensibleStructure placeableStructure)
        {
            var wall = SpawnWall(placeableObjDraft, placeableStructure);

            wall.BuildImmediately();
            
            // A repair that started from a ruin is restored as ruined; a repair of an intact wall
            // is restored as completed.
            if (placeableStructure.PreviousStructureStateType == StructureStateType.Ruined)
            {
                wall.StateMachine.ChangeTo(StructureStateType.Ruined, true);
            }
            
            return wall;
        }

        private Wall SpawnWall(PlaceableObjectDraft placeableObjectDraft, SerializedDefensibleStructure placeableStructure)
        {
            var wall = _wallFactory.Create(
                placeableObjectDraft.Prefab,
                placeableStructure.SerializedMapObject.Position,
                Quaternion.Euler(placeableStructure.SerializedMapObject.Rotation)
            );
            
            wall.StartBuilding(placeableObjectDraft);
            
            wall.PlaceBeforeLoad(placeableStructure);
            wall.StructureIcon.SetLocalScale(placeableStructure.StructureIconLocalScale);

            // For walls saved as Ruined this runs before SpawnRuinedWall builds the wall and
            // switches its state to Ruined.
            if (placeableStructure.StructureStateType == StructureStateType.Ruined)
            {
                wall.MakeRuinSilently();
            }

            return wall;
        }
    }
}

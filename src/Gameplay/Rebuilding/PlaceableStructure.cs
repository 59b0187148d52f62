/*
 * Base for map structures that cut the pathfinding graph only while their health is above zero.
 * Awake turns cutting off. State changes, explicit restoration and construction progress above
 * zero each re-evaluate it, and UpdateNavigation toggles the recast mesh objects and the wall
 * link, then rebuilds the graph around the collider. UpdateNavigation does nothing when the state
 * would not change. The class also maps destruction to the Ruined or Empty state, drops held
 * crates, and restores the transform, id, resources and hp from saved data.
 */
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Player;
using Gameplay.Units.Player.Workers.WorkSystem;
using Pathfinding;
using System.Collections.Generic;
using Gameplay.GameResources;
using Serialization.Data.MapObjects;
using Serialization.SaveLoaders;
using UnityEngine;
using Utilities;

namespace Gameplay.Rebuilding
{
    public abstract class PlaceableStructure : Structure
    {
        /// <summary>
        /// These are enabled only while the structure blocks pathfinding.
        /// </summary>
        [SerializeField] protected RecastMeshObj[] _recastMeshObjects;
        [SerializeField] private NodeLink2 _wallLink;
        
        public string Id { get; protected set; } = string.Empty;
        
        private Bounds _navigationUpdateBounds;

        /// <summary>
        /// Last applied blocking state. It starts false, matching DisableNavigationCutting, and
        /// lets UpdateNavigation skip redundant graph rebuilds.
        /// </summary>
        private bool _blockedPathfinding;

        public abstract override IEnumerable<Vector3> GetWorkPositions(Character worker);

        public abstract void HandleRepairStarted();

        public abstract void HandleRepairEnded();

        protected abstract void Place();

        public abstract void ShowRuinedView();
        public abstract void HideRuinedView();

        protected override void Awake()
        {
            base.Awake();
            
            DisableNavigationCutting();
            StateMachine.OnStateChanged += OnStateChanged;
        }


        protected override void OnDestroyExplicitly()
        {
            base.OnDestroyExplicitly();
            StateMachine.OnStateChanged -= OnStateChanged;
            // Forces the structure to stop blocking on destruction, so its area is no longer cut
            // out of the graph.
            UpdateNavigation(false);
        }

        protected virtual void OnStateChanged(Structure structure)
        {
            UpdateNavigation();
        }

        public override void RestoreNavigation()
        {
            UpdateNavigation();
        }

        protected override void SetStartState()
        {
            StateMachine.ChangeTo(StructureStateType.Placing, false);
        }

        public override void DestroyStructure()
        {
            base.DestroyStructure();
            // A completed structure becomes a ruin; a structure in any other state reverts to
            // Empty.
            if (StateMachine.CurrentState.StateType == StructureStateType.Completed)
            {
                StateMachine.ChangeTo(StructureStateType.Ruined, false);
            }
            else
            {
                StateMachine.ChangeTo(StructureStateType.Empty, false);
            }
        }

        protected internal override void DeleteBuildWork(WorkBase workBase)
        {
            // The state changes before the base call removes the work.
            StateMachine.ChangeTo(StructureStateType.Empty, false);
            base.DeleteBuildWork(workBase);
        }

        protected internal override void SetConstructionProgress(float progress)
        {
            base.SetConstructionProgress(progress);
                
            // Only a structure that is not yet blocking re-checks here, so continued progress does
            // not repeat the check once it blocks.
            if(progress > 0 && !_blockedPathfinding)
                UpdateNavigation();
        }

        public override void DropResources()
        {
            {
                // The count is read once up front. Each pass removes one crate and drops it at the
                // structure's position, and a pass where removal fails drops nothing.
                var count = DropResourcesContainer.GetCratesCount();
                for (int i = 0; i < count; i++)
                {
                    if (DropResourcesContainer.RemoveCrate(out ResourceCrate crate))
                        ResourcesController.DropResourceToCustomPos(crate, transform.position, true);
                }
            }
            
            {
                var count = ResourcesContainer.GetCratesCount();
                for (int i = 0; i < count; i++)
                {
                    if (ResourcesContainer.RemoveCrate(out ResourceCrate crate))
                        ResourcesController.DropResourceToCustomPos(crate, transform.position, true);
                }
            }
        }

        protected void DisableNavigationCutting()
        {
            if (_recastMeshObjects.Length > 0)
            {
                foreach (RecastMeshObj recastMeshObj in _recastMeshObjects)
                {
                    recastMeshObj.enabled = false;
                }
            }

            if (_wallLink)
                _wallLink.gameObject.SetActive(false);
        }
        
        private void UpdateNavigation()
        {
            bool shouldBlockPathfinding = ShouldBlockPathfinding();

            UpdateNavigation(shouldBlockPathfinding);
        }

        private void UpdateNavigation(bool shouldBlockPathfinding)
        {
            // An unchanged state returns early, so the graph update below runs only on a real
            // transition.
            if (shouldBlockPathfinding == _blockedPathfinding)
                return;

            // Without recast objects or a collider, no graph update happens, but the wall link and
            // the stored state still change.
            if (_recastMeshObjects.Length > 0 && _collider != null)
            {
                foreach (RecastMeshObj recastMeshObj in _recastMeshObjects)
                {
                    recastMeshObj.enabled = shouldBlockPathfinding;
                }

                // The collider bounds keep their size but are centred on the transform position
                // before the graph region is rebuilt.
                Bounds bounds = _collider.bounds;
                bounds.center = transform.position;
                _navigationUpdateBounds = bounds;
                PathfindingUtils.UpdateGraph(_navigationUpdateBounds);
            }

            if (_wallLink)
                _wallLink.gameObject.SetActive(shouldBlockPathfinding);

            _blockedPathfinding = shouldBlockPathfinding;
        }

        private bool ShouldBlockPathfinding()
        {
            // A missing Health, or hp of 0 or less, means the structure does not block.
            Health health = Health;

            if (health == null)
                return false;

            return health.Hp > 0;
        }

        public void PlaceBeforeLoad(SerializedPlaceableStructure serializedPlaceableStructure)
        {
            Transform transform1 = transform;
            SerializedMapObject serializedMapObject = serializedPlaceableStructure.SerializedMapObject;
            // The transform is restored before Place runs, so placement uses the saved position,
            // rotation and scale.
            transform1.position = serializedMapObject.Position;
            transform1.localEulerAngles = serializedMapObject.Rotation;
            transform1.localScale = serializedMapObject.Scale;
            Place();
            // Loaded structures start with no workers assigned to their build work.
            BuildWork.RemoveAllWorkers();
        }

        public void LoadPlaceable(SerializedPlaceableStructure serializedPlaceableStructure)
        {
            // Id, resources and hp come from the same saved record used by PlaceBeforeLoad, but
            // are applied in this separate call.
            SetId(serializedPlaceableStructure.Id);
            StructureResourceContainer.LoadResources(serializedPlaceableStructure.Resources);
            BuildingsLoader.UpdateStructureHp(serializedPlaceableStructure, this);
        }

        public void SetId(string id)
        {
            Id = id;
        }
    }
}

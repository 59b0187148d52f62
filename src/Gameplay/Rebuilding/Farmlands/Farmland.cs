/*
 * A farmland is a structure that the player drags with a single-line placement cursor. It is
 * checked against roads and water, then placed, built, grows wheat and holds resource crates for
 * workers to take. The visual side goes to FarmlandAppearance: the validity colour, construction
 * progress, wheat growth and the ruined view. Place caches the footprint rect in _aabb, and work
 * and attack points are drawn from that rect, so they depend on Place having run. The
 * production-progress subscription is added in OnConstructionDone and removed in DestroyStructure.
 */
using System;
using System.Collections.Generic;
using Data.Building;
using EventsSystem.EventMethods.Attributes;
using Gameplay.Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.ObjectsSearching;
using Gameplay.Units.Cursors;
using Gameplay.Units.Enemy;
using Gameplay.Units.Player.Workers.WorkSystem;
using GameInput.Interfaces;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Collections;
using MapOperator.Runtime.Utils.Extensions;
using Unity.Mathematics;
using UnityEngine;
using Utilities;
using Utilities.Extensions;
using Zenject;
using Random = Unity.Mathematics.Random;
using Gameplay.Rebuilding.StateMachine;

namespace Gameplay.Rebuilding.Farmlands
{
    [RequireComponent(typeof(FarmlandAppearance))]
    public class Farmland : ValidatableStructure, ISingleLinePlaceableCursorUser, IStorage, ISearchableObject
    {
        [SerializeField] private FarmlandAppearance farmlandAppearance;

        [SerializeField] private PlaceableObjectDraft farmDraft;
        
        /// <summary>
        /// Footprint cached by Place and never updated afterwards; it holds the default empty rect
        /// until then.
        /// </summary>
        private Rect _aabb;

        /// <summary>
        /// Recomputed from the current transform on each read, so it follows the cursor while _aabb
        /// stays fixed.
        /// </summary>
        public Rect Size => GetRect();
        
        public event Action<Structure> OnPlaced;
        public override int ClickPriority => 0;
        
        /// <summary>
        /// Half-size on X and Z and 1 on Y. Place doubles it to get the full FarmlandSize by 2 by
        /// FarmlandSize box.
        /// </summary>
        protected override Vector3 Extents => new Vector3(FarmlandsController.FarmlandSize * 0.5f, 1f, FarmlandsController.FarmlandSize * 0.5f);
        
        /// <summary>
        /// A farm can be targeted only while Health exists and Hp is above zero; a null Health or 0
        /// Hp gives None.
        /// </summary>
        public override TargetType TargetType => Health is {Hp: > 0} ? TargetType.Farm : TargetType.None;

        [EventMethod("HasId")]
        public bool HasId(string id) => Type == id;
        
        public string Type => Draft.Id;

        /// <summary>
        /// The base teardown runs first, then the production handler is unsubscribed. The object is
        /// destroyed only when the state machine is not in Ruined, so a ruined farmland stays in
        /// the scene.
        /// </summary>
        public override void DestroyStructure()
        {
            base.DestroyStructure();

            // The handler is only attached in OnConstructionDone, and the null check covers a
            // farmland without a production work.
            if (ProductionWork != null)
            {
                ProductionWork.OnProgressUpdated -= OnProductionUpdated;
            }

            if (StateMachine.CurrentState.StateType != StructureStateType.Ruined)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Valid only if the base check passes and no node under any of the four bounding-box
        /// corners is a road node. The nodes cache is disposed by the using declaration on every
        /// return path.
        /// </summary>
        public override bool IsInValidPosition(params Collider[] exclude)
        {
            if (!base.IsInValidPosition(exclude))
            {
                return false;
            }
            
            GetBoundingBox().GetCorners(CornersBuffer);

            using var nodesCache = new PathfindingUtils.NodesCache(CornersBuffer);
            for (var i = 0; i < nodesCache.NodesInfo.Count; i++)
            {
                if (PathfindingUtils.IsRoadNode(nodesCache.NodesInfo[i].node))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A single water node is enough: with four corner nodes and one of them water, count is 1
        /// and the result is true.
        /// </summary>
        protected override bool IsOnWater(PathfindingUtils.NodesCache nodesCache)
        {
            var count = 0;
            
            foreach (var node in nodesCache.NodesInfo)
            {
                if (PathfindingUtils.IsWaterNode(node.node))
                {
                    count++;
                }
            }

            if (count >= 1)
            {
                return true;
            }

            return false;
        }

        public Vector3 GetRotation() => transform.rotation.eulerAngles;

        /// <summary>
        /// Y is forced to 0.1 whatever height the cursor supplies.
        /// </summary>
        public void SetPosition(Vector3 position) => transform.position = position.SetY(0.1f);

        /// <summary>
        /// Turns at 100 degrees per second through deltaTime, so at 60 fps each frame adds about
        /// 1.67 degrees.
        /// </summary>
        public void RotateLeft() => transform.Rotate(Vector3.up, -Time.deltaTime * 100f);
        public void RotateRight() => transform.Rotate(Vector3.up, Time.deltaTime * 100f);

        public void SetRotation(float rotation)
        {
            transform.rotation = Quaternion.Euler(0, rotation, 0);
        }

        /// <summary>
        /// A cancelled cursor removes the preview at once with DestroyImmediate. A confirmed
        /// release places the farmland only when the position is valid and otherwise destroys it at
        /// the end of the frame.
        /// </summary>
        public void OnCursorReleased(bool placeObject)
        {
            if (!placeObject)
            {
                DestroyImmediate(gameObject);
                return;
            }

            if (IsInValidPosition())
            {
                Place();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public bool HasResourceToTake()
        {
            return ResourcesContainer.HasResources;
        }

        /// <summary>
        /// Each failed step returns false with resourceCrate left null. These steps are: no
        /// resources, nothing pickable automatically (None), or a failed removal.
        /// </summary>
        public bool TryTakeResourceCrate(out ResourceCrate resourceCrate)
        {
            resourceCrate = null;

            if (!HasResourceToTake())
            {
                return false;
            }

            var resourceId = ResourcesContainer.GetResourceIDThatCanBePickedAutomatically();
            if (resourceId == ResourceID.None)
            {
                return false;
            }

            if (!ResourcesContainer.RemoveCrate(resourceId, out var crate))
            {
                return false;
            }

            Debug.Log($"Resource removed from building {crate.ResourceID}");
            resourceCrate = crate;
            return true;
        }

        /// <summary>
        /// _aabb is taken before Initialize and before OnPlaced fires, so listeners and later work
        /// points use the rect at the final position.
        /// </summary>
        protected override void Place()
        {
            _aabb = GetRect();
            Initialize(farmDraft);
            OnPlaced?.Invoke(this);
            farmlandAppearance.OnFarmlandPlaced();
            SetName(farmDraft.GetNameBuilding());
            var tr = transform;
            // Extents * 2 covers the full footprint, so grass is cleared under the whole quad,
            // rotated like the farmland.
            TerrainUtilities.RemoveGrass(tr.position, Extents * 2f, tr.rotation);
        }
        
        public override void ShowRuinedView()
        {
            farmlandAppearance.ShowRuinedView();
        }

        public override void HideRuinedView()
        {
            farmlandAppearance.HideRuinedView();
        }

        public override IEnterable Enterable => null;

        /// <summary>
        /// The seed comes from the absolute instance id, so the same worker gets the same point on
        /// every call. Exactly one position is yielded.
        /// </summary>
        public override IEnumerable<Vector3> GetWorkPositions(Gameplay.Units.Characters.Character worker)
        {
            var random = Random.CreateFromIndex((uint) Mathf.Abs(worker.GetInstanceID()));
            yield return _aabb.RandomPosition(ref random).ToVector3XZ();
        }

        /// <summary>
        /// Built from X and Z only, without the rotation. For example, with FarmlandSize 30,
        /// HalfFarmlandSize 15 and position (100, 0, 50), the rect starts at (85, 35) and is 30 by
        /// 30.
        /// </summary>
        public Rect GetRect()
        {
            var position = transform.position;
            var p = new Vector2(position.x - FarmlandsController.HalfFarmlandSize,
                position.z - FarmlandsController.HalfFarmlandSize);

            return new Rect(p, Vector2.one * FarmlandsController.FarmlandSize);
        }
        
        /// <summary>
        /// The list is cleared first. Then count points are drawn from the cached rect, advancing
        /// the caller's generator by ref so later draws differ.
        /// </summary>
        public override void GetAttackPoints(ref Random random, int count, List<Vector3> result)
        {
            result.Clear();
            
            for (var i = 0; i < count; i++)
            {
                var randomPoint = _aabb.RandomPosition(ref random).ToVector3XZ();
                result.Add(randomPoint);
            }
        }

        protected internal override void SetConstructionProgress(float progress)
        {
            base.SetConstructionProgress(progress);

            farmlandAppearance.SetBuildingProgress(progress);
        }

        /// <summary>
        /// Nothing happens while selection is blocked. If right-click squad movement is off, the
        /// release acts as a plain click; otherwise a squad cursor moves the selected squads.
        /// </summary>
        public override void OnReleasedSecondaryICursor(ICursor cursor)
        {
            if (IsSelectingBlocked)
            {
                return;
            }
        
            if (!SquadMoverInput.IsMoveSquadByRMB)
            {
                OnClicked(cursor, false);
                return;
            }
        
            if (cursor is SquadCursor squadCursor)
            {
                squadCursor.SquadsController.MoveSelected();
            }
        }

        protected internal override void OnConstructionDone(WorkBase workBase)
        {
            // The storage capacity is set before the base completion runs, so the container
            // already has its size when construction is reported done.
            if (Draft.HasStorageModule)
            {
                ResourcesContainer.SetCapacity(Draft.GetCapacity(), false);
            }
            base.OnConstructionDone(workBase);
            farmlandAppearance.OnFarmlandBuilt();
            
            // Wheat growth is driven from production progress only from this point onwards.
            ProductionWork.OnProgressUpdated += OnProductionUpdated;
        }

        /// <summary>
        /// A repair shows the structure as unbuilt (0) and then as fully built (1) when it ends.
        /// </summary>
        public override void HandleRepairStarted()
        {
            farmlandAppearance.SetBuildingProgress(0);
        }

        public override void HandleRepairEnded()
        {
            farmlandAppearance.SetBuildingProgress(1);
        }

        private void OnProductionUpdated(float value)
        {
            farmlandAppearance.SetWheatGrowth(value);
        }

        /// <summary>
        /// Two distinct Zenject factory types for Farmland, so each can be bound on its own in the
        /// container.
        /// </summary>
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<Farmland>
        {
        }

        [UsedImplicitly]
        public class GreenhouseFactory : PlaceholderFactory<Farmland>
        {
        }
    }
}

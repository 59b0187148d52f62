/*
 * Places, defends and houses characters for one tower structure. Placement enables the collider
 * and precomputes four entrance points, which feed work positions and closest-entrance lookups,
 * then hides the building area. Once SetDefenseWork links a defense work, the defence module is
 * switched on or off and given the worker count whenever workers change or resources arrive.
 * Damage hits either the tower or, for soldier-targeted hits, a random character inside.
 * Destruction evicts the characters, unhooks the work and removes the object unless the tower is
 * ruined. Enter and Exit go through a delayed exit strategy that InitializeEnterExitStrategy must
 * create first.
 */
using System.Collections.Generic;
using Core;
using Gameplay.CollisionDetections;
using Gameplay.Core.EnterableSystem;
using Gameplay.Core.EnterableSystem.EnterExitStrategies;
using Gameplay.GameResources;
using Gameplay.LevelOfDetail;
using Gameplay.ObjectsSearching;
using Gameplay.Rebuilding.Walls;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Virtual;
using Gameplay.Units.Workers.WorkSystem.Works;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Rebuilding.Towers
{
    [RequireComponent(typeof(TowerAppearance))]
    public class Tower : PlaceableObject, IDefensible, IGroupEnemy, IEnterable, ISearchableObject
    {
        [SerializeField]
        private StructureDefenceModule defenceModule;

        [SerializeField]
        private TowerAppearance towerAppearance;

        [SerializeField]
        private GameObject buildingAreaGO;

        [SerializeField]
        private Cameras.StructureOutline outline;

        private EnterExitStrategy _enterExitStrategy;
        private SignalBus _signalBus;
        private Vector3[] _entrance;
        private DefenseWork _defenseWork;

        public DefenseWork DefenseWork => _defenseWork;

        public override Rect Size => _collider.bounds.ToRect();

        /// <summary>
        /// Characters can enter only after construction is done; until then Enterable is null, and
        /// SubtractHp uses that to rule out soldier hits.
        /// </summary>
        public override IEnterable Enterable => IsDone ? this : null;

        protected override Vector3 Extents => BoxCollider.size * 0.5f;
        public override TargetType TargetType => DefenceModule.GetTargetType();
        public GameResources.ResourcesContainer ResContainer => ResourcesContainer;

        public StructureDefenceModule DefenceModule => defenceModule;

        public float FightTime { get; set; }

        public IReadOnlyList<ICharacter> CharactersInside => EnterableHandler.CharactersInside;

        public Transform DefensibleTransform => transform;

        public bool IsFightInside { get; set; }

        public bool HasId(string id) => Draft.Id == id;

        public string Type => Draft.Id;

        /// <summary>
        /// Must run before Enter or Exit, which use the strategy without a null check; TowerFactory
        /// calls it right after instantiation.
        /// </summary>
        public void InitializeEnterExitStrategy(SignalBus signalBus, CoroutineRunner coroutineRunner)
        {
            _enterExitStrategy = new DelayedExitStrategy(this, coroutineRunner);
            EnterableHandler.StartCounting(signalBus);
        }

        /// <summary>
        /// Makes the work current and syncs the defence module at once. Each call adds both
        /// handlers again, and DestroyStructure removes them only from the work held at that time.
        /// </summary>
        public void SetDefenseWork(DefenseWork defenseWork)
        {
            _defenseWork = defenseWork;
            _defenseWork.OnWorkersExecutingWorkChange += OnWorkerAddedOrRemoved;
            ResourcesContainer.OnResourceAdded += HandleResourceAdded;
            CurrentWork = _defenseWork;
            SetWorkCountToAttacker();
        }

        private void HandleResourceAdded(ResourcesContainer arg1, ResourceID arg2, float arg3)
        {
            SetWorkCountToAttacker();
        }

        private void OnWorkerAddedOrRemoved(WorkBase towerWork, int count)
        {
            SetWorkCountToAttacker();
        }

        private void SetWorkCountToAttacker()
        {
            // The module is active only while at least one worker is executing the defense work;
            // zero workers turns it off.
            defenceModule.SetActivateStatus(_defenseWork.WorkersWorking != 0);
            defenceModule.SetCurrentWorkersCount(_defenseWork.WorkersWorking);
        }

        protected void OnDrawGizmosSelected()
        {
            if (_entrance.IsNullOrEmpty())
            {
                return;
            }

            for (int i = 0; i < _entrance.Length; i++)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawSphere(_entrance[i], 1.0f);
            }
        }

        public override void DestroyStructure()
        {
            base.DestroyStructure();

            // Iterates from the end so the indices stay valid if exiting removes the character
            // from CharactersInside.
            for (int i = CharactersInside.Count - 1; i >= 0; i--)
            {
                CharactersInside[i].ExitEnterableImmediately();
            }

            if (_defenseWork != null)
            {
                _defenseWork.OnWorkersExecutingWorkChange -= OnWorkerAddedOrRemoved;
                ResourcesContainer.OnResourceAdded -= HandleResourceAdded;
                _defenseWork.DeleteWork();
            }

            // A tower in the Ruined state keeps its GameObject; any other state destroys it.
            if (StateMachine.CurrentState.StateType != Gameplay.Rebuilding.StateMachine.StructureStateType.Ruined)
            {
                Destroy(gameObject);
            }
        }

        public override void GetAttackPoints(ref Unity.Mathematics.Random random, int count,
            List<Vector3> result)
        {
            result.Clear();
            for (int index = 0; index < count; index++)
            {
                // Each point is the half-extents vector flattened to y = 0 and turned by a random
                // whole-degree yaw, so all points lie on one circle around the tower; with Extents
                // (2, h, 1) the radius is about 2.24.
                result.Add(transform.position + Quaternion.Euler(0f, random.NextInt(0, 360), 0f) *
                    Extents.SetY(0f));
            }
        }

        protected override void OnDestroyExplicitly()
        {
            base.OnDestroyExplicitly();
            EnterableHandler.OnDestroy();
        }

        public override void OnCursorReleased(bool placeObject)
        {
            if (placeObject)
            {
                Place();
            }
            else
            {
                DestroyStructure();
            }
        }

        public override void SubtractHp(float amount, SubtractionHpReason deathReason,
            bool possibleSoldierTarget = false)
        {
            // Before construction is done, all damage goes to the tower's health.
            if (Enterable == null)
            {
                Health.SubtractHp(amount, deathReason);
                return;
            }

            // A soldier is hit only when the caller allows it, the draft probability is positive,
            // someone is inside and the probability beats Random.value. With 0.3, about three hits
            // in ten land on a character chosen uniformly.
            if (possibleSoldierTarget && Draft.SoldierHitProbability > 0 && CharactersInside.Count > 0 &&
                (Draft.SoldierHitProbability > Random.value))
            {
                int characterIndex = Random.Range(0, CharactersInside.Count);
                CharactersInside[characterIndex].SubtractHp(amount, deathReason);
                return;
            }

            Health.SubtractHp(amount, deathReason);
        }

        protected override void Place()
        {
            _collider.enabled = true;
            Transform cachedTransform = transform;
            Vector3 scale = BoxCollider.size;
            // Entrances sit 0.1 beyond each collider face along local X and Z, and TransformPoint
            // applies the tower's rotation and scale; a collider size.x of 4 gives extentsX 2.1.
            float extentsX = scale.x * 0.5f + 0.1f;
            float extentsZ = scale.z * 0.5f + 0.1f;
            _entrance = new Vector3[]
            {
                cachedTransform.TransformPoint(new Vector3(extentsX, 0, 0)),
                cachedTransform.TransformPoint(new Vector3(-extentsX, 0, 0)),
                cachedTransform.TransformPoint(new Vector3(0, 0, extentsZ)),
                cachedTransform.TransformPoint(new Vector3(0, 0, -extentsZ))
            };

            defenceModule.HandleCursorReleased();
            InvokeOnPlaced();

            buildingAreaGO.SetActive(false);
        }

        public override IEnumerable<Vector3> GetWorkPositions(Character worker)
        {
            // Yields each entrance once, passing offsets start + i to GetLooped, with the start
            // taken from the worker's own random source; _entrance must already be filled by
            // Place.
            int start = worker.GetRandom().NextInt(0, _entrance.Length);
            for (int i = 0; i < _entrance.Length; i++)
            {
                yield return _entrance.GetLooped(start + i);
            }
        }

        public override void ShowRuinedView()
        {
            towerAppearance.ShowRuinedView();
        }

        public override void HideRuinedView()
        {
            towerAppearance.HideRuinedView();
        }

        protected internal override void SetConstructionProgress(float progress)
        {
            base.SetConstructionProgress(progress);

            // Zero progress leaves the grow shader value untouched.
            if (progress > 0f)
            {
                towerAppearance.UpdateBuildingProgress(progress);
            }
        }

        protected internal override void OnConstructionDone(WorkBase workBase)
        {
            // Storage capacity is set before the base completion logic runs.
            if (Draft.HasStorageModule)
            {
                ResourcesContainer.SetCapacity(Draft.GetCapacity());
            }
            
            base.OnConstructionDone(workBase);
        }

        public override void HandleRepairStarted()
        {
            // Repair restarts the grow effect from empty, and HandleRepairEnded shows the tower
            // fully grown.
            towerAppearance.UpdateBuildingProgress(0);
        }

        public override void HandleRepairEnded()
        {
            towerAppearance.UpdateBuildingProgress(1);
        }

        public override void OnLodChanged(int level)
        {
            if (towerAppearance)
            {
                towerAppearance.OnLodChanged(level);
            }
        }

        public bool IsAttacking(IGroup group)
        {
            // True only when the group is the module's last attacked group and
            // AttackedInLastTime(5f) holds. A group that is not a Group casts to null, which
            // matches only when LastAttackedGroup is also null.
            return defenceModule.LastAttackedGroup == group as Group && defenceModule.AttackedInLastTime(5f);
        }

        private void OnValidate()
        {
        }

        public Vector3[] GetEntrances()
        {
            // Returns the live array, which is null before Place runs.
            return _entrance;
        }
        
        public Vector3 GetClosestEntrance(Vector3 pos)
        {
            return _entrance.GetClosest(pos);
        }

        public Vector3 GetDrivewayEndPosition()
        {
            return _vehicleParkingPoint;
        }

        public void Enter(ICharacter character)
        {
            _enterExitStrategy.Enter(character);
        }

        public void Exit(ICharacter character)
        {
            _enterExitStrategy.Exit(character);
        }

        /// <summary>
        /// Towers never count as stockrooms, whether or not they have a storage module.
        /// </summary>
        public override bool IsStockroom()
        {
            return false;
        }

        public class Factory : PlaceholderFactory<GameObject, Tower>
        {
        }
    }
}

/*
 * A swarm travels the expedition map as a bundle of virtual groups and shows or hides its map
 * pointer depending on whether its tile is reachable. Near the map bounds it converts each virtual
 * group into a live group sent to attack the HQ. Update moves every virtual group to the swarm's
 * position each frame and checks for that conversion. Damage and destruction events from its
 * groups update the pointer and the size event, and the swarm destroys itself once no groups of
 * either kind remain. SwarmClickHandler turns pointer clicks into attack orders or the swarm info
 * panel.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Core;
using Expedition;
using FMODUnity;
using Gameplay.Units.AI;
using Gameplay.Units.Cursors;
using Gameplay.Units.Icons;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Movements;
using Gameplay.Units.Orders;
using Gameplay.Units.Spawning;
using Gameplay.Units.Virtual;
using GameInput;
using GameInput.Interfaces;
using JetBrains.Annotations;
using Sirenix.Utilities;
using UI.InfoPanels;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using Cameras;
using StaticListPool = Zenject.ListPool<UnityEngine.Vector3>;

#endregion

namespace Gameplay.Units.Swarms
{
    public class Swarm : ExtendedMonoBehavior
    {
        [SerializeField] private AIManager _aiManager;
        [SerializeField] private ExpeditionMovement _movement;
        [SerializeField] private EventReference _screamSoundReference;

        [Inject] private GroupIconsPool _groupIconsPool;
        [Inject] private ExpeditionTilesInteraction _expeditionTilesInteraction;
        [Inject] private GroupSpawnPoint.Settings _spawnPointSettings;
        [Inject] private SwarmConfig _config;
        [Inject] private SquadsController _squadsController;

        /// <summary>
        /// Live groups exist only after conversion, and virtual groups can be added only before it.
        /// </summary>
        private readonly List<Group> _groups = new List<Group>();
        private readonly List<VirtualGroup> _virtualGroups = new List<VirtualGroup>();

        private InfectedPointer _pointer;
        private SwarmClickHandler _swarmClickHandler;

        /// <summary>
        /// Total characters of the virtual groups at the time each was added; the baseline for the
        /// damage ratio.
        /// </summary>
        private int _startInfectedCount;
        private float _speed;
        private bool _isVisible;

        public static bool DebugShow;

        public IReadOnlyList<VirtualGroup> VirtualGroups => _virtualGroups;
        public ExpeditionMovement Movement => _movement;

        public InfectedPointer Pointer => _pointer;

        public event Action<int> OnSizeChange;
        public event Action<Swarm> OnZoneEnter;

        public string Id { get; private set; }

        /// <summary>
        /// The pointer comes from the shared icon pool and stays hidden until the swarm reaches a
        /// reachable tile. OnDestroyExplicitly returns it to the pool.
        /// </summary>
        private void Awake()
        {
            _aiManager.SetBehavior(nameof(Swarm), this);

            _pointer = (InfectedPointer)_groupIconsPool.Spawn(GroupIconType.Swarm);
            _pointer.transform.SetParent(transform);
            _pointer.SetIndoorsState(false);
            _pointer.HideImmediately();

            _swarmClickHandler = new SwarmClickHandler(this);
        }

        private void Update()
        {
            var currentPosition = transform.position;

            if (DebugShow)
            {
                for (var i = 0; i < _groups.Count; i++)
                {
                    var group = _groups[i];
                    // Debug markers use scale 10 for groups whose draft is named inf_alpha and
                    // scale 5 for the others.
                    var scale = group.Draft.name == "inf_alpha" ? 10 : 5;
                    var matrix = Matrix4x4.TRS(group.Position, Quaternion.identity, Vector3.one * scale);
                    Graphics.DrawMesh(_spawnPointSettings.DebugMesh, matrix, _spawnPointSettings.DebugMaterial, 14,
                        GameCamera.Active.MarkersCamera);
                }
            }

            // After conversion the virtual list is empty, so the pointer updates and the zone
            // check stop.
            if (_virtualGroups.Count <= 0)
            {
                return;
            }

            foreach (var virtualGroup in _virtualGroups)
            {
                virtualGroup.transform.position = currentPosition;
            }

            var isOnReachableTile = IsOnReachableTile();
            SetPointerState(isOnReachableTile);
            TryConvertingSwarm(currentPosition);
        }

        private void SetPointerState(bool state)
        {
            // DebugShow keeps the pointer visible even when the tile is not reachable.
            if (DebugShow | state)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        private void TryConvertingSwarm(Vector3 p)
        {
            // Only the x and z of the position are tested, against the map's raw bound expanded by
            // 30.
            if (MapEssentials.Map.RawBound.Expand(30).Contains(new Vector2(p.x, p.z)))
            {
                OnZoneEntered();
            }
        }

        /// <summary>
        /// Rejected once live groups exist. Movement speed is raised to the fastest group's speed
        /// converted by ConvertKphToUps, so adding a slower group never lowers it.
        /// </summary>
        public void Add(VirtualGroup group)
        {
            if (_groups.Count > 0)
            {
                LogPrinter.PrintLogError("Can't add group, to swarm after it spawn");
                return;
            }

            group.JoinSwarm(this);

            _startInfectedCount += group.ICharacters.Count;

            _virtualGroups.Add(group);

            group.OnDamageTaken += OnDamageTaken;
            group.OnDestroyed += VirtualGroupDestroyed;

            var groupSpeed = MapEssentials.Map.ConvertKphToUps(
                group.Draft.CharacterDraft.characterStats.Speed);
            if (_movement.Speed < groupSpeed)
            {
                _movement.Speed = groupSpeed;
            }
        }

        /// <summary>
        /// The damage animation gets the share of the starting count that remains; 15 characters
        /// left out of 20 gives 0.75.
        /// </summary>
        private void OnDamageTaken()
        {
            var currentSize = GetSize();
            _pointer.Animator.PlayDamaged((float)currentSize / _startInfectedCount);
            OnSizeChange?.Invoke(currentSize);
        }

        private void VirtualGroupDestroyed(GameObject obj)
        {
            _virtualGroups.Remove(obj.GetComponent<VirtualGroup>());
            TryDestroy();
        }

        /// <summary>
        /// The nearest squad's radio line plays only when the pointer goes from hidden to shown,
        /// not on every frame it stays visible.
        /// </summary>
        private void Show()
        {
            if (_isVisible)
            {
                return;
            }

            _pointer.Show();
            _isVisible = true;

            _squadsController.GetNearestSquad(transform.position).Radio.SaySwarmSpawned(this);
        }

        private void Hide()
        {
            if (!_isVisible)
            {
                return;
            }

            _pointer.Hide();
            _movement.PathDrawer.Draw = false;
            _isVisible = false;
        }

        /// <summary>
        /// Runs from OnZoneEntered: spreads the virtual groups over points within a radius set by
        /// their count, passes each conversion result to Add, then empties the virtual list so
        /// Update stops its per-frame work.
        /// </summary>
        private void ConvertToGroups()
        {
            HideAndDisable();

            // The pooled list holds one point per virtual group and goes back to the pool after
            // the loop.
            var childPoints = StaticListPool.Instance.Spawn();
            MathsExtensions.GetPointsInRadius(transform.position, _virtualGroups.Count,
                _config.GetSwarmSpawnRadius(_virtualGroups.Count), childPoints);
            for (var i = 0; i < _virtualGroups.Count; i++)
            {
                _virtualGroups[i].transform.position = childPoints[i];
                Add(_virtualGroups[i].ConvertToGroup());
            }

            StaticListPool.Instance.Despawn(childPoints);
            _virtualGroups.Clear();
        }

        /// <summary>
        /// Groups are already converted when OnZoneEnter fires.
        /// </summary>
        private void OnZoneEntered()
        {
            ConvertToGroups();
            PlayScreamSound();
            OnZoneEnter?.Invoke(this);
        }

        public void HideAndDisable()
        {
            Hide();
            _aiManager.Disable();
        }

        /// <summary>
        /// Does nothing when the swarm has no virtual groups.
        /// </summary>
        public void AssignChildPosition()
        {
            if (_virtualGroups.Count > 0)
            {
                transform.position = _virtualGroups[0].transform.position;
            }
        }

        /// <summary>
        /// Each live group is sent against the HQ as it joins, and its OnEmpty event removes it
        /// later.
        /// </summary>
        public void Add(Group group)
        {
            group.AttackHq();
            group.OnEmpty += GroupDefeated;
            _groups.Add(group);
        }

        private void PlayScreamSound()
        {
            if (!_screamSoundReference.IsNull && FmodHelper.UnityAudioDisabled)
            {
                FmodHelper.PlayOneShot(_screamSoundReference.Guid, transform.position);
            }
        }

        private void GroupDefeated(IGroup group)
        {
            _groups.Remove(group as Group);
            TryDestroy();
        }

        /// <summary>
        /// AI stops at once, and the game object is destroyed after the delay returned by the
        /// pointer's death animation.
        /// </summary>
        private void TryDestroy()
        {
            if (IsEmpty())
            {
                _aiManager.Disable();
                Destroy(gameObject, _pointer.PlayDeath());
            }
        }

        /// <summary>
        /// Returns the pointer that Awake took from the pool.
        /// </summary>
        protected override void OnDestroyExplicitly()
        {
            base.OnDestroyExplicitly();
            _groupIconsPool.Despawn(_pointer);
        }

        private bool IsEmpty()
        {
            return _groups.Count <= 0 && !(_virtualGroups.Count > 0);
        }

        /// <summary>
        /// Counts characters across both virtual and live groups.
        /// </summary>
        public int GetSize()
        {
            var count = 0;

            for (var i = 0; i < _virtualGroups.Count; i++)
            {
                count += _virtualGroups[i].ICharacters.Count;
            }

            for (var i = 0; i < _groups.Count; i++)
            {
                count += _groups[i].ICharacters.Count;
            }

            return count;
        }

        /// <summary>
        /// A tile is reachable when the grid has one at the swarm's position and it is out of fog;
        /// this drives pointer visibility in Update.
        /// </summary>
        public bool IsOnReachableTile()
        {
            var tile = _expeditionTilesInteraction.GetTile(ExpeditionGrid.WorldPosToTileCoordinate(transform.position));
            return tile != null && !tile.IsInFog;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawLine(transform.position, _movement.Target);
        }

        #region Factories

        public class Factory : PlaceholderFactory<string, Swarm>
        {
        }

        /// <summary>
        /// Builds swarms from the configured prefab under one shared parent object made in the
        /// constructor. An id of 7 gives a swarm named Swarm-7.
        /// </summary>
        [UsedImplicitly]
        public class CustomFactory : IFactory<string, Swarm>
        {
            private readonly DiContainer _container;
            [Inject] private GroupSpawningConfig _groupSpawningConfig;
            private readonly Transform _parent;

            public CustomFactory(DiContainer container)
            {
                _container = container;
                _parent = _container.CreateEmptyGameObject(nameof(Swarms)).transform;
            }

            public Swarm Create(string id)
            {
                var swarm = _container.InstantiatePrefabForComponent<Swarm>(_groupSpawningConfig.SwarmPrefab, _parent);
                swarm.Id = id;
                swarm.name = nameof(Swarm) + '-' + id;
                return swarm;
            }
        }

        #endregion

        #region Serialization

        [Serializable]
        public class SerializedInfo
        {
            public string Id;
            public string[] GroupIds;
        }

        /// <summary>
        /// Saves virtual group IDs while any virtual groups remain, and live group Ids after
        /// conversion.
        /// </summary>
        public SerializedInfo GetSerializedInfo()
        {
            return new SerializedInfo
            {
                Id = Id,
                GroupIds = _virtualGroups.Count > 0
                    ? _virtualGroups.Select(g => g.ID.ToString()).ToArray()
                    : _groups.Select(g => g.Id).ToArray()
            };
        }

        #endregion
    }

    /// <summary>
    /// Subscribes to the swarm pointer's release events when constructed and sends both buttons
    /// through Clicked.
    /// </summary>
    public class SwarmClickHandler
    {
        private readonly Swarm _swarm;

        public SwarmClickHandler(Swarm swarm)
        {
            _swarm = swarm;
            swarm.Pointer.OnReleasedPrimaryAction += PointerOnOnReleasedPrimaryAction;
            swarm.Pointer.OnReleasedSecondaryAction += PointerOnReleasedSecondaryAction;
        }

        /// <summary>
        /// IsMoveSquadByRMB decides which button counts as a squad click: the primary button when
        /// it is false, the secondary button when it is true.
        /// </summary>
        private void PointerOnOnReleasedPrimaryAction(ICursor cursor)
        {
            Clicked(cursor, isSquadClick: !SquadMoverInput.IsMoveSquadByRMB);
        }

        private void PointerOnReleasedSecondaryAction(ICursor cursor)
        {
            Clicked(cursor, isSquadClick: SquadMoverInput.IsMoveSquadByRMB);
        }

        /// <summary>
        /// A default cursor without a squad click toggles the info panel, and so does a squad
        /// cursor when the click is not a squad click or no squads are selected. A squad click with
        /// a squad cursor gives every selected squad an attack order on this swarm, and other
        /// cursors do nothing further.
        /// </summary>
        private void Clicked<T>(T cursor, bool isSquadClick) where T : ICursor
        {
            _swarm.Pointer.Animator.PlayBlink();

            var isCancelAttack = false;
            switch (cursor)
            {
                case DefaultGameCursor:
                    isCancelAttack = !isSquadClick;
                    break;
                case SquadCursor when !isSquadClick || SquadsController.SelectedSquadsCount <= 0:
                    isCancelAttack = true;
                    break;
            }

            if (isCancelAttack)
            {
                ChangePanelState();
                return;
            }

            if (!isSquadClick)
            {
                return;
            }

            if (!(cursor is SquadCursor squadCursor))
            {
                return;
            }

            if (SquadsController.SelectedSquadsCount <= 0)
            {
                return;
            }

            for (var i = SquadsController.SelectedSquadsCount - 1; i >= 0; i--)
            {
                squadCursor.SquadsController.GetSelectedSquad(i).OrdersHandlers.GiveOrder(
                    new AttackSwarmOrder(_swarm)
                );
            }
        }

        /// <summary>
        /// Clicking the swarm whose panel is already open closes that panel; otherwise the swarm
        /// panel opens and is filled for this swarm.
        /// </summary>
        private void ChangePanelState()
        {
            if (InfoPanelController.Instance.CurrentDisplayedPanel is SwarmInfoPanel panel && panel.Swarm == _swarm)
            {
                InfoPanelController.Instance.CloseCurrentPanel(panel);
                return;
            }

            var swarmInfoPanel =
                (SwarmInfoPanel)InfoPanelController.Instance.ShowInfoPanelType(InfoPanelType.swarm);
            if (swarmInfoPanel)
            {
                swarmInfoPanel.PreparePanel(_swarm);
            }
        }
    }
}

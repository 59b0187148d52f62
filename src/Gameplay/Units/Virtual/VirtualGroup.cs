/*
 * Represents a group of lightweight virtual characters moving across the expedition map, with
 * combat, visibility, indoor state and click handling built from helper objects. CustomFactory
 * creates each instance from a prefab and fills in its draft, providers, attack performer,
 * fog-of-war handler and map pointer in a fixed order. Characters join through Add, which can
 * raise fight range and speed and subscribes to their health and building events; deaths remove
 * them, and an emptied group announces itself and is destroyed. At night each frame it attacks,
 * updates target selection and, once inside the map's expanded bound, turns itself into a full
 * Group.
 */
using System;
using System.Linq;
using Controllers;
using Controllers.Time;
using EventsSystem.Triggers;
using Expedition;
using GameInput.Interfaces;
using Gameplay.CollisionDetections;
using Gameplay.Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.Signals;
using Gameplay.Units.AI;
using Gameplay.Units.Characters;
using Gameplay.Units.Combat;
using Gameplay.Units.Cursors;
using Gameplay.Units.Enemy;
using Gameplay.Units.Icons;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Movements;
using Gameplay.Units.Orders;
using Gameplay.Units.Swarms;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using MapOperator.Runtime.Geography.Coordinates;
using Serialization.Data.Citizens;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using System.Collections.Generic;
using Core;

#nullable enable
namespace Gameplay.Units.Virtual
{
    public class VirtualGroup : ExtendedMonoBehavior, IGroup
    {
        public event Action<IGroup> OnEmpty;

        public event Action OnDamageTaken;
        public event Action<int> CharactersNumberChanged;
        public readonly List<string> HelpingIds = new List<string>();

        [Inject] private GroupIconsPool _groupIconsPool;
        [Inject] private GroupBuilder _groupBuilder;
        [Inject] private ExpeditionConfig _expeditionConfig;
        [Inject] private SignalBus _signalBus;

        [SerializeField] private AIManager _aiManager = null!;

        [SerializeField] private ExpeditionMovement _expeditionMovement = null!;
        [SerializeField] private CollisionDetector _collisionDetector = null!;


        private Pointer? _pointer;
        private bool _isVisible;

        private ExpeditionAttackPerformer _expeditionAttackPerformer = null!;
        /// <summary>
        /// Holds living characters only, because OnCharacterDeath removes each one on death; Count
        /// therefore drives the emptiness check, the damage ratio and conversion.
        /// </summary>
        private readonly List<VirtualCharacter> _virtualCharacters = new List<VirtualCharacter>();
 

        private VirtualGroupClickHandler _clickHandler = null!;

        [CanBeNull] public IEnterable? Enterable { get; private set; }
        public float FightRange { get; private set; }
        public Fraction Fraction { get; private set; }
        public GroupDraft Draft { get; private set; }
        public AffiliationProvider AffiliationProvider { get; private set; } = null!;
        public TargetableComponent OpponentsContainer { get; } = new TargetableComponent();
        public TargetHandler TargetHandler { get; private set; }
        public TargetSelector TargetSelector { get; private set; }
        public VehicleHandler VehicleHandler { get; private set; } = null!;
        public CollisionDetector CollisionDetector => _collisionDetector;
        public EnemiesProvider EnemiesProvider { get; private set; } = null!;
        public bool IsInSwarm { get; private set; }
        public FogOfWarHandler FogOfWarHandler { get; set; } = null!;
        public string ID { get; private set; }
        public IReadOnlyList<ICharacter> ICharacters => _virtualCharacters;
        public Vector3 Position => transform.position;
        public ExpeditionMovement Movement => _expeditionMovement;
        public Pointer Pointer => _pointer;
        public int OpponentNumber => OpponentsContainer.TargetedBy.Count;
        public TargetType TargetType => TargetType.Human;
        
        /// <summary>
        /// An empty group can never be targeted; otherwise the asking group's own enemy rules
        /// decide.
        /// </summary>
        public bool CanBeTargeted(IGroup group)
        {
            if (IsEmpty()) return false;

            return group.EnemiesProvider.IsEnemy(this);
        }

        protected override void OnDestroyExplicitly()
        {
            _groupIconsPool.Despawn(_pointer);
        }

        public void JoinSwarm(Swarm swarm)
        {
            // Being in a swarm stops this group's AI and also blocks Show.
            IsInSwarm = true;
            _aiManager.Disable();
        }

        public void MoveTo(Vector3 position)
        {
            _expeditionMovement.SetTarget(position);
        }

        private void Awake()
        {
            // Registers this group with the AI under its type name; Add repeats the call each time
            // a character joins.
            _aiManager.SetBehavior(nameof(VirtualGroup), this);
        }

        private void Update()
        {
            // The detector radius follows the current view range scaled by the expedition
            // multiplier and is set every frame, day or night.
            CollisionDetector.Collider.radius = this.GetViewRange() * _expeditionConfig.viewRangeIncreaseOnExpedition;
            // Attacks, target selection and conversion run only at night; by day the frame ends
            // after the radius update.
            if (!TimeController.IsNight()) return;
            _expeditionAttackPerformer.PerformAttack();
            TargetSelector.CustomUpdate();
            TryConvertingGroup();
        }

        private void TryConvertingGroup()
        {
            // Converts once the x,z position lies within the map's raw bound expanded by 30; the
            // new Group then heads for this group's movement target.
            if (MapEssentials.Map.RawBound.Expand(30)
                .Contains(new Vector2(transform.position.x, transform.position.z)))
            {
                ConvertToGroup()
                    .MoveTo(Movement.Target);
            }
        }

        public bool IsEmpty() => _virtualCharacters.Count == 0;

        public bool IsVisible() => _isVisible;

        public void Add(VirtualCharacter virtualCharacter)
        {
            _aiManager.SetBehavior(nameof(VirtualGroup), this);
            _virtualCharacters.Add(virtualCharacter);
            // The death handler is a lambda capturing the character, so OnCharacterDeath knows
            // which one to remove.
            virtualCharacter.Health.OnHealthSubtracted += InvokeOnDamageTaken;
            virtualCharacter.Health.OnDeath += () => OnCharacterDeath(virtualCharacter);
            virtualCharacter.OnEnteredEnterable += CharacterEnterEnterable;
            virtualCharacter.OnExitedEnterable += CharacterExitEnterable;

            // Fight range becomes the longest default weapon reach among all members added so far;
            // adding a member never lowers it.
            if (virtualCharacter.Draft.DefaultWeapon.Stats.Reach > FightRange)
            {
                FightRange = virtualCharacter.Draft.DefaultWeapon.Stats.Reach;
            }

            // Speed is converted from kph to map units and likewise only rises: members with
            // speeds 3, then 5, then 4 leave the movement at 5.
            float charactersSpeed = MapEssentials.Map.ConvertKphToUps(virtualCharacter.Draft.characterStats.Speed);
            if (_expeditionMovement.Speed < charactersSpeed)
            {
                _expeditionMovement.Speed = charactersSpeed;
            }
            
            CharactersNumberChanged?.Invoke(ICharacters.Count);
        }

        private void CharacterEnterEnterable(VirtualCharacter character, IEnterable enterable)
        {
            // The latest building entered wins, and the pointer switches to its indoor look.
            Enterable = enterable;
            Pointer.SetIndoorsState(true);
        }

        private void CharacterExitEnterable(VirtualCharacter character, IEnterable enterable)
        {
            // A character that leaves because it died does not switch the pointer back outdoors.
            if (!character.Health.IsDead())
                Pointer.SetIndoorsState(false);

            // Enterable clears and the progress bar hides only when no member remains inside.
            if (!IsAnyCharacterInEnterable())
            {
                Enterable = null;
                Pointer.HideProgressBar();
            }
        }

        private bool IsAnyCharacterInEnterable()
        {
            foreach (var c in _virtualCharacters)
            {
                if (c.IsInsideEnterable())
                    return true;
            }

            return false;
        }

        public bool AreAllCharactersInEnterable()
        {
            foreach (var c in _virtualCharacters)
            {
                if (!c.IsInsideEnterable())
                    return false;
            }

            return true;
        }

        private void OnCharacterDeath(VirtualCharacter character)
        {
            // Removing the character first means the count checked below already excludes it, and
            // its remaining handlers are detached.
            _virtualCharacters.Remove(character);
            character.Health.OnHealthSubtracted -= InvokeOnDamageTaken;
            character.OnEnteredEnterable -= CharacterEnterEnterable;
            character.OnExitedEnterable -= CharacterExitEnterable;

            // The last death raises OnEmpty and VirtualGroupDiedSignal, then destroys the object
            // after the delay returned by the pointer's death animation.
            if (_virtualCharacters.Count <= 0)
            {
                OnEmpty?.Invoke(this);
                _signalBus.Fire(new VirtualGroupDiedSignal(this));
                Destroy(gameObject, _pointer.PlayDeath());
            }
            // Fires on every death, including the last, with the new count.
            CharactersNumberChanged?.Invoke(ICharacters.Count);
        }

        private void InvokeOnDamageTaken(SubtractionHpReason subtractionHpReason, float f)
        {
            OnDamageTaken?.Invoke();
            // The damage ratio counts members, not hit points: 3 living members in a draft with a
            // max size of 5 play the damaged animation at 0.6.
            float groupHealthPercents = (float)ICharacters.Count / Draft.MaxSize;
            Pointer.Animator.PlayDamaged(groupHealthPercents);
        }

        public void Show()
        {
            if (IsInSwarm) return;
            _isVisible = true;
            // The pointer state refreshes from this group before it becomes visible, and
            // GroupBecameViableSignal fires after that.
            _pointer.UpdateState(this);
            _pointer.Show();
            _signalBus.Fire(new GroupBecameViableSignal(this));
        }

        private void PointerOnOnReleasedPrimaryAction(ICursor cursor)
        {
            // The primary button counts as a squad click unless squads are set to move with the
            // right button; the secondary handler takes the reverse case.
            Clicked(cursor, !SquadMoverInput.IsMoveSquadByRMB);
        }

        private void PointerOnReleasedSecondaryAction(ICursor cursor)
        {
            Clicked(cursor, SquadMoverInput.IsMoveSquadByRMB);
        }

        private void Clicked<T>(T cursor, bool clickCondition)
            where T : ICursor
        {
            // Only a squad cursor with a squad click and at least one selected squad issues
            // orders; VirtualGroupClickHandler, also subscribed to this pointer, opens the info
            // panel in the other cases.
            if (cursor is not SquadCursor squadCursor) return;

            if (!clickCondition || SquadsController.SelectedSquadsCount <= 0)
                return;

            _pointer.Animator.PlayBlink();

            // Each selected squad, walked from the last index to the first, receives its own
            // AttackVirtualGroupOrder aimed at this group.
            for (int i = SquadsController.SelectedSquadsCount - 1; i >= 0; i--)
            {
                var squad = squadCursor.SquadsController.GetSelectedSquad(i);
                squad.OrdersHandlers.GiveOrder(new AttackVirtualGroupOrder(this));
            }
        }

        public void Hide(bool shouldHideImmediately = false)
        {
            _isVisible = false;
            _pointer.Hide();
        }
        public void HideWhenNecessary()
        {
            // Hides only a visible group that no observer sees any more.
            if (FogOfWarHandler.ObserversCount <= 0 && IsVisible())
            {
                Hide(false);
            }
        }

        public bool IsInsideEnterable(IEnterable? enterable)
        {
            // The null check runs first, so the non-null assertion on Enterable holds by the time
            // Equals runs.
            return IsInsideEnterable() && Enterable!.Equals(enterable);
        }

        public bool IsInsideEnterable() => !Enterable.IsNull();

        public Group ConvertToGroup()
        {
            // The injected builder is shared, so Clear runs before it is loaded with each member's
            // serialized info, the member count, the draft's faction name and a hidden start.
            var groupBuilder = _groupBuilder
                .Clear()
                .SetCitizenInfos(_virtualCharacters.Convert(c => 
                    new CharacterSerializedInfo(c)).ToList())
                .SetCharactersCountToCreate(_virtualCharacters.Count)
                .SetName(Draft.Fraction.ToString())
                .Hide();

            groupBuilder.SetPosition(transform.position);

            var newGroup = groupBuilder.Build(Draft);

            // After the new Group is built, every virtual member is killed from the last index
            // down, so indices still ahead stay valid if a death handler removes a member from the
            // list.
            for (int i = _virtualCharacters.Count - 1; i >= 0; i--)
            {
                _virtualCharacters[i].Health.Kill();
            }
            
            // The object is destroyed at once rather than after the pointer's death delay.
            Destroy(this.gameObject);
            return newGroup;
        }

        private void InitializePointer()
        {
            // The pointer comes from a pool by the draft's icon type, is parented here without
            // keeping its world position, and starts hidden until Show.
            _pointer = _groupIconsPool.Spawn(Draft.IconType);
            _pointer.transform.SetParent(transform, false);
            _pointer.HideImmediately();
            
            _pointer.OnReleasedPrimaryAction += PointerOnOnReleasedPrimaryAction;
            _pointer.OnReleasedSecondaryAction += PointerOnReleasedSecondaryAction;
        }

        public SerializedInfo GetSerializedInfo()
        {
            SerializedInfo info = new SerializedInfo();
            info.ID = ID;
            info.Position = Position;
            info.DraftName = Draft.name;
            // Characters are written as their CharacterInfo, and HelpingIds is the same list
            // instance, not a copy.
            info.Characters = _virtualCharacters.Select(c => c.CharacterInfo).ToArray();
            info.HelpingIds = HelpingIds;
            return info;
        }
        
        [Serializable]
        public class SerializedInfo
        {
            public string ID;
            public Vector3 Position;
            public string DraftName;
            public Controllers.CharacterLogic.CharacterInfo[] Characters;
            public List<string> HelpingIds;
        }
        
        public class Factory : PlaceholderFactory<string, GroupDraft, VirtualGroup>
        {
        }

        [UsedImplicitly]
        public class CustomFactory : IFactory<string, GroupDraft, VirtualGroup>
        {
            private readonly DiContainer _container;
            [Inject] private GroupsConfig _groupsConfig;
            
            private readonly Transform _parent;

            /// <summary>
            /// Every group this factory creates is placed under the one Virtual-Groups object made
            /// here.
            /// </summary>
            public CustomFactory(DiContainer container)
            {
                _container = container;
                _parent = _container.CreateEmptyGameObject("Virtual-Groups").transform;
            }

            public VirtualGroup Create(string id, GroupDraft draft)
            {
                var group = _container.InstantiatePrefabForComponent<VirtualGroup>(
                    _groupsConfig.VirtualGroupPrefab, _parent);

                // Order matters: Draft must be set before InitializePointer reads its icon type,
                // and the pointer must exist before VirtualGroupClickHandler subscribes to its
                // events; the collision detector is turned on only after everything else is set.
                group.ID = id;
                group.Draft = draft;
                group.Fraction = draft.Fraction;
                group.AffiliationProvider = new AffiliationProvider(draft.StartingAffiliation);
                group.TargetSelector = new TargetSelector(group);
                group.TargetHandler = new TargetHandler(group);
                group.VehicleHandler = new VehicleHandler();
                group.EnemiesProvider = new EnemiesProvider(group);
                group._expeditionAttackPerformer = new ExpeditionAttackPerformer(group);
                group.FogOfWarHandler = new FogOfWarHandler(group);
                group.InitializePointer();
                group._clickHandler = new VirtualGroupClickHandler(group);

                group._collisionDetector.gameObject.SetActive(true);
                return group;
            }
        }
    }
}

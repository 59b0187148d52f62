/*
 * Runs one game character, a Unity component built by CustomFactory, which wires health, movement,
 * fighting, items, the state machine, housing and modifiers in a fixed order and clones the
 * supplied CharacterInfo. Each frame an outside caller drives CustomUpdate, which ticks the
 * behaviour tree and state machine, feeds animations, moves group followers and applies infected
 * health drift. Entering and leaving buildings or other enterables goes through
 * EnteredEnterableImmediately and ExitEnterableImmediately, which toggle rendering, collision
 * triggers, the fog-of-war radius and shot origin, and fire signals. Death goes from
 * Health.OnDeath to DestroyCharacter, which leaves the enterable and group and then either
 * destroys the object at once or plays a falling, fading or sinking body sequence.
 */
using System;
using System.Collections;
using Animations;
using Audio;
using BehaviourTreeCore;
using Controllers;
using Controllers.CharacterLogic;
using Controllers.Exchange;
using Controllers.Time;
using Controllers.Weather;
using Core;
using Core.States;
using Expedition;
using Gameplay.Buildings;
using Gameplay.Core;
using Gameplay.CollisionDetections;
using Gameplay.Core.EnterableSystem;
using Gameplay.Core.EnterableSystem.Signals;
using Gameplay.FogOfWar;
using Gameplay.Guns;
using Gameplay.GameResources;
using Gameplay.Mood;
using Gameplay.Rebuilding;
using Gameplay.Signals;
using Gameplay.Units.Characters.States;
using Gameplay.Units.Cursors;
using Gameplay.Units.Enemy;
using Gameplay.Units.Equipment;
using Gameplay.Units.FoodConsuming;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Modifiers;
using Gameplay.Units.Movements;
using Gameplay.Units.Player;
using Gameplay.Units.States;
using IdleState = Gameplay.Units.Characters.States.IdleState;
using Gameplay.Units.Virtual;
using Gameplay.Units.Views;
using Gameplay.Units.Workers;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using Navigation.Paths;
using ScriptableObjectScripts.Radio;
using ScritableObjectData.Face;
using Serialization.Data.Citizens;
using UI.Tooltips;
using UnityEngine;
using Utilities.Extensions;
using Utilities.Physic;
using Zenject;
using Random = UnityEngine.Random;

namespace Gameplay.Units.Characters
{
    public sealed class Character : ExtendedMonoBehavior, IUpdatable, IAttackable, IHealthUser, IPositionUser, IBehaviourTreeUser, ITargetable, ICharacter, IProtectionUser
    {
        /// <summary>
        /// Zenject placeholder factory with the same signature as CustomFactory, taking the draft,
        /// the info and whether the character is a child.
        /// </summary>
        public class Factory : PlaceholderFactory<CharacterDraft, CharacterInfo, bool, Character>
        {
        }

        [UsedImplicitly]
        public class CustomFactory : IFactory<CharacterDraft, CharacterInfo, bool, Character>
        {
            [Inject]
            private CharactersConfig _config;
            
            private readonly DiContainer _container;

            private readonly Transform _parent;

            /// <summary>
            /// Resolves the "Characters" child of the container's default parent once, so every
            /// character made by this factory is parented under it.
            /// </summary>
            public CustomFactory(DiContainer container)
            {
                _container = container;
                _parent = _container.DefaultParent.GetChild("Characters");
            }

            public Character Create(CharacterDraft characterDraft, CharacterInfo characterInfo, bool isChild)
            {
                // Zenject injects the new component during instantiation, so Constructor has
                // already created ItemsContainer and OpponentSelector before the lines below use
                // them.
                var character = _container.InstantiatePrefabForComponent<Character>(characterDraft.Prefab, _parent);

                character.FightModule = new CharacterFightHandler(character, _config);
                character.ShelterFinder = new ShelterFinder(character);
                
                // Later steps mutate the clone, not the caller's CharacterInfo; items are still
                // loaded from the caller's ItemsInfo below.
                character._characterInfo = characterInfo.Clone();
                character._characterInfo.InitHealth(characterDraft.characterStats.HealthPoints);
                if (!isChild)
                {
                    // Only adults get a random age in the configured adult-to-old range; a child
                    // keeps the age carried in its info, which keeps IsChild true when that age is
                    // under adultAge.
                    character._characterInfo.Age = Random.Range(_config.adultAge, _config.oldAge);
                }
                
                // SetData must come after _characterInfo is set because it rescales
                // _characterInfo.Health to the draft's HealthPoints.
                character.SetData(characterDraft);
                character.ItemsContainer.LoadInfo(characterInfo.ItemsInfo);

                // Natural death runs DestroyCharacter through OnCharacterDeath; DestroyCharacter
                // removes this handler again before it exits the enterable.
                character.Health.OnDeath += character.OnCharacterDeath;

                character.Movement.OnNodeTagChange += character.NodeTagChanged;
                character.Movement.PathFinder.OnPathFailed += character.OnPathFailed;

                character.FightModule.OnAtackEnemy += character.OnAttackedEnemy;

                // The state machine is created only after the movement subscriptions, and
                // NodeTagChanged and IsInWater both depend on it existing.
                character.InitializeStateMachine();
                character.HouseData = new HouseData(character);
                character.ModifiersManager = new ModifiersManager(character);
                return character;
            }
        }

        /// <summary>
        /// Path node tag that NodeTagChanged compares against to decide whether the character
        /// stands in water.
        /// </summary>
        private const int WaterNodeTag = 2;

        [field: SerializeField]
        private CharacterType _type;

        [SerializeField]
        private CharacterView _view;

        [SerializeField]
        private Movement _movement;

        [SerializeField]
        private ShotRaycaster _shotRaycaster;

        [SerializeField]
        private ResourceInHandModule _resourceInHandModule;

        [SerializeField]
        private WorkModule _workModule;

        [SerializeField]
        private CharacterAnimationController _animationController;
        
        [SerializeField]
        private Flashlight _flashlight;

        [SerializeField]
        private CharacterTextureRandomizer _characterTextureRandomizer;

        [SerializeField]
        private FogOfWarBehavior _fogOfWarBehavior;

        [SerializeField]
        private VehicleModule _vehicleModule;

        [SerializeField]
        private CollisionDetector _collisionDetector;

        [SerializeField]
        private DynamicTriggerInvoker _dynamicTriggerInvoker;

        [SerializeField] private CharacterAttackFeedback _characterAttackFeedback;

        [SerializeField] private ParticleSystem dirtParticles;
        
        public BehaviourTree BehaviourTree;

        private CharacterInfo _characterInfo;
        private Group _group;
        private AnimationTimeScaleController _animationTimeScaleController;
        private WorkerTooltip _workerTooltip;
        /// <summary>
        /// Set from the draft in SetData; supplies day and night view ranges for fog of war and
        /// IsInViewRange.
        /// </summary>
        public CharacterStats Stats { get; private set; }
        /// <summary>
        /// Kept in step with _group by AssignGroup, true exactly while a group is assigned.
        /// </summary>
        public bool IsInGroup { get; private set; }
        public CharacterDraft Draft { get; private set; }
        public StateMachine StateMachine { get; private set; }
        public ModifiersManager ModifiersManager { get; private set; }
        public OpponentSelector OpponentSelector { get; private set; }
        /// <summary>
        /// Last character reported by OnAttackedByEnemy; used by IsAttacked and, on death, to find
        /// the killing group.
        /// </summary>
        public ICharacter AttackedBy { get; private set; }
        public CharacterAnimationController AnimationController => _animationController;
        public IEnterable Enterable { get; set; }

        public ItemsContainer ItemsContainer { get; private set; }

        public FoodConsumer FoodConsumer { get; private set; }

        public HouseData HouseData { get; private set; }

        public CharacterView View => _view;

        /// <summary>
        /// Offset of this character from its group's position; needs a group, as Group is
        /// dereferenced.
        /// </summary>
        public Vector3 OffsetFromGroup => Movement.Position - Group.Position;

        private void OnValidate()
        {
            if (_movement == null)
            {
                _movement = GetComponent<Movement>();
            }
        }

        /// <summary>
        /// Checked in order: dead characters and non-enemies are never targetable, and a character
        /// inside an enterable is untargetable by a Group that cannot go to that enterable.
        /// </summary>
        public bool CanBeTargeted(IGroup group)
        {
            if (IsDead())
            {
                return false;
            }

            if (!group.EnemiesProvider.IsEnemy(this))
            {
                return false;
            }

            if (IsInsideEnterable() && group is Group squad && !squad.CanGoToEnterable(Enterable))
            {
                return false;
            }

            return true;
        }

        public bool IsDead()
        {
            // A character whose info has no Health counts as dead.
            return Health == null || Health.IsDead();
        }

        /// <summary>
        /// Rolls whether worn gear blocks a hit; no gear or the default gear never protects, and
        /// the roll uses the melee or distance probability depending on the weapon.
        /// </summary>
        public bool CanProtectFrom(Weapon weapon)
        {
            var gearHandler = ItemsContainer.GearHandler;
            if (gearHandler.Gear == null || gearHandler.IsCurrentGearDefault)
            {
                return false;
            }

            var gear = gearHandler.Gear;
            var protectionProbability = weapon.IsMeleeWeapon()
                ? gear.MeleeProtectionProbability
                : gear.DistanceProtectionProbability;
            // Random.value lies in 0..1, so a probability of 0.3 protects on roughly three hits in
            // ten and a probability of 1 always protects.
            return protectionProbability >= Random.value;
        }

        public void Protect(float damage)
        {
            // Damage that gear blocked is taken from the gear's HP instead of the character's.
            ItemsContainer.GearHandler.ReduceGearHp(damage);
        }

        /// <summary>
        /// Damage may be redirected before it reaches this character: first to its vehicle, then
        /// from a group leader to the second member.
        /// </summary>
        public void SubtractHp(float amount, SubtractionHpReason deathReason, bool possibleSoldierTarget = false)
        {
            // In a vehicle, the vehicle absorbs the hit unless the roll falls within
            // PassengerHitProbability; with 0.25 about three hits in four go to the vehicle and
            // the group pointer plays its damaged animation.
            if (_vehicleModule.IsInVehicle() && Random.value > _group.VehicleHandler.Vehicle.Data.PassengerHitProbability)
            {
                Group.Pointer.Animator.PlayDamaged(1f);
                Group.VehicleHandler.Vehicle.Health.SubtractHp(amount, deathReason, true);
                return;
            }

            // The group's first character passes the hit to the second, so with members [A, B, C]
            // damage aimed at A lands on B; a lone member takes its own damage.
            if (IsInGroup && _group.Characters.Count >= 2 && _group.Characters[0] == this)
            {
                _group.Characters[1].Health?.SubtractHp(amount, deathReason, true);
                return;
            }

            Health?.SubtractHp(amount, deathReason, true);
        }

        /// <summary>
        /// Per-frame update driven from outside; the behaviour tree and state machine run before
        /// animation values are read so animations reflect this frame's decisions.
        /// </summary>
        public void CustomUpdate()
        {
            BehaviourTree?.Tick();
            StateMachine.CustomUpdate();
            UpdateAnimationsValue();
            _workModule.CustomUpdate();
            _vehicleModule.UpdatePositionInCar();
            // Members of a hidden group other than the first are pinned to the group position each
            // frame, so they reappear at the group when it becomes visible.
            if (IsInGroup && !_group.IsVisible() && _group.Characters[0] != this)
            {
                Movement.Teleport(Group.Position, false);
            }

            if (IsInGroup)
            {
                if (Enterable is IShotEnterable shotEnterable)
                {
                    // While a group member sits in a shooting enterable, shots are traced from
                    // that enterable's shot origin rather than from the character.
                    ShotRaycaster.transform.position = shotEnterable.GetShotOrigin();
                }
            }

            // Runs last; HealthUpdate only affects infected characters.
            HealthUpdate();
        }

        /// <summary>
        /// Moves the character out of any current group and into the given one; passing null leaves
        /// it ungrouped, and silent is forwarded to the old group's RemoveCharacter.
        /// </summary>
        public void AssignGroup(Group group, bool silent, int indexToAssign = -1)
        {
            if (Group != null)
            {
                Group.RemoveCharacter(this, silent);
                // Pathfinding is switched back on after leaving a group and off again when joining
                // one.
                Movement.SetPathFindingState(true);
            }
            
            FightModule.AssignGroup(group);
            _group = group;

            if (_group != null)
            {
                Movement.SetPathFindingState(false);
                _group.AddCharacter(this, indexToAssign);
                IsInGroup = true;
            }
            else
            {
                IsInGroup = false;
                // Without a group the formation point is cleared back to the origin.
                Movement.FormationPoint = Vector3.zero;
            }
            
            RefreshCircleColor(false);
        }

        /// <summary>
        /// Hover wins over everything; workers get a fixed green tint; grouped characters take the
        /// group colour, and any other character keeps its current colour.
        /// </summary>
        public void RefreshCircleColor(bool hovered)
        {
            if (hovered)
            {
                _view.SetCircleColor(Color.white);
                return;
            }

            if (IsWorker)
            {
                _view.SetCircleColor(new Color(61.0f / 255.0f, 1.0f, 61.0f / 255.0f, 1));
                return;
            }

            if (_group != null)
            {
                _view.SetCircleColor(_group.GetColor(true));
            }
        }

        /// <summary>
        /// Idle is the initial state; climbing and water states are registered so SetState and
        /// InState calls can find them.
        /// </summary>
        private void InitializeStateMachine()
        {
            StateMachine = new StateMachine(new IdleState(this));
            StateMachine.AddState<ClimbState>(new ClimbState(this));
            StateMachine.AddState<InWaterState>(new InWaterState(this));
        }

        /// <summary>
        /// Zenject method injection, run after the [Inject] fields are filled, which this method
        /// relies on for the time and weather controllers.
        /// </summary>
        [Inject]
        public void Constructor(SoundEffectsHandler soundEffectsHandler, AnimationTimeScaleController animationTimeScaleController)
        {
            ItemsContainer = new ItemsContainer(this, soundEffectsHandler);
            _animationTimeScaleController = animationTimeScaleController;
            // The animator stays registered until DestroyCharacter removes it.
            _animationTimeScaleController.AddAnimator(_animationController);
            // Both handlers are unsubscribed in OnDestroy.
            _timeController.AtSunrise += SetDayViewRange;
            _timeController.AtSunset += SetNightViewRange;
            _movement.AddWeatherController(_weatherController);
            OpponentSelector = new OpponentSelector(this);
        }
        
        public bool IsInsideEnterable()
        {
            // Uses the IsNull extension rather than a plain null check on the interface.
            return !Enterable.IsNull();
        }

        public bool IsInsideBuilding()
        {
            return Enterable is Building;
        }

        /// <summary>
        /// A character counts as on expedition when its XZ position lies outside the map bounds.
        /// </summary>
        public bool IsOnExpedition()
        {
            return !MapEssentials.Map.Bound.Contains(Position.ToVector2XZ());
        }

        public bool IsInNotDestroyedStructure()
        {
            return Enterable is Building building
                   && !building.Health.IsDead();
        }

        public bool IsInsideStorage()
        {
            return Enterable is IStorage;
        }

        public Building GetOccupiedBuilding()
        {
            return Enterable as Building;
        }

        public bool TryGetOccupiedBuilding(out Building building)
        {
            building = null;
            if (Enterable is not Building occupiedBuilding)
            {
                return false;
            }

            building = occupiedBuilding;
            return true;
        }

        public ExpeditionTilerTile GetOccupiedTile()
        {
            return Enterable as ExpeditionTilerTile;
        }

        public IScavengable GetOccupiedScavengable()
        {
            return Enterable as IScavengable;
        }

        /// <summary>
        /// Sunrise and sunset share SetDefaultViewRadius, which picks the range from the current
        /// time of day; inside an enterable the structure radius from ModifyViewRadiusInStructure
        /// is kept instead.
        /// </summary>
        private void SetDayViewRange()
        {
            if (IsInsideEnterable())
            {
                return;
            }

            SetDefaultViewRadius();
        }

        private void SetNightViewRange()
        {
            if (IsInsideEnterable())
            {
                return;
            }

            SetDefaultViewRadius();
        }

        /// <summary>
        /// Does nothing when the character has no fog-of-war component.
        /// </summary>
        public void SetFogOfWarState(bool state)
        {
            if (_fogOfWarBehavior)
            {
                if (state)
                {
                    _fogOfWarBehavior.EnableDetection();
                }
                else
                {
                    _fogOfWarBehavior.DeactivateDetection();
                }
            }
        }

        public void PlayDirtDigEffect()
        {
            if (dirtParticles != null)
            {
                dirtParticles.Play();
            }
        }
        
        /// <summary>
        /// Called every frame from CustomUpdate to push speed, attack cooldown and grounded state
        /// to the animator.
        /// </summary>
        private void UpdateAnimationsValue()
        {
            _animationController.SetSpeed(Movement.NormalizedSpeed);
            _animationController.SetAttackCooldown(FightModule.IsAttackOnCooldown());
            UpdateIsOnGround();
        }

        /// <summary>
        /// A character counts as grounded at a world height of 1 or below; the Falling coroutine
        /// stops on this same test.
        /// </summary>
        private bool UpdateIsOnGround()
        {
            var isOnGround = transform.position.y <= 1f;
            _animationController.SetOnGround(isOnGround);
            return isOnGround;
        }

        public void SetStats(CharacterStats characterStats)
        {
            Stats = characterStats;
        }

        /// <summary>
        /// Records the attacker, notifies OnAttackedBy listeners, then lets a living worker report
        /// the attack over the radio.
        /// </summary>
        public void OnAttackedByEnemy(ICharacter attackedBy)
        {
            AttackedBy = attackedBy;
            OnAttackedBy?.Invoke(attackedBy);

            SayAttacked();
        }

        private void SayAttacked()
        {
            if (!IsWorker || IsDead())
            {
                return;
            }

            _workersRadio.SayWorkerUnderAttack(Position);
        }
        
        /// <summary>
        /// Returns false with index 0 when there is no group; with a group it returns true even if
        /// IndexOf finds no entry and gives -1.
        /// </summary>
        public bool GetIndexInGroup(out int indexInGroup)
        {
            indexInGroup = 0;
            if (!Group)
            {
                return false;
            }
            
            indexInGroup = Group.Characters.IndexOf(this);
            return true;
        }

        /// <summary>
        /// Unlike SubtractHp, this goes straight to Health with no vehicle or group redirection.
        /// </summary>
        public void SubtractNormalizedHp(float normalizedAmount, SubtractionHpReason deathReason)
        {
            Health.SubtractNormalizedHp(normalizedAmount, deathReason);
        }

        public CharacterType Type => _type;
         
        /// <summary>
        /// Tears the character down in a set order; silent skips item drops, radio and chatter, and
        /// also the visible death sequence.
        /// </summary>
        public void DestroyCharacter(bool silent = false)
        {
            // The dying signal fires first, while the character is still in its group and
            // enterable.
            _signalBus.Fire(new CharacterDyingSignal(this, silent));
            FightModule.OnCharacterDeath();

            if (!silent)
            {
                ItemsContainer.DropAllItems();
                _resourceInHandModule.DropResource();
            }

            _workModule.UnassignWork();

            _animationTimeScaleController.RemoveAnimator(_animationController);

            if (_flashlight != null)
            {
                _flashlight.TurnOff();
            }

            if (_fogOfWarBehavior != null)
            {
                _fogOfWarBehavior.Destroy();
            }
 
            // Visibility and enterable state are captured before ExitEnterableImmediately
            // re-enables the renderer and clears Enterable.
            var wasVisible = View.gameObject.activeInHierarchy;
            var wasInsideEnterable = IsInsideEnterable();
           
            // Unsubscribing from death first stops the handler from running DestroyCharacter
            // again.
            Health.OnDeath -= OnCharacterDeath;
            ExitEnterableImmediately();

            var group = Group;

            if (group != null)
            {
                // When the last member dies inside an enterable, the group is flagged to drop its
                // resources into that last building.
                if (wasInsideEnterable && group.Characters.Count == 1)
                {
                    group.DropResourcesToLastBuilding = true;
                }

                if (!silent)
                {
                    // Called while still in the group, so the member count still includes this
                    // character.
                    RadioOnDeath();
                    group.AudioChatter.PlayMemberDieClip(_type);
                }

                AssignGroup(null, silent);
                group.LightsController.TurnOnFlashLightWithTimeOfDayCheck();

                // If this was the last member the group dies, and it is told which group killed it
                // only when the death came from an enemy and an attacker is known.
                if (group.IsEmpty())
                {
                    IGroup groupAttackingBy = null;
                    if (Health.KilledByEnemy && AttackedBy != null)
                    {
                        groupAttackingBy = AttackedBy.IGroup;
                    }

                    group.Die(silent, groupAttackingBy);
                }
            }

            // Reset happens on the stored info only after group and signal handling that may still
            // read health.
            _characterInfo.ResetHealth();
            OnCharacterDestroyed?.Invoke(this);

            // Hidden or silent deaths are destroyed at once with no body sequence.
            if (!wasVisible || silent)
            {
                Destroy(gameObject);
                return;
            }
            
            View.DisableShadow();
            _animationController.Death();
            _view.DisableLodSwitching();
            _deadCharactersController.Add(this);
            // Read before switching to Idle, because IsInWater checks the state machine and would
            // report false afterwards.
            var inWater = IsInWater();
            StateMachine.SetState<IdleState>();
            StartCoroutine(Falling(gameObject));
            StartCoroutine(DeathSequence(inWater));
            // Movement is removed so the body no longer moves with pathing; Falling and
            // DeathSequence move the transform directly.
            Destroy(_movement);
        }

        /// <summary>
        /// Unity mouse callback; the hover highlight and worker tooltip appear only for living
        /// characters outside enterables and only when the cursor allows updates over this point.
        /// </summary>
        private void OnMouseEnter()
        {
            if (IsDead() || IsInsideEnterable())
            {
                return;
            }

            if (GameInput.CursorsManager.CurrentCursor.StopUpdateOverUI())
            {
                return;
            }

            if (IsCharacterWorker())
            {
                RefreshCircleColor(true);

                _workerTooltip = TooltipManager.Instance.GetTooltipByType<WorkerTooltip>();
                _workerTooltip.Show(this);
            }
        }

        /// <summary>
        /// Restores the normal colour and hides the tooltip only if a worker tooltip was fetched
        /// earlier.
        /// </summary>
        private void OnMouseExit()
        {
            if (IsCharacterWorker())
            {
                RefreshCircleColor(false);

                if (_workerTooltip)
                {
                    _workerTooltip.Hide();
                }
            }
        }

        /// <summary>
        /// Human characters without a group, hovered with the default cursor or a squad cursor.
        /// </summary>
        private bool IsCharacterWorker()
        {
            return Type == CharacterType.Human && _group == null &&
                   (GameInput.CursorsManager.IsCursorDefault() || (GameInput.CursorsManager.CurrentCursor as SquadCursor) != null);
        }

        private void OnCharacterDeath()
        {
            DestroyCharacter();
        }

        /// <summary>
        /// Disbanding groups stay silent; otherwise starvation wins, a count of 0 or 1 means the
        /// squad is gone, and anything larger is a single loss, so a group of 3 reports a man down.
        /// </summary>
        private void RadioOnDeath()
        {
            if (!Group.IsDisbanding)
            {
                if (Health.LastDeathReason == SubtractionHpReason.Starvation)
                {
                    Group.Radio.SayNoFoodDead();
                    return;
                }

                if (Group.Characters.Count == 1 || Group.Characters.Count == 0)
                {
                    Group.Radio.SaySquadDestroyed();
                    return;
                }

                Group.Radio.SayManDown();
            }
        }

        /// <summary>
        /// Moves the body under the dead-characters holder, then over deadBodyDisappearanceTime of
        /// gameplay time either sinks it or fades it, and finally destroys it.
        /// </summary>
        private IEnumerator DeathSequence(bool inWater)
        {
            transform.SetParent(_deadCharactersController.transform);
            var body = gameObject;
            body.name += "_dead";

            float timeToDestroy = _charactersConfig.deadBodyDisappearanceTime;
            if (inWater)
            {
                while ((timeToDestroy -= TimeController.GameplayDeltaTime) > 0)
                {
                    // In water the body sinks 1 unit per gameplay second until the time runs out.
                    body.transform.Translate(0f, -1f * TimeController.GameplayDeltaTime, 0f);
                    yield return null;
                }
            }
            else
            {
                while ((timeToDestroy -= TimeController.GameplayDeltaTime) > 0)
                {
                    // k rises linearly from 0 to 1; with a 10 second disappearance time and 7.5
                    // seconds left, k is 0.25 for both the texture fade and the blood puddle.
                    var k = 1.0f - timeToDestroy / _charactersConfig.deadBodyDisappearanceTime;
                    _characterTextureRandomizer.SetColorFade(k);
                    _view.BloodEffect.SetBloodPuddleValue(k);

                    yield return null;
                }
            }
            Destroy(body);
        }

        /// <summary>
        /// Drops the body 30 units per gameplay second until UpdateIsOnGround reports a height of 1
        /// or below.
        /// </summary>
        private IEnumerator Falling(GameObject obj)
        {
            while (!UpdateIsOnGround())
            {
                obj.transform.Translate(Vector3.down * (TimeController.GameplayDeltaTime * 30f));
                yield return null;
            }
        }

        /// <summary>
        /// Straight-line distance is compared with the day range by day and the night range at any
        /// other time of day.
        /// </summary>
        public bool IsInViewRange(Vector3 position)
        {
            if (_timeController.GetActiveTimeOfDay().TimeOfDayType == TimeOfDayType.Day)
            {
                return Vector3.Magnitude(Position - position) <= Stats.DayViewRange;
            }

            return Vector3.Magnitude(Position - position) <= Stats.NightViewRange;
        }

        /// <summary>
        /// A worker is any human not in a group; joining a group turns a worker into a group
        /// member.
        /// </summary>
        public bool IsWorker => Type == CharacterType.Human && !IsInGroup;

        /// <summary>
        /// Only a Human-type character in a player-fraction group counts as a soldier.
        /// </summary>
        public bool IsSoldier => Type == CharacterType.Human && IsInGroup && Group.Fraction == Fraction.Player;

        /// <summary>
        /// Compared with the configured adult age; the factory only assigns adult ages to
        /// non-children.
        /// </summary>
        public bool IsChild => _characterInfo.Age < _charactersConfig.adultAge;

        public CharacterExperience CharacterExperience { get; private set; }

        public CharacterDragEffectGainer CharacterDragEffectGainer { get; private set; }

        public bool IsBeingTreated { get; set; }

        /// <summary>
        /// Shared value from the mood controller, identical for every character.
        /// </summary>
        public float WorkerEfficiencyModifier => _moodController.GetCurrentWorkersEfficiencyModifier();

        /// <summary>
        /// Delegates to the enterable, which decides whether entry happens.
        /// </summary>
        public void Enter(IEnterable enterable)
        {
            enterable.Enter(this);
        }

        public void Exit()
        {
            if (!IsInsideEnterable())
            {
                return;
            }

            Enterable.Exit(this);
        }

        /// <summary>
        /// Applies an entry at once; ignores null or the current enterable, and leaves any other
        /// current enterable first with an error log.
        /// </summary>
        public void EnteredEnterableImmediately(IEnterable enterable)
        {
            if (enterable.IsNull())
            {
                return;
            }

            if (Enterable == enterable)
            {
                return;
            }

            if (IsInsideEnterable() && Enterable != enterable)
            {
                Debug.LogError("Character entering object, while being in another object");
                ExitEnterableImmediately();
            }

            // While in a vehicle only expedition tiles can be entered; any other enterable is
            // refused and nothing changes.
            if (VehicleModule.IsInVehicle() && !(enterable is ExpeditionTilerTile))
            {
                LogPrinter.PrintLogEditor("Can't enter building while being in vehicle -_-");
                return;
            }

            if (_group != null && _group.Fraction == Fraction.Player)
            {
                // A player squad entering a stockroom that has a storage module and room for a
                // crate unloads its vehicle's resources there.
                if (enterable is Building toBuilding && toBuilding.Draft.HasStorageModule &&
                    toBuilding.Draft.IsStockroom &&
                    toBuilding.ResourcesContainer.HasFreeSpaceForCrate)
                {
                    Group.VehicleHandler.TakeResourcesFromVehicle();
                }
            }

            Enterable = enterable;
            Movement.SetTarget(enterable);
            // Needs at least one entrance; the character is placed at the first one.
            Movement.Teleport(Enterable.GetEntrances()[0]);

            View.DisableRenderer();
            DisableCollision();

            if (Enterable is IShotEnterable shotEnterable)
            {
                ShotRaycaster.SetEnterable(shotEnterable);
            }

            ModifyViewRadiusInStructure();

            _resourceInHandModule.EnteredEnterable(enterable);
            var enteredEnterableSignal = new EnteredEnterableSignal(enterable, this);
            // The id-scoped signal fires before the general one, so listeners bound to this
            // enterable hear first.
            _signalBus.FireId(enterable, enteredEnterableSignal);
            _signalBus.Fire(enteredEnterableSignal);
            
            OnEnteredEnterable?.Invoke(this, Enterable);
        }

        private void DisableCollision()
        {
            if (_dynamicTriggerInvoker != null)
            {
                _dynamicTriggerInvoker.Disable();
            }
        }

        /// <summary>
        /// Inside a Structure the fog radius becomes the structure's modifier times the collider
        /// radius, e.g. 4 × 0.5 = 2; other enterables leave the radius as it was.
        /// </summary>
        private void ModifyViewRadiusInStructure()
        {
            if (_fogOfWarBehavior == null)
            {
                return;
            }

            if (Enterable is Structure structure)
            {
                _fogOfWarBehavior.SetRadius(structure.InsideViewRadiusModifier * CollisionDetector.Collider.radius);
            }
        }

        /// <summary>
        /// Picks the day range by day and the night range at any other time; does nothing without a
        /// fog-of-war component.
        /// </summary>
        private void SetDefaultViewRadius()
        {
            if (_fogOfWarBehavior == null)
            {
                return;
            }

            if (_timeController.GetActiveTimeOfDay().TimeOfDayType == TimeOfDayType.Day)
            {
                _fogOfWarBehavior.SetRadius(Stats.DayViewRange);
                return;
            }

            _fogOfWarBehavior.SetRadius(Stats.NightViewRange);
        }

        /// <summary>
        /// Leaves the current enterable at once; a grouped character exits at the entrance nearest
        /// the group's destination, otherwise nearest its own.
        /// </summary>
        public void ExitEnterableImmediately()
        {
            if (!IsInsideEnterable())
            {
                return;
            }
            var lastEnterable = Enterable;

            var destination = _group != null ? _group.Movement.Destination : Movement.Destination;
            Movement.Teleport(Enterable.GetClosestEntrance(destination), false);
            // Enterable is cleared before the renderer is restored so visibility checks see the
            // character as outside.
            Enterable = null;

            EnableObjectAndRenderer();
            EnableCollision();

            ShotRaycaster.ExitEnterable();
            SetDefaultViewRadius();
            
            OnExitedEnterable?.Invoke(this, lastEnterable);
            
            var exitedEnterableSignal = new ExitedEnterableSignal(lastEnterable, this);
            // Signals fire general first and id-scoped second, the reverse of the entry order.
            _signalBus.Fire(exitedEnterableSignal);
            _signalBus.FireId(lastEnterable, exitedEnterableSignal);
            
            // Any enemy marked while inside is dropped on exit.
            FightModule.UnmarkEnemy();
        }

        private void EnableCollision()
        {
            if (_dynamicTriggerInvoker != null)
            {
                _dynamicTriggerInvoker.Enable();
            }
        }

        public bool IsInside(IEnterable enterable)
        {
            return Enterable == enterable;
        }

        /// <summary>
        /// In a hidden group only the first member is activated and no renderer is turned on;
        /// ungrouped characters are always shown and activated.
        /// </summary>
        public void EnableObjectAndRenderer()
        {
            if (_group != null)
            {
                if (_group.IsVisible())
                {
                    View.EnableRenderer();
                }

                if (_group.IsVisible() || IsFirstCharacter())
                {
                    gameObject.SetActive(true);
                }
            }
            else
            {
                View.EnableRenderer();
                gameObject.SetActive(true);
            }
        }

        public void DisableObject()
        {
            gameObject.SetActive(false);
        }

        public void Kill()
        {
            // Goes through SubtractHp with a large fixed amount, so the vehicle and group-leader
            // redirection there applies to it as well.
            SubtractHp(100000, SubtractionHpReason.Enemy);
        }

        /// <summary>
        /// False with no group or an empty group.
        /// </summary>
        public bool IsFirstCharacter()
        {
            if (_group == null || _group.IsEmpty())
            {
                return false;
            }

            return _group.Characters[0] == this;
        }

        public string Name { get => CharacterInfo.Name; private set => CharacterInfo.Name = value; }

        public Movement Movement => _movement;
        public bool AreInSameBuilding(Character other)
        {
            // Compares enterables only, so two characters that are both outside any enterable also
            // return true.
            return other.Enterable == Enterable;
        }
        
        public void DropCrateAsResource(ResourceCrate crate)
        {
            _resourcesController.CreateForDrop(crate, Movement.Position, _group);
        }

        /// <summary>
        /// Returns null when the global stockroom container has no room for a crate, without asking
        /// for the nearest stockroom.
        /// </summary>
        [CanBeNull]
        public Building GetNearestStockroomWithFreeSpace()
        {
            if (!_stockroomsController.Container.HasFreeSpaceForCrate)
            {
                return null;
            }

            return _stockroomsController.GetNearestStockroom(Position);
        }

        public bool HasStockroomSpaceForCrate()
        {
            return _stockroomsController.Container.HasFreeSpaceForCrate;
        }

        /// <summary>
        /// Enters InWaterState on the water tag only when the current temperature is above 0; any
        /// other tag, or water at 0 or below, returns a character that was in water to its previous
        /// state.
        /// </summary>
        private void NodeTagChanged(int nodeTag)
        {
            if (nodeTag == WaterNodeTag &&
                _weatherController.CurrentWeather.temperature > 0)
            {
                StateMachine.SetState<InWaterState>();
            }
            else if (IsInWater())
            {
                StateMachine.SetPreviousState();
            }
        }

        /// <summary>
        /// Workers only; with work assigned, the radio reports a missing path only if the path to
        /// work is unavailable, and without work every failure is reported.
        /// </summary>
        private void OnPathFailed()
        {
            if (!IsWorker)
            {
                return;
            }

            var noPath = true;
            if (WorkModule.HasWork)
            {
                noPath = !WorkModule.WorkPositionHandler.IsPathToWorkAvailable();
            }

            if (noPath)
            {
                _workersRadio.SayMissingPath(this);
            }
        }
        
        public bool IsInWater()
        {
            return StateMachine.InState<InWaterState>();
        }

        /// <summary>
        /// Moves one crate from the current storage into the group's container when every guard
        /// passes: empty hands, a storage enterable holding resources, pickup allowed, and no
        /// ordered or selected exchange involving this group and enterable.
        /// </summary>
        public void TryTakeResourceFromAbandonBuilding()
        {
            if (ResourceInHandModule.HaveResource() || ResourceInHandModule.HaveResourceToPickUp)
            {
                return;
            }

            if (Enterable is not IStorage structure)
            {
                return;
            }

            if (!structure.HasResourceToTake())
            {
                return;
            }

            if (!ResourceInHandModule.CanPickUpResourceForGroupContainer())
            {
                return;
            }

            if (_exchangeController.IsInOrderedExchange(Group, Enterable))
            {
                return;
            }

            if (_exchangeController.SquadInExchange == _group)
            {
                if (_exchangeController.SelectedBuildingForExchange == Enterable ||
                    _exchangeController.SelectedTilerInExchange == Enterable)
                {
                    return;
                }
            }

            if (!structure.TryTakeResourceCrate(out var crate))
            {
                return;
            }

            Group.ResourcesContainer.AddCrate(crate);
        }

        /// <summary>
        /// Undoes the sunrise and sunset subscriptions from Constructor.
        /// </summary>
        protected override void OnDestroy()
        {
            _timeController.AtSunrise -= SetDayViewRange;
            _timeController.AtSunset -= SetNightViewRange;

            base.OnDestroy();
        }

        /// <summary>
        /// Releases housing, work, the death handler and the items container; Health and
        /// ItemsContainer are null-checked here.
        /// </summary>
        protected override void OnDestroyExplicitly()
        {
            HouseData.Dispose();
            _workModule.UnassignWork();
            if (Health != null)
            {
                Health.OnDeath -= OnCharacterDeath;
            }
            ItemsContainer?.Dispose();
        }

        [Inject]
        private SignalBus _signalBus;

        [Inject]
        private CharactersConfig _charactersConfig;

        [Inject]
        private DeadCharactersController _deadCharactersController;

        [Inject]
        private ResourcesController _resourcesController;

        [Inject]
        private StockroomsController _stockroomsController;

        [Inject]
        private TimeController _timeController;

        [Inject]
        private DropSettingsConfig _dropSettingsConfig;

        [Inject]
        private WorkersRadio _workersRadio;

        [Inject]
        private ExchangeController _exchangeController;

        [Inject]
        private MoodController _moodController;

        [Inject]
        private WeatherController _weatherController;

        [Inject]
        private HouseAssigner _houseAssigner;

        /// <summary>
        /// Sampled once per SetData from the draft's sun resistance range and used to scale sun
        /// damage in HealthUpdate.
        /// </summary>
        private float _sunResistance;

        /// <summary>
        /// Applies a draft to the character; also called by the factory, which sets _characterInfo
        /// and ItemsContainer beforehand.
        /// </summary>
        public void SetData(CharacterDraft characterDraft)
        {
            Draft = characterDraft;
            _type = characterDraft.Type;
            
            SetStats(characterDraft.characterStats);
            _sunResistance = Draft.SunResistance.GetRandom();

            CharacterDragEffectGainer = new CharacterDragEffectGainer(Health);

            float normalizedHealth = _characterInfo.Health.GetHealthAmount01();
            // Keeps the health fraction while switching to the draft's maximum: at 50% with 80
            // HealthPoints the character ends up with 40 HP.
            _characterInfo.Health.SetHp(normalizedHealth * characterDraft.characterStats.HealthPoints);

            // Draft speeds are in kph and converted into movement units per second by the map.
            Movement.MaxSpeed = MapEssentials.Map.ConvertKphToUps(characterDraft.characterStats.Speed);
            Movement.Acceleration = MapEssentials.Map.ConvertKphToUps(characterDraft.characterStats.Acceleration);

            FoodConsumer = new FoodConsumer(this);

            SetDefaultViewRadius();

            if (characterDraft.DefaultWeapon != null)
            {
                ItemsContainer.WeaponHandler.SetDefaultWeapon(characterDraft.DefaultWeapon);
                // A default weapon is equipped at once only when the items container reports a
                // default melee weapon.
                if (ItemsContainer.HasDefaultMeleeWeapon())
                {
                    ItemsContainer.WeaponHandler.AssignDefaultWeapon(true);
                }
            }

            if (characterDraft.DefaultGear != null)
            {
                ItemsContainer.GearHandler.SetDefaultGear(characterDraft.DefaultGear);
                if (ItemsContainer.HasDefaultGear())
                {
                    ItemsContainer.GearHandler.AssignDefaultGear(true);
                }
            }

            // Experience is created on the first draft that has levels and updated on later ones;
            // a draft without levels leaves existing experience untouched.
            if (characterDraft.charactersExperienceLevels != null &&
                characterDraft.charactersExperienceLevels.Length > 0)
            {
                if (CharacterExperience != null)
                {
                    CharacterExperience.SetData(characterDraft.charactersExperienceLevels);
                }
                else
                {
                    CharacterExperience = new CharacterExperience(CharacterInfo, characterDraft.charactersExperienceLevels);
                }
            }
        }

        public int ExperienceForKill => Draft.experienceForKill;


        /// <summary>
        /// Falls back to the default weapon in water or when ammunition quantity is 0 or less.
        /// </summary>
        public Weapon Weapon
        {
            get
            {
                if (!IsInWater() && ItemsContainer.AmmunitionHandler.Ammunition.Quantity > 0)
                {
                    return ItemsContainer.WeaponHandler.Weapon;
                }

                return ItemsContainer.WeaponHandler.DefaultWeapon;
            }
        }

        public Gear Gear => ItemsContainer.GearHandler.Gear;

        private void OnAttackedEnemy(IAttackable attackable)
        {
            _characterAttackFeedback.Play(attackable);
        }

        [field: SerializeField]
        public event Action<Character> OnCharacterDestroyed;

        [field: SerializeField]
        public event Action<Character, IEnterable> OnEnteredEnterable;

        [field: SerializeField]
        public event Action<Character, IEnterable> OnExitedEnterable;

        [field: SerializeField]
        public event Action<ICharacter> OnAttackedBy;

        public BehaviourTree GetBehaviourTree()
        {
            return BehaviourTree;
        }

        /// <summary>
        /// Counts at most one opponent, the fight module's current enemy.
        /// </summary>
        public int OpponentNumber => FightModule.HaveEnemy() ? 1 : 0;

        /// <summary>
        /// Infected always map to Infected; non-workers get None; outdoor workers are Human or
        /// HumanInVehicle; inside a building, a finished building gives None, otherwise the result
        /// depends on whether a fight happened inside it.
        /// </summary>
        public TargetType TargetType
        {
            get
            {
                if (Draft.Type == CharacterType.Infected)
                {
                    return TargetType.Infected;
                }

                if (!IsWorker)
                {
                    return TargetType.None;
                }

                if (!TryGetOccupiedBuilding(out var building))
                {
                    if (!VehicleModule.InVehicle)
                    {
                        return TargetType.Human;
                    }

                    return TargetType.HumanInVehicle;
                }

                if (building.IsDone)
                {
                    return TargetType.None;
                }

                if (!building.DoseFightOccuredInsideIn(1))
                {
                    return TargetType.HumanInAbandoned;
                }

                return TargetType.ShootingInAbandoned;
            }
        }

        /// <summary>
        /// Null when no info is set, which IsDead treats as dead.
        /// </summary>
        public Health Health => _characterInfo?.Health;

        public CollisionDetector CollisionDetector => _collisionDetector;

        public bool IsAttacking(Group group)
        {
            return FightModule.Enemy is Character character && character.Group == group;
        }

        /// <summary>
        /// True only while the recorded attacker still has this character's position in its attack
        /// range.
        /// </summary>
        public bool IsAttacked()
        {
            return !AttackedBy.IsNull() && AttackedBy.FightModule.IsInAttackRange(Movement.Position);
        }

        /// <summary>
        /// Restores position and any carried resource from saved data.
        /// </summary>
        public void Deserialize(CharacterSerializedInfo characterSerializedInfo)
        {
            Movement.Teleport(characterSerializedInfo.Position);
            _resourceInHandModule.LoadResource(characterSerializedInfo.ResourceInHand);
        }

        public Vector3 Position => Movement.Position;

        /// <summary>
        /// Infected-only health drift, skipped while time is stopped or the character is in water.
        /// </summary>
        private void HealthUpdate()
        {
            if (TimeController.SpeedMultiplier == 0)
            {
                return;
            }
            
            if (Draft.Type != CharacterType.Infected)
            {
                return;
            }
            if (StateMachine.InState(StateType.InWater))
            {
                return;
            }
            // Night, a building, an expedition or a hiding group heals by a share of health per
            // gameplay hour; the per-second amount is scaled by frame time.
            if (TimeController.IsNight() || IsInsideBuilding() || IsOnExpedition() || Group.StateMachine.InState<HideState>())
            {
                var nightHealthAmount = Health.GetPercentageValue(Draft.NightRecoveryPercentagePerGth);
                Health?.AddHp(TimeController.ConvertGtsToGth(nightHealthAmount) * TimeController.GameplayDeltaTime);
            }
            else
            {
                // In daylight outside cover the sun damages, scaled by this character's sampled
                // resistance, except during a mega storm.
                if (!_weatherController.CurrentWeather.IsMegaStorm())
                {
                    var sunDamagePerGts = Draft.SunDamagePerGth * _sunResistance;
                    Health?.SubtractHp(TimeController.ConvertGtsToGth(sunDamagePerGts) * TimeController.GameplayDeltaTime, SubtractionHpReason.Sun);
                }
            }
        }

        /// <summary>
        /// Adds or removes every leader modifier of the draft; each add needs a matching remove
        /// with the same draft.
        /// </summary>
        public void SetLeaderBuffState(bool state)
        {
            if (state)
            {
                for (var i = 0; i < Draft.LeaderModifiers.Length; i++)
                {
                    ModifiersManager.Add(Draft.LeaderModifiers[i]);
                }
            }
            else
            {
                for (var i = 0; i < Draft.LeaderModifiers.Length; i++)
                {
                    ModifiersManager.Remove(Draft.LeaderModifiers[i]);
                }
            }
        }

        public TargetableComponent OpponentsContainer { get; } = new TargetableComponent();
        /// <summary>
        /// Only groups hostile to this one count, using the group's enemies when grouped and player
        /// affiliation otherwise; within the group's fight range it is a threat, and beyond it only
        /// while not hiding.
        /// </summary>
        public bool IsAThreat(Group group)
        {
            var enemyFraction = IsInGroup 
                ? _group.EnemiesProvider.IsEnemy(group) 
                : group.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile;
            if (!enemyFraction)
            {
                return false;
            }
            if (group.FightRange >= Vector3.Distance(Position, group.Position))
            {
                return true;
            }

            return !group.IsHiding();
        }

        private ScritableObjectData.Face.FaceData _faceData;
        
        /// <summary>
        /// Looked up once by FaceId and cached; later FaceId changes are not picked up.
        /// </summary>
        public ScritableObjectData.Face.FaceData FaceData =>
            _faceData ??= FacesData.Instance.GetFaceById(CharacterInfo.FaceId);

        public void FindBestHouse()
        {
            _houseAssigner.RequestClosestHouse(this);
        }
        public CharacterInfo CharacterInfo => _characterInfo;
        public Flashlight Flashlight => _flashlight;
        public CharacterTextureRandomizer CharacterTextureRandomizer => _characterTextureRandomizer;

        public VehicleModule VehicleModule => _vehicleModule;

        public ShotRaycaster ShotRaycaster => _shotRaycaster;

        public CharacterFightHandler FightModule { get; private set; }

        public ShelterFinder ShelterFinder { get; private set; }

        public Group Group => _group;
        public IGroup IGroup => Group;
        public ResourceInHandModule ResourceInHandModule => _resourceInHandModule;

        public WorkModule WorkModule => _workModule;

        /// <summary>
        /// Gives IAttackable the Unity object name.
        /// </summary>
        string IAttackable.name => base.name;

        /// <summary>
        /// Must be paired with DisposeHpEvents to remove these handlers again.
        /// </summary>
        public void InitHpEvents()
        {
            Health.OnHealthSubtracted += OnHpSubtracted;
            Health.OnHealthAdded += OnHpAdded;
        }

        public void DisposeHpEvents()
        {
            Health.OnHealthSubtracted -= OnHpSubtracted;
            Health.OnHealthAdded -= OnHpAdded;
        }

        private void OnHpSubtracted(SubtractionHpReason subtractionReason, float subtractedValue)
        {
            // Every HP loss is sent as a signal carrying the amount, the HP left after the loss
            // and the reason.
            _signalBus.Fire(new CharacterHpSubtractedSignal(this, new HpSubtractData(subtractedValue, Health.Hp, subtractionReason)));
        }
        private void OnHpAdded(float addedValue)
        {
        }
    }
}

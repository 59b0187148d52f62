/*
 * A resource crate lying in or carried through the world. CustomFactory instantiates the prefab
 * under a shared "Resources" parent and calls OnCreated, which assigns an id, position, crate and
 * map icon. Changing Character, TargetingCharacter or IsPartOfAreaWork refreshes that icon, which
 * is shown only while a squad could collect the resource. Drop returns a carried resource to the
 * terrain and announces it. Destroy records a single reason before Unity removes the object, and
 * OnDestroyExplicitly then notifies OnResourceDestroyed listeners.
 */
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using GameInput;
using Gameplay.LevelOfDetail;
using Gameplay.Signals;
using Gameplay.GameResources;
using GameInput.Interfaces;
using JetBrains.Annotations;
using Serialization.Data;
using UnityEngine;
using Data.Resorces;
using UI.MapIcons;
using Core;
using System;
using Gameplay.InGameResources;
using MapOperator.Runtime.Utils.Extensions;
using Zenject;

namespace Gameplay.GameResources
{
    [RequireComponent(typeof(BoxCollider))]
    public class Resource : ExtendedMonoBehavior, IClickable
    {
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<ResourceCrate, Vector3, Resource>
        {

        }

        /// <summary>
        /// Zenject factory that does the real construction; OnCreated must run right after
        /// instantiation because the property setters and icon logic rely on the icon it creates.
        /// </summary>
        [UsedImplicitly]
        public class CustomFactory : IFactory<ResourceCrate, Vector3, Resource>
        {
            private readonly DiContainer _container;
            private readonly PrefabConfig _prefabConfig;
            private readonly Transform _parent;

            public CustomFactory(DiContainer container, PrefabConfig prefabConfig)
            {
                _container = container;
                _prefabConfig = prefabConfig;

                // One parent object per factory instance groups every resource it spawns in the
                // hierarchy.
                _parent = _container.CreateEmptyGameObject("Resources").transform;
            }

            public Resource Create(ResourceCrate param1, Vector3 param2)
            {
                Resource resource = _container.InstantiatePrefabForComponent<Resource>(_prefabConfig.resource, _parent);
                resource.OnCreated(param1, param2);
                return resource;
            }
        }

        /// <summary>
        /// Stored by Destroy and printed when the object is destroyed; None means no destroy has
        /// been requested yet.
        /// </summary>
        public enum DestroyReason
        {
            None,
            ReturnedToResourceContainer,
            PickedBySquad,
            RefilledAmmunition,
            GivenToProductionWork,
            IncorrectParameter,
            AssignedAsWeaponToMember,
            AssignedAsGearToMember,
            ReturnedToBuilding,
            AddedToWorkWithCost,
            GivenToDefenseWork,
            ConsoleCommand
        }


        [SerializeField]
        private MeshRenderer meshRender;

        /// <summary>
        /// OnEnable and OnDisable check this for null and skip the subscription while it is unset.
        /// </summary>
        [Inject]
        private OnLodChangeSignal _onLodChangeSignal;

        [Inject]
        private ResourceIconFactory _resourceIconFactory;

        [Inject]
        private IdProvider _idProvider;

        [Inject]
        private SignalBus _signalBus;

        public string ID { get; private set; }


        private ResourceCrate _resourceCrate;

        private ResourceIcon _resourceIcon;

        /// <summary>
        /// True only when the resource is not part of area work, nobody holds it and nobody is
        /// walking to take it.
        /// </summary>
        public bool CanBeCollectedBySquad => !IsPartOfAreaWork && CanBePickedUp;
        private bool _canBeCollectedBySquad;

        private bool _isPartOfAreaWork;

        public bool IsPartOfAreaWork
        {
            get => _isPartOfAreaWork;
            set
            {
                // Equal values return early so the icon is not refreshed needlessly.
                if (_isPartOfAreaWork == value)
                    return;
                _isPartOfAreaWork = value;
                UpdateCollectingState();
            }
        }

        public event Action<Resource> OnResourceDropped;
        public event Action<Resource> OnResourceDestroyed;

        public ResourceCrate ResourceCrate => _resourceCrate;

        /// <summary>
        /// Becomes true on the first Destroy call, because a None argument is replaced with
        /// IncorrectParameter before being stored.
        /// </summary>
        public bool IsDestroying => _destroyReason != DestroyReason.None;

        public Character Character
        {
            get => _character;
            private set
            {
                if(_character == value)
                    return;
                _character = value;
                UpdateCollectingState();
            }
        }
        private Character _character;

        public Character TargetingCharacter
        {
            get => _targetingCharacter;
            set
            {
                if (_targetingCharacter == value)
                    return;
                _targetingCharacter = value;
                UpdateCollectingState();
            }
        }
        private Character _targetingCharacter;

        public bool CanBePickedUp => Character == null && TargetingCharacter == null;

        public int ClickPriority => 0;

        private DestroyReason _destroyReason;
        private Group _blockedGroup;

        private void OnEnable()
        {
            if (_onLodChangeSignal != null)
            {
                _onLodChangeSignal.OnLodChange += OnLodChanged;
            }
        }
        
        private void OnDisable()
        {
            if (_onLodChangeSignal != null)
            {
                _onLodChangeSignal.OnLodChange -= OnLodChanged;
            }
        }

        private bool CanBeCollectedBySquadFunc()
        {
            return CanBeCollectedBySquad;
        }

        /// <summary>
        /// Requires _resourceIcon, so Character, TargetingCharacter and IsPartOfAreaWork must not
        /// change before OnCreated has run.
        /// </summary>
        private void UpdateCollectingState()
        {
            _resourceIcon.RefreshActivationState();
        }

        public void Destroy(DestroyReason destroyReason)
        {
            // A None reason is logged and swapped for IncorrectParameter, so IsDestroying still
            // reports true afterwards.
            if(destroyReason == DestroyReason.None)
            {
                LogPrinter.PrintLogError("Invoked Destroy resource with : Destroy Reason - None");
                destroyReason = DestroyReason.IncorrectParameter;
            }
               
            // A second call is logged and ignored, which keeps the first reason.
            if (_destroyReason != DestroyReason.None)
            {
                LogPrinter.PrintLogError("Trying to destroy resource second time");
                return;
            }

            // Unity defers object destruction to the end of the frame, so the reason stored on the
            // next line is already set when OnDestroy logs it.
            Destroy(gameObject);
            _destroyReason = destroyReason;
        }

        public void Drop()
        {
            // The targeting claim is cleared only if it belongs to the current holder, so another
            // character's claim survives the drop.
            if (TargetingCharacter == Character)
                TargetingCharacter = null;
            Character = null;

            var trans = transform;
            // Detaching from the carrier and resetting rotation leaves the crate upright in world
            // space.
            trans.SetParent(null);
            trans.rotation = Quaternion.identity;

            var position = trans.position;
            // Only Y changes: it takes the terrain height sampled at the current X and Z.
            position = position.SetY(Terrain.activeTerrain.SampleHeight(position));
            trans.position = position;

            // The signal carries the snapped ground position; OnResourceDropped then passes this
            // instance to direct subscribers.
            _signalBus.Fire(new ResourceDroppedSignal(_resourceCrate.ResourceID, position, ResourceDroppedSignal.DropPlaceType.Ground));
            OnResourceDropped?.Invoke(this);
        }
        /// <summary>
        /// Only records the holder, which hides the icon through UpdateCollectingState. Parenting
        /// to the carrier is not done here.
        /// </summary>
        public void PickUp(Character character)
        {
            Character = character;
        }

        
        public void OnLodChanged(int level)
        {
            // The mesh is visible only at LOD levels 2 and 3 and hidden at every other level. The
            // map icon is unaffected.
            meshRender.gameObject.SetActive(level == 2 || level == 3);
        }

        public void BlockCollectingFor(Group group)
        {
            // Only one group can be blocked at a time, so blocking a second group replaces the
            // first.
            _blockedGroup = group;
        }

        public bool IsBlockedFor(Group group)
        {
            return _blockedGroup == group;
        }

        public void UnblockCollectingFor(Group group)
        {
            // Clears the block whatever group is passed.
            _blockedGroup = null;
        }

        protected override void OnDestroyExplicitly()
        {
            OnResourceDestroyed?.Invoke(this);
            // Subscribers are dropped after the single notification so the destroyed resource no
            // longer references them.
            OnResourceDestroyed = null;
        }

        protected override void OnDestroy()
        {
            LogPrinter.PrintLog($"Destroyed resource - {_destroyReason}", null, null, true);
            base.OnDestroy();
        }

        public void OnReleasedPrimary<T>(T cursor) where T : ICursor
        {

        }

        public void OnReleasedSecondary<T>(T cursor) where T : ICursor
        {

        }

        public void ShowInfoPanel()
        {
            
        }


        /// <summary>
        /// The position is added to the prefab's own position, plus half the mesh height so the
        /// mesh rests on the point. The icon sits another half height up, at the top of the mesh.
        /// Example: extents.y 0.5 and position (10,0,5) from a prefab at the origin put the
        /// resource at (10,0.5,5) and the icon at (10,1,5).
        /// </summary>
        private void OnCreated(ResourceCrate crate, Vector3 position)
        {
            ID = _idProvider.GetNextId();
            var trans = transform;
            trans.position += position +new Vector3(0, meshRender.bounds.extents.y, 0);
            _resourceCrate = crate;
            
            _resourceIcon = _resourceIconFactory.Create(_resourceCrate.ResourceID, _resourceCrate.Quantity,
                trans.position + new Vector3(0, meshRender.bounds.extents.y, 0),
                trans);
            // The icon re-evaluates this condition on each refresh, so it shows only while
            // CanBeCollectedBySquad holds.
            _resourceIcon.AddConditionToShow(CanBeCollectedBySquadFunc);
            // Runs after the icon exists, which gives it a correct initial visibility.
            UpdateCollectingState();
        }
        
        public SerializedData Serialize()
        {
            // The stored value is the crate's normalized quantity, not the true quantity.
            var resourceQuantity = new ResourceQuantity(ResourceCrate.ResourceID, ResourceCrate.Quantity);
            return new SerializedData(ID, resourceQuantity, transform.position);
        }

        public void Deserialize(SerializedData data)
        {
            // Only the ID is applied here; the other fields of the data are not read by this
            // method.
            ID = data.ID;
        }

        public class SerializedData
        {
            public readonly string ID;
            public readonly ResourceQuantity ResourceQuantity;
            public readonly Vector3 Position;

            public SerializedData(string id, ResourceQuantity resourceQuantity, Vector3 position)
            {
                ID = id;
                ResourceQuantity = resourceQuantity;
                Position = position;
            }
        }
    }
}

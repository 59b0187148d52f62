/*
 * Drives one inventory slot in the UI: it shows a resource crate's icon, a rounded quantity and a
 * localized tooltip, and turns pointer clicks into events. A holder such as a storage panel spawns
 * it from the nested pool and fills it with SetResourceCrates or SetSoldierResourceCrate. The
 * holder then sets the description flags and calls ResetTooltipText so the tooltip shows them.
 * Dragging goes through the DragCaller, whose start and end events are wired to the injected
 * DragController in Awake and unwired in OnDestroy. SetEmpty and Hide both drop the crate
 * reference, and the tooltip and double-click paths check that reference before using it.
 */
using System;
using Controllers.Dragging;
using Data.Resorces;
using Gameplay.GameResources;
using Gameplay.Units;
using Gameplay.Units.Equipment;
using JetBrains.Annotations;
using Language;
using UI.InfoPanels.NestedUIElements;
using UI.InfoPanels.SquadPanelScripts;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace UI.InfoPanels
{
    public class ResourcePanel : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private GameObject resourceLabel;
        
        [SerializeField]
        private TMPro.TextMeshProUGUI resourceValue;
        
        [SerializeField]
        private Image resourceImage;
        
        [SerializeField]
        private Image backgroundImage;
        
        [SerializeField]
        private TooltipTriggerUI tooltipTrigger;

        [SerializeField] 
        private Image resourceDepletion;
        
        [SerializeField]
        private DragCaller dragCaller;
        
        [SerializeField]
        private Color grayedOutColor;

        /// <summary>
        /// SetBackgroundVisibility switches between these two colours; only the alpha differs, so
        /// the Image itself stays enabled.
        /// </summary>
        private Color _regularBackgroundColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        private Color _invisibleBackgroundColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        private ResourceCrate _resourceCrate;
        /// <summary>
        /// Returns whichever container was set last, by SetResourceContainer or SetResourceCrates;
        /// SetSoldierResourceCrate sets it to null.
        /// </summary>
        public Gameplay.GameResources.ResourcesContainer ResourcesContainer
        {
            get { return _resourcesContainer; }
        }

        private const string emptyResourceKey = "res_none";

        public string ResourceTypeName { get; private set; }
        public DragCaller DragCaller => dragCaller;
        public IResourcePanelsHolder ResourcePanelsHolder => _resourcePanelsHolder;
        public ResourceCrate ResourceCrate => _resourceCrate;
        /// <summary>
        /// Unrounded amount last passed to SetResourceValue; the label shows a rounded-up form of
        /// it.
        /// </summary>
        public float Quantity { get; private set; }

        private string _attackSpeedText;
        private string _rangeText;
        private string _damageText;

        private string _emptyResource;

        private Material _activeMaterial;
        private Material _backgroundMaterial;

        private DragController _dragController;
        private ResourcesContainer _resourcesContainer;
        private ItemsContainer _itemsContainer;

        private IResourcePanelsHolder _resourcePanelsHolder;

        private WeaponTranslationContainer _weaponTranslationContainer;

        #region Events

        /// <summary>
        /// Raised on a double click only while the panel holds a non-empty crate, and receives that
        /// crate.
        /// </summary>
        public event Action<ResourceCrate> OnDoubleClick;
        /// <summary>
        /// Raised on every right click, whether or not a crate is held; StoragePanel subscribes
        /// when it spawns the panel.
        /// </summary>
        public event Action<ResourcePanel> OnSecodaryClick;

        #endregion

        #region DescriptionFlags

        /// <summary>
        /// Each flag adds one localized usage hint to the tooltip, but only from the next
        /// ResetTooltipText call onward.
        /// </summary>
        private bool _shouldShowDropDescription;
        private bool _shouldShowUseDescription;
        private bool _shouldShowDiscardDescription;

        #endregion

        #region LanguageKeys

        private const string DescriptionDropKeyID = "Code.ResourcePanelDescriptionDrop";
        private const string DescriptionAssignUseKeyID = "Code.ResourcePanelDescriptionAssignUse";
        private const string DescriptionDiscardKeyID = "Code.ResourcePanelDescriptionDiscard";
        private const string HpTextKey = "Code.hitpointsText";
        #endregion

        #region Zenject

        /// <summary>
        /// Awake builds delegates on _dragController, so this injection has to run before Awake.
        /// </summary>
        [Inject]
        public void Construct(DragController dragController, WeaponTranslationContainer weaponTranslationContainer)
        {
            _dragController = dragController;
            _weaponTranslationContainer = weaponTranslationContainer;
        }

        public void SetResourcePanelsHolder(IResourcePanelsHolder resourcePanelsHolder)
        {
            _resourcePanelsHolder = resourcePanelsHolder;
        }

        public void SetResourceContainer(ResourcesContainer resourcesContainer)
        {
            _resourcesContainer = resourcesContainer;
        }

        public void SetItemsContainer(ItemsContainer itemsContainer)
        {
            _itemsContainer = itemsContainer;
        }

        public void SetShowDropDescriptionStatus(bool status)
        {
            _shouldShowDropDescription = status;
        }

        public void SetShowUseDescriptionStatus(bool status)
        {
            _shouldShowUseDescription = status;
        }

        public void SetShowDiscardDescriptionStatus(bool status)
        {
            _shouldShowDiscardDescription = status;
        }

        #endregion
        
        /// <summary>
        /// Clearing the material removes any effect from the material captured in Awake, and the
        /// serialized grayedOutColor tints the icon; Unlock restores both.
        /// </summary>
        public void Lock()
        {
            resourceImage.material = null;
            resourceImage.color = grayedOutColor;
        }

        public void Unlock()
        {
            resourceImage.material = _activeMaterial;
            resourceImage.color = Color.white;
        }

        public void SetBackgroundVisibility(bool isVisible)
        {
            if (isVisible)
            {
                backgroundImage.color = _regularBackgroundColor;
            }
            else
            {
                backgroundImage.color = _invisibleBackgroundColor;
            }
        }

        /// <summary>
        /// True only when the holder is a SoldierPanel with HasCharacter true; any other holder, or
        /// none, gives false.
        /// </summary>
        public bool IsCharacterPanel()
        {
            return ResourcePanelsHolder is SoldierPanel {HasCharacter: true};
        }
        
        /// <summary>
        /// Caches the localized empty-slot text and the icon's starting material, which Unlock
        /// restores later. The drag wiring runs both ways: the caller reports begin and end to the
        /// controller, and the controller reports cancellation back to the caller.
        /// </summary>
        private void Awake()
        {
            ResourceTypeName = null;

            tooltipTrigger.Init();
            _emptyResource = LEManager.Get(emptyResourceKey, false);
            SetTooltip(_emptyResource);
            _activeMaterial = resourceImage.material;

            dragCaller.OnDragStart += _dragController.HandleDragBegin;
            dragCaller.OnDragEnd += _dragController.HandleDragEnd;
            _backgroundMaterial = backgroundImage.material;
            _dragController.OnDragCanceled += dragCaller.HandleDragCanceled;
        }

        /// <summary>
        /// Removes the three subscriptions added in Awake, so the controller stops calling into
        /// this panel's caller once it is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            dragCaller.OnDragStart -= _dragController.HandleDragBegin;
            dragCaller.OnDragEnd -= _dragController.HandleDragEnd;
            _dragController.OnDragCanceled -= dragCaller.HandleDragCanceled;
        }

        internal void SetResourceType(ResourceID resourceId)
        {
            ResourceTypeName = resourceId.ToString();
        }

        /// <summary>
        /// Fills the slot from a storage container. Only the res_unknown placeholder has its
        /// DragCaller component disabled; callers set the block status separately through
        /// DragCaller.SetStatus. quantity drives the label and can differ from the crate's own
        /// amount, because SquadStoragePanel shows one unit per slot.
        /// </summary>
        public void SetResourceCrates(ResourceCrate resourceCrate, float quantity,
            ResourcesContainer resourcesContainer)
        {
            dragCaller.enabled = resourceCrate.ResourceID != ResourceID.res_unknown;
            _resourceCrate = resourceCrate;
            _resourcesContainer = resourcesContainer;
            SetResourceValue(quantity);
            SetIcon(ResourcesDataContainer.Instance.GetResourceDataByType(resourceCrate.ResourceID).SpriteUI);
            ResetTooltipText();
        }

        /// <summary>
        /// Rebuilds the tooltip from scratch for the current crate, so call it again after changing
        /// the flags or the items container. With no crate it returns and leaves the previous
        /// tooltip in place. The parts come in this order: name or weapon info, magazine text for
        /// non-melee weapons, gear hit points, then a blank line and each enabled hint.
        /// </summary>
        public void ResetTooltipText()
        {
            if (_resourceCrate is null) return;
            
            var resourceData = ResourcesDataContainer.Instance.GetResourceDataByType(_resourceCrate.ResourceID);
            var finalTooltipText = PrepareTooltip(resourceData);

            if (resourceData is Weapon weapon && !weapon.IsMeleeWeapon())
            {
                finalTooltipText += _weaponTranslationContainer.GetMagazineCapacityText(weapon);
            }

            // Hit points come from the items container's gear handler, not from the crate, so they
            // are added only for non-default gear and only after SetItemsContainer has supplied a
            // container.
            if (resourceData is Gear gear &&
                !gear.IsDefaultGear() &&
                _itemsContainer != null)
            {
                var currentGearHp = _itemsContainer.GearHandler.CurrentGearHp;
                
                finalTooltipText += "\n";
                finalTooltipText += $"{LEManager.Get(HpTextKey, false)}: {currentGearHp.ToString()}";
            }
            
            // This newline plus the newline each hint adds leaves a blank line before the hints;
            // with drop and discard on, the text ends as "\n" + "\n" + drop + "\n" + discard.
            if (_shouldShowDropDescription || _shouldShowUseDescription || _shouldShowDiscardDescription)
            {
                finalTooltipText += "\n";
            }

            if (_shouldShowDropDescription)
            {
                finalTooltipText += "\n";
                finalTooltipText += LEManager.Get(DescriptionDropKeyID, false);
            }
            
            if (_shouldShowUseDescription)
            {
                finalTooltipText += "\n";
                finalTooltipText += LEManager.Get(DescriptionAssignUseKeyID, false);
            }

            if (_shouldShowDiscardDescription)
            {
                finalTooltipText += "\n";
                finalTooltipText += LEManager.Get(DescriptionDiscardKeyID, false);
            }

            SetTooltip(finalTooltipText);
        }

        /// <summary>
        /// Fills a slot with a soldier's own equipment, taking the label value from the crate
        /// itself. SetStatus(true) blocks drag, as in BlockDrag, so only the basic melee weapon and
        /// the default wear are blocked and every other item can be dragged.
        /// </summary>
        public void SetSoldierResourceCrate(ResourceCrate resourceCrate, float ammo)
        {
            dragCaller.SetStatus(resourceCrate.ResourceID == ResourceID.eq_basic_melee_weapon
                                 || resourceCrate.ResourceID == ResourceID.eq_wear_default);
            _resourceCrate = resourceCrate;
            _resourcesContainer = null;
            SetResourceValue(_resourceCrate.Quantity);
            SetIcon(ResourcesDataContainer.Instance.GetResourceDataByType(resourceCrate.ResourceID).SpriteUI);
            ResetTooltipText();
        }

        public void BlockDrag()
        {
            dragCaller.SetStatus(true);
        }

        public void SetImageMaterial(Material newMaterial)
        {
            resourceImage.material = newMaterial;
        }

        public void SetImageColor(Color newColor)
        {
            resourceImage.color = newColor;
        }

        public void SetDepletionFill(float newFill)
        {
            resourceDepletion.fillAmount = newFill;
        }

        public void SetRaycastTarget(bool isOn)
        {
            backgroundImage.raycastTarget = isOn;
        }

        public void TriggerValueVisibility(bool visible)
        {
            resourceValue.gameObject.SetActive(visible);
        }

        public void TriggerDepletionVisibility(bool visible)
        {
            resourceDepletion.gameObject.SetActive(visible);
        }
        
        /// <summary>
        /// Rounds up to one decimal for display while Quantity keeps the raw value. For example,
        /// 2.34 becomes 23.4, then 24, and shows as "2.4". A value of 3 shows as "3" because "0.#"
        /// drops a zero decimal, and 0.01 shows as "0.1".
        /// </summary>
        private void SetResourceValue(float amount)
        {
            Quantity = amount;
            resourceValue.text = (Mathf.Ceil(amount * 10) / 10).ToString("0.#");
        }

        /// <summary>
        /// Turning the Image back on matters because SetEmpty disables it when it clears the
        /// sprite.
        /// </summary>
        public void SetIcon(Sprite spriteUI)
        {
            resourceImage.sprite = spriteUI;
            resourceImage.enabled = true;
        }

        private void SetTooltip(string resourceName)
        {
            tooltipTrigger.SetId(resourceName);
        }

        /// <summary>
        /// For weapons, the plain translated name is replaced by the weapon info text. For gear,
        /// the name stays and a second line is looked up under the translation key plus
        /// "_description".
        /// </summary>
        private string PrepareTooltip(ResourceData resourceData)
        {
            const string descriptionSuffix = "_description";
            var result = LEManager.Get(resourceData.GetTranslationKey(), true);

            if (resourceData is Weapon weapon)
            {
                result = _weaponTranslationContainer.GetWeaponInfoText(weapon);
            }
            
            if (resourceData is Gear gear)
            {
                result += "\n" + LEManager.Get(gear.GetTranslationKey() + descriptionSuffix, false);
            }

            return result;
        }

        /// <summary>
        /// Clears the contents but leaves the GameObject active; Hide is the variant that also
        /// deactivates it. With the crate cleared, ResetTooltipText and double clicks do nothing
        /// until a new crate is set.
        /// </summary>
        internal void SetEmpty()
        {
            _resourceCrate = null;
            resourceImage.sprite = null;
            resourceImage.enabled = false;
            resourceValue.text = null;
            SetTooltip(_emptyResource);
        }

        internal void Show()
        {
            gameObject.SetActive(true);
        }

        internal void Hide()
        {
            _resourceCrate = null;
            gameObject.SetActive(false);
        }

        #region EventHandling

        /// <summary>
        /// The two checks are independent, so a right-button double click on a filled slot raises
        /// both events.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                OnSecodaryClick?.Invoke(this);
            }
            
            if (eventData.clickCount == 2 && _resourceCrate != null && !_resourceCrate.IsEmpty())
            {
                OnDoubleClick?.Invoke(_resourceCrate);
            }
        }
        #endregion
        
        

        #region Pool
        /// <summary>
        /// Pool that the holders spawn from; StoragePanel keeps the spawned panels in its own list
        /// and reuses them by index rather than despawning them.
        /// </summary>
        [UsedImplicitly]
        public class Pool : MonoMemoryPool<ResourcePanel>{}

        #endregion
    }
}

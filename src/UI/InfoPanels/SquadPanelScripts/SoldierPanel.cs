/*
 * Shows one squad slot: a soldier's face, health, driver and treatment icons, experience rank, and
 * two pooled resource panels for weapon and gear. SetSolder binds a character and subscribes to
 * its item, ammunition, health, experience, vehicle and enterable events, each of which redraws
 * its part of the slot; ClosePanel removes exactly those subscriptions.
 * SetSoldierWithoutSubscribing draws a one-off snapshot and hides the replenish button.
 * DisplayEmpty resets the visuals to defaults, and ClearPanel does that and then unbinds the
 * character. Drag events from the DragCaller go to a DragController while one is set.
 */
using System;
using Controllers.Dragging;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Towers;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using Game;
using JetBrains.Annotations;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utilities;
using Zenject;
using UI.Tooltips;
using ScritableObjectData.Face;
using Sirenix.OdinInspector;
using Controllers;
using UI.InfoPanels.NestedUIElements;

namespace UI.InfoPanels.SquadPanelScripts
{
	public class SoldierPanel : MonoBehaviour, IResourcePanelsHolder
	{
		[SerializeField] private Image face;
		[SerializeField] private Image faceDirt;
		[SerializeField] private Image soldierHP;
		[SerializeField] private Image driverIcon;
		[SerializeField] private Material ammoPresentMaterial;
		[SerializeField] private Material ammoDepletedMaterial;
		[SerializeField] private Material gearPresentMaterial;
		[SerializeField] private Material defaultFaceMaterial;
		[SerializeField] private Color meleeWeaponColor;
		[SerializeField] private Color defaultGearColor;
		[SerializeField] private Sprite defaultWeapon;
		[SerializeField] private Sprite defaultGear;
		[SerializeField] private EventTriggerComponent tooltipTrigger;
		[SerializeField] private TooltipTriggerUI replanishTooltipTrigger;
		[SerializeField] private Transform weaponGearParent;
		[SerializeField] private Image experienceRank;
		[SerializeField] private Button replenishButton;
		[SerializeField] private DragCaller dragCaller;
		[SerializeField] private RectTransform rectTransform;
		[SerializeField] private Image treatmentIcon;

		/// <summary>
		/// Awake spawns both item panels from this pool, so it depends on injection having filled
		/// this field first.
		/// </summary>
		private ResourcePanel.Pool _resourcePanelsPool;
		private Sprite _defaultFace;

		private const string replanishTextKey = "Simple_Tooltip_Desc_Replenish";
		private ItemsContainer _itemsContainer;
		private ResourcePanel _weapon;
		private ResourcePanel _gear;
		private ResourceCrate _soldiersAmmunition;
		private SquadMemberTooltip _soldiersTooltip;
		/// <summary>
		/// DisplayEmpty sets this flag and either set method clears it. While it is true, the
		/// tooltip neither shows nor hides.
		/// </summary>
		private bool _isEmpty;

		/// <summary>
		/// This is a public delegate field that owners assign directly. The replenish button
		/// invokes it.
		/// </summary>
		public System.Action OnReplenishClicked;

		private DragController _dragController;
		private GameConfig _gameConfig;
		private FoodConsumingConfig _foodConsumingConfig;
		
		public Character Character { get; private set; }
		public Group Group { get; private set; }
		public SpecificPanelInfo ParentInfoPanel { get; set; }
		public ItemsContainer ItemsContainer => _itemsContainer;
		public RectTransform RectTransform => rectTransform;
		public DragCaller DragCaller => dragCaller;
		public bool HasCharacter => Character != null;
		public int OrderIndex { get; private set; }

		[UsedImplicitly]
		public class Factory : Factory<SoldierPanel>
		{
		}

		[Inject]
		public void Inject(ResourcePanel.Pool resourcePanelsPool, GameConfig gameConfig, FoodConsumingConfig foodConsumingConfig)
		{
			_resourcePanelsPool = resourcePanelsPool;
			_gameConfig = gameConfig;
			_foodConsumingConfig = foodConsumingConfig;
		}
		
		private void Awake()
		{
			_defaultFace = FacesData.Instance.GetDefaultFace().Face;

			var replanishText = Language.LEManager.Get(replanishTextKey);
			replanishTooltipTrigger.SetId(replanishText);

			// The weapon panel hides its numeric value and shows a depletion fill that starts at
			// zero. Unlike the gear panel, it is made a raycast target.
			_weapon = _resourcePanelsPool.Spawn();
			_weapon.transform.SetParent(weaponGearParent);
			_weapon.transform.localScale = Vector3.one;
			_weapon.TriggerValueVisibility(false);
			_weapon.TriggerDepletionVisibility(true);
			_weapon.SetDepletionFill(0f);
			_weapon.SetResourcePanelsHolder(this);
			_weapon.SetRaycastTarget(true);

			// The gear panel starts in the default gear colour with no material, which is the same
			// look RefreshGearHp restores for default gear.
			_gear = _resourcePanelsPool.Spawn();
			_gear.transform.SetParent(weaponGearParent);
			_gear.transform.localScale = Vector3.one;
			_gear.TriggerValueVisibility(false);
			_gear.TriggerDepletionVisibility(true);
			_gear.SetDepletionFill(0f);
			_gear.SetImageColor(defaultGearColor);
			_gear.SetImageMaterial(null);
			_gear.SetResourcePanelsHolder(this);

			replenishButton.onClick.AddListener(HandleReplenishClicked);
			tooltipTrigger.OnPointerEnterAction += ShowTooltip;
			tooltipTrigger.OnPointerExitAction += HideTooltip;
		}

		/// <summary>
		/// Only the button, drag and tooltip hooks are removed here. Character subscriptions are
		/// removed by ClosePanel.
		/// </summary>
		private void OnDestroy()
		{
			replenishButton.onClick.RemoveListener(HandleReplenishClicked);
			
			DisposeDragController();

			tooltipTrigger.OnPointerEnterAction -= ShowTooltip;
			tooltipTrigger.OnPointerExitAction -= HideTooltip;
		}

		/// <summary>
		/// The caller's start and end events go straight to the controller's handlers until
		/// DisposeDragController detaches them.
		/// </summary>
		public void SetDragController(DragController dragController)
		{
			_dragController = dragController;

			dragCaller.OnDragStart += _dragController.HandleDragBegin;
			dragCaller.OnDragEnd += _dragController.HandleDragEnd;
		}

		public void DisposeDragController()
		{
			// This returns early when no controller is set, so OnDestroy can call it
			// unconditionally.
			if (_dragController == null) return;

			dragCaller.OnDragStart -= _dragController.HandleDragBegin;
			dragCaller.OnDragEnd -= _dragController.HandleDragEnd;
		
			_dragController = null;
		}

		public void SetParentInfoPanel(SpecificPanelInfo infoPanel)
		{
			ParentInfoPanel = infoPanel;
		}
		
		/// <summary>
		/// Each subscription here has a matching removal in ClosePanel, so the panel should be
		/// closed before it is bound to another soldier.
		/// </summary>
		public void SetSolder(Character soldier)
		{
			Character = soldier;
			_itemsContainer = soldier.ItemsContainer;
			_itemsContainer.OnItemsUpdated += RefreshItems;
			_itemsContainer.WeaponHandler.OnWeaponChange += RefreshItems;
			_itemsContainer.GearHandler.OnGearChange += RefreshItems;
			_itemsContainer.GearHandler.OnGearHpUpdated += HandleGearHpUpdated;
			_gear.SetItemsContainer(_itemsContainer);

			// This must be assigned before RefreshItems runs, because RefreshItems passes the
			// ammunition quantity to the weapon panel.
			_soldiersAmmunition = soldier.ItemsContainer.AmmunitionHandler.Ammunition;
			_soldiersAmmunition.OnChangeQuantity += RefreshAmmunition;

			RefreshAmmunition();
			RefreshItems();
			_weapon.gameObject.SetActive(true);
			_gear.gameObject.SetActive(true);
			faceDirt.gameObject.SetActive(true);
			face.color = Color.white;
			// This clears the default face material that DisplayEmpty applies.
			face.material = null;
			
			// The icon is drawn once now and then kept current by the driver-changed event.
			RefreshDriverIcon(Character.VehicleModule.IsDriver);
			Character.VehicleModule.OnIsDriverChanged += RefreshDriverIcon;

			Character.Health.OnHealthUpdated += RefreshHealth;
			
			Character.OnEnteredEnterable += RefreshTreatedIcon;
			Character.OnExitedEnterable += DisableTreatmentIcon;
			
			// RefreshHealth also updates the treatment icon from the character's current
			// enterable.
			RefreshHealth();
			
			Character.CharacterExperience.OnLeveledUp += RefreshExperience;
			RefreshExperience();

			_isEmpty = false;
		}

		/// <summary>
		/// This does the same drawing as SetSolder but makes no event subscriptions, so the view
		/// stays as it was at this call. ClosePanel still clears the references afterwards because
		/// Character is set.
		/// </summary>
		public void SetSoldierWithoutSubscribing(Character soldier)
		{
			Character = soldier;
			_itemsContainer = soldier.ItemsContainer;

			_soldiersAmmunition = soldier.ItemsContainer.AmmunitionHandler.Ammunition;

			RefreshAmmunition();
			RefreshItems();
			_weapon.gameObject.SetActive(true);
			_gear.gameObject.SetActive(true);
			faceDirt.gameObject.SetActive(true);
			face.color = Color.white;
			
			driverIcon.gameObject.SetActive(soldier.VehicleModule.IsDriver);
			
			RefreshHealth();
			RefreshExperience();

			replenishButton.gameObject.SetActive(false);
			
			_isEmpty = false;
		}

		public void SetGroup(Group group)
		{
			Group = group;
		}
		
		/// <summary>
		/// The argument is ignored; IsDriver is read from the bound character instead.
		/// </summary>
		private void RefreshDriverIcon(bool isDriver)
		{
			driverIcon.gameObject.SetActive(Character.VehicleModule.IsDriver);
		}

		public void ClosePanel()
		{
			// When nothing is bound this returns early, so repeated closes, or closing an empty
			// slot, do nothing.
			if (Character == null)
			{
				return;
			}

			_soldiersAmmunition.OnChangeQuantity -= RefreshAmmunition;
			_itemsContainer.OnItemsUpdated -= RefreshItems;
			_itemsContainer.WeaponHandler.OnWeaponChange -= RefreshItems;
			_itemsContainer.GearHandler.OnGearChange -= RefreshItems;
			_itemsContainer.GearHandler.OnGearHpUpdated -= HandleGearHpUpdated;
			Character.Health.OnHealthUpdated -= RefreshHealth;
			Character.CharacterExperience.OnLeveledUp -= RefreshExperience;
			Character.VehicleModule.OnIsDriverChanged -= RefreshDriverIcon;
			Character.OnEnteredEnterable -= RefreshTreatedIcon;
			Character.OnExitedEnterable -= DisableTreatmentIcon;
			// The references are dropped after unsubscribing, which makes the null checks in
			// RefreshAmmunition, RefreshItems, RefreshGearHp and RefreshHealth return early.
			_itemsContainer = null;
			_soldiersAmmunition = null;
			Character = null;
		}

		public void DisplayEmpty()
		{
			// The tooltip is hidden before _isEmpty is set, because HideTooltip does nothing once
			// the slot is marked empty.
			HideTooltip(null);
			
			face.sprite = _defaultFace;
			face.material = defaultFaceMaterial;
			faceDirt.gameObject.SetActive(false);
			driverIcon.gameObject.SetActive(false);

			_weapon.SetIcon(defaultWeapon);
			_weapon.SetImageColor(meleeWeaponColor);
			_weapon.SetImageMaterial(null);
			_weapon.SetDepletionFill(0f);
			// Both item panels are blocked from dragging while the slot is empty.
			_weapon.BlockDrag();

			_gear.SetIcon(defaultGear);
			_gear.SetImageColor(defaultGearColor);
			_gear.SetImageMaterial(null);
			_gear.SetDepletionFill(0f);
			_gear.BlockDrag();

			experienceRank.gameObject.SetActive(false);

			// A zero fill is what a soldier at full health shows, since RefreshHealth fills the
			// bar with the missing share of health.
			soldierHP.fillAmount = 0;

			_isEmpty = true;
		}

		private void RefreshTreatedIcon(Character soldier, IEnterable enterable)
		{
			// The icon shows only while the bound character is inside an enterable and being
			// treated. Its sprite is replaced with the draft's PoiSprite only when the enterable
			// is a Building; otherwise the previous sprite stays.
			if (Character.Enterable != null && Character.IsBeingTreated)
			{
				treatmentIcon.gameObject.SetActive(true);
				if (enterable is Building building)
				{
					treatmentIcon.sprite = building.Draft.PoiSprite;
 				}
			}
			else
			{
				treatmentIcon.gameObject.SetActive(false);
			}
		}
		
		private void DisableTreatmentIcon(Character soldier, IEnterable enterable)
		{
			treatmentIcon.gameObject.SetActive(false);
		}

		private void RefreshExperience()
		{
			// A null marker hides the rank image; otherwise the sprite is replaced and the image
			// is shown.
			var expMarker = Character.CharacterExperience.GetCurrentExperienceMarker();

			if (expMarker == null)
			{
				experienceRank.gameObject.SetActive(false);
			}
			else
			{
				experienceRank.sprite = expMarker;
				experienceRank.gameObject.SetActive(true);
			}

			// An open tooltip is redrawn so that its description reflects the new level.
			if (_soldiersTooltip != null)
			{
				_soldiersTooltip.UpdateDescription();
			}
		}

		private void RefreshAmmunition()
		{
			if (_soldiersAmmunition == null || _weapon == null)
			{
				return;
			}

			// Any positive quantity shows the present material with the crate's Fill() as the
			// fill. Zero or less shows the depleted material with an empty fill.
			if (_soldiersAmmunition.Quantity > 0f)
			{
				_weapon.SetImageMaterial(ammoPresentMaterial);
				_weapon.SetDepletionFill(_soldiersAmmunition.Fill());
			}
			else
			{
				_weapon.SetImageMaterial(ammoDepletedMaterial);
				_weapon.SetDepletionFill(0f);
			}
		}
		
		private void HandleGearHpUpdated(float hp)
		{
			RefreshGearHp();
		}

		private void RefreshGearHp()
		{
			if (_itemsContainer == null || _gear == null)
			{
				return;
			}

			// Default gear is reset to the placeholder icon and colour and the method stops here,
			// so the HP fill and the tooltip reset are skipped.
			if (_itemsContainer.GearHandler.IsCurrentGearDefault)
			{
				_gear.SetIcon(defaultGear);
				_gear.SetImageColor(defaultGearColor);
				_gear.SetImageMaterial(null);
				_gear.SetDepletionFill(0f);
				return;
			}

			// The fill is the HP ratio, so 30 of 120 HP gives 0.25. At zero HP the earlier colour,
			// material and fill are left as they were.
			if (_itemsContainer.GearHandler.CurrentGearHp > 0f)
			{
				_gear.SetImageColor(Color.white);
				_gear.SetImageMaterial(gearPresentMaterial);
				_gear.SetDepletionFill(_itemsContainer.GearHandler.CurrentGearHp / _itemsContainer.GearHandler.MaxGearHp);
			}
			
			_gear.ResetTooltipText();
		}
		
		/// <summary>
		/// These overloads adapt the weapon and gear change events to the parameterless refresh.
		/// </summary>
		private void RefreshItems(Weapon weapon)
		{
			RefreshItems();
		}

		private void RefreshItems(Gear gear)
		{
			RefreshItems();
		}

		private void RefreshItems()
		{
			if (Character == null)
			{
				return;
			}

			// Without a weapon nothing is redrawn, and that includes the gear.
			if (Character.ItemsContainer.WeaponHandler.Weapon == null)
			{
				return;
			}

			var weapon = Character.ItemsContainer.WeaponHandler.Weapon;
			var gear = Character.ItemsContainer.GearHandler.Gear;

			// The weapon panel receives the current ammunition quantity along with the crate.
			_weapon.SetSoldierResourceCrate(weapon.GetResourceCrate(), _soldiersAmmunition.Quantity);

			// Melee weapons get the melee tint and no material, replacing the ammo material set by
			// RefreshAmmunition. Ranged weapons keep that material and are drawn white.
			if (weapon.IsMeleeWeapon())
			{
				_weapon.SetImageColor(meleeWeaponColor);
				_weapon.SetImageMaterial(null);
			}
			else
			{
				_weapon.SetImageColor(Color.white);
			}

			// The gear panel is given a fixed amount of 1.
			_gear.SetSoldierResourceCrate(gear.GetResourceCrate(), 1f);

			if (gear != null)
			{
				_gear.SetImageColor(defaultGearColor);
				_gear.SetImageMaterial(null);
			}
			else
			{
				_gear.SetImageColor(Color.white);
			}

			// The gear HP refresh runs last. For non-default gear with HP left, it replaces the
			// colour and material chosen just above.
			RefreshGearHp();
		}

		private void RefreshHealth()
		{
			if (Character == null)
			{
				return;
			}
			
			// A dead soldier keeps the last face, health fill and treatment icon that were drawn;
			// only the tooltip is refreshed.
			if (!Character.Health.IsDead())
			{
				face.sprite = Character.FaceData.Face;
				face.material = null;
				// The bar shows the missing share of health, so at 0.75 health it fills 0.25.
				soldierHP.fillAmount = 1 - Character.Health.GetHealthAmount01();
				
				RefreshTreatedIcon(Character, Character.Enterable);
			}

			if (_soldiersTooltip != null)
			{
				_soldiersTooltip.UpdateDescription();
			}
		}

		/// <summary>
		/// When on, the replenish button takes the face's place and any open tooltip is hidden
		/// first. When off, the face shows again.
		/// </summary>
		public void SetReplenishButton(bool state)
		{
			if (state)
			{
				HideTooltip(null);
			}
			
			replenishButton.gameObject.SetActive(state);
			face.gameObject.SetActive(!state);
		}

		public void ClearPanel()
		{
			// The visuals are reset before ClosePanel removes the character's event handlers.
			soldierHP.fillAmount = 0;
			DisplayEmpty();
		
			ClosePanel();
		}

		private void ShowTooltip(PointerEventData eventData)
		{
			if (_isEmpty)
			{
				return;
			}
			
			// The shared tooltip is kept in a field so that health and experience refreshes can
			// update its description while it is open.
			_soldiersTooltip = TooltipManager.Instance.GetTooltipByType<SquadMemberTooltip>();
			_soldiersTooltip.Show(Character, _gameConfig, _foodConsumingConfig);
		}

		private void HideTooltip(PointerEventData eventData)
		{
			if (_isEmpty)
			{
				return;
			}

			// There is nothing to hide unless this panel opened the tooltip.
			if (_soldiersTooltip == null)
			{
				return;
			}
			
			_soldiersTooltip.Hide(true);
			// The field is cleared so later refreshes stop updating a tooltip that this panel no
			// longer shows.
			_soldiersTooltip = null;
		}

		private void HandleReplenishClicked()
		{
			OnReplenishClicked?.Invoke();	
		}

		public void SetOrderIndex(int orderIndex)
		{
			OrderIndex = orderIndex;
		}
	}
}

/*
 * Lists the weapons a defensive structure can use and lets the player pick one. InitPanel must
 * supply the translation container before ShowModuleWithStructure, which builds the tooltips from
 * it. That show call rebuilds the item list with the default weapon first, then every usable
 * weapon. It highlights the one the defence module has selected and fills amounts from the
 * structure's resources. The panel listens to OnResourcesUpdated to keep amounts current and to
 * each item's OnWeaponSelected to apply a choice.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Towers;
using Gameplay.Units.Equipment;
using Language;
using TMPro;
using UnityEngine;

namespace UI.InfoPanels.NestedUIElements
{
    public class SelectWeaponPanel : ModulePanelWithStructure
    {
        [SerializeField]
        private WeaponItem _weaponItemPrefab;
        [SerializeField]
        private Transform _itemsParent;
        
        private ResourcesContainer _displayedResourcesContainer;
        private IDefensible _defensable;
        private const string selectWeaponKey = "Code.infoPanels.label.selectWeapon";
        private string selectWeaponText;

        private List<WeaponItem> _createdItems = new List<WeaponItem>();
        [SerializeField]
        private TextMeshProUGUI panelLabel;
        private WeaponTranslationContainer _weaponTranslationContainer;
        
        public void Awake()
        {
            // Translated once, so a language change after Awake is not reflected.
            selectWeaponText = LEManager.Get(selectWeaponKey);
        }

        public void InitPanel(WeaponTranslationContainer weaponTranslationContainer)
        {
            _weaponTranslationContainer = weaponTranslationContainer;
            
        }

        /// <summary>
        /// The resources handler added in ShowModuleWithStructure is removed here.
        /// </summary>
        public override void OnPanelClose()
        {
            if (_displayedResourcesContainer != null)
            {
                _displayedResourcesContainer.OnResourcesUpdated -= RefreshModule;
            }
            _displayedResourcesContainer = null;
        }

        private void RefreshModule()
        {
            RefreshUI(_displayedResourcesContainer);
        }

        private void RefreshUI(ResourcesContainer resourcesContainer)
        {
            foreach (var weaponItem in _createdItems)
            {
                // Each item shows the container's total for its weapon's resource type; the
                // default item ignores it in SetAmount.
                var totalAmount = resourcesContainer.GetResourceQuantity(weaponItem.WeaponData.ResourceType);
                weaponItem.SetAmount(totalAmount);
            }
        }
        
        public void OnWeaponItemClicked(WeaponItem selectedItem)
        {
            // The choice is applied to the structure first, then the highlight moves to the
            // clicked item and off all others.
            _defensable.DefenceModule.SetupWeapon(selectedItem.WeaponData);
            selectedItem.Select();
            foreach (var createdItem in _createdItems)
            {
                if (createdItem != selectedItem)
                {
                    createdItem.Deselect();
                }
            }
        }

        private void AddItem(Weapon weaponData, bool isDefault = false)
        {
            // A fresh instance is made per weapon; ClearItems destroys those of the previous show.
            var item = Instantiate(_weaponItemPrefab, _itemsParent);
            _createdItems.Add(item);
            item.SetWeaponData(weaponData);
            item.SetIcon(weaponData.SpriteUI);
            // Starts at 0 until RefreshUI at the end of ShowModuleWithStructure fills in real
            // amounts.
            item.SetAmount(0);
            item.SetDefaultStatus(isDefault);
            item.SetTooltipText(GetTooltipText(weaponData));
            item.OnWeaponSelected += OnWeaponItemClicked;
        }
        
        private string GetTooltipText(Weapon weapon)
        {
            return _weaponTranslationContainer.GetWeaponInfoText(weapon);
        }
        
        private void ClearItems()
        {
            foreach (var weaponItem in _createdItems)
            {
                // Handlers are removed first, since Destroy only takes effect at the end of the
                // frame.
                weaponItem.OnWeaponSelected -= OnWeaponItemClicked;
                Destroy(weaponItem.gameObject);
            }
            _createdItems.Clear();
        }

        public override void ShowModuleWithStructure(Structure structure)
        {
            // Drops the handler on a structure shown before.
            OnPanelClose();
            _displayedResourcesContainer = structure.ResourcesContainer;
            _displayedResourcesContainer.OnResourcesUpdated += RefreshModule;
            // This is an explicit cast, so a structure without IDefensible throws
            // InvalidCastException here.
            _defensable = (IDefensible) structure;
            ClearItems();
            AddItem(structure.Draft.DefenceData.DefaultWeapon, true);
            foreach (var weaponData in structure.Draft.DefenceData.WeaponsUsable)
            {
                AddItem(weaponData);
            }
            foreach (var weaponItem in _createdItems)
            {
                // Items that do not match keep the material they were instantiated with, since new
                // items are never deselected.
                if (weaponItem.WeaponData == _defensable.DefenceModule.SelectedWeapon)
                {
                    weaponItem.Select();
                }
            }
            panelLabel.text = selectWeaponText + ":";
            RefreshUI(_displayedResourcesContainer);
        }
    }
}

/*
 * One selectable weapon entry: it holds a weapon, its icon, an amount label and a tooltip, and
 * reports clicks through OnWeaponSelected with itself as the argument. It shows selection by
 * swapping the icon's material. When marked as default, it hides the amount label and ignores
 * further amounts.
 */
using System;
using Gameplay.Units.Equipment;
using TMPro;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InfoPanels.NestedUIElements
{
    public class WeaponItem : MonoBehaviour
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private TextMeshProUGUI amountText;
        [SerializeField]
        private Button button;
        [SerializeField]
        private TooltipTriggerUI tooltipTriggerUI;
        [SerializeField]
        private Material unselectedMaterial;
        [SerializeField]
        private Material selectedMaterial;

        /// <summary>
        /// This is a public delegate field, so the owner adds and removes handlers;
        /// HandleWeaponSelected does nothing when none are attached.
        /// </summary>
        public Action<WeaponItem> OnWeaponSelected;
        public bool IsDefault => _isDefault;
        public Weapon WeaponData { get; private set; }

        private bool _isDefault;
        private WeaponTranslationContainer _weaponTranslationContainer;

        private void Start()
        {
            // The click listener is wired in Start and unwired in OnDestroy; tooltip
            // initialisation also waits for Start.
            button.onClick.AddListener(HandleWeaponSelected);
            tooltipTriggerUI.Init();
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(HandleWeaponSelected);
        }

        private void HandleWeaponSelected()
        {
            OnWeaponSelected?.Invoke(this);
        }

        public void SetWeaponData(Weapon weapon)
        {
            WeaponData = weapon;
        }
        
        public void SetIcon(Sprite sprite)
        {
            icon.sprite = sprite;
        }

        public void SetTooltipText(string tooltipText)
        {
            // The full tooltip text is passed through SetId.
            tooltipTriggerUI.SetId(tooltipText);
        }
        
        public void SetAmount(float amount)
        {
            if (_isDefault)
            {
                return;
            }
            // float.ToString uses the current culture, so 2.5 may read as 2.5 or 2,5.
            amountText.text = amount.ToString();
        }

        public void Select()
        {
            icon.material = selectedMaterial;
        }

        public void Deselect()
        {
            icon.material = unselectedMaterial;
        }

        public void SetDefaultStatus(bool isDefault)
        {
            _isDefault = isDefault;
            amountText.gameObject.SetActive(!isDefault);
        }
    }
}

/*
 * Shows one resource type with a numeric counter on the map; Zenject creates it with a resource id
 * and a starting quantity. Counter updates are rounded to one decimal and written only when the
 * shown value changes, and Refresh reads the amount from an assigned ResourcesContainer. Releasing
 * the secondary button over the icon with a squad cursor orders the selected squads to move to the
 * icon's position.
 */
using System;
using System.Globalization;
using Gameplay.GameResources;
using Gameplay.Units;
using Gameplay.Units.Cursors;
using GameInput;
using GameInput.Interfaces;
using JetBrains.Annotations;
using Data.Resorces;
using Gameplay.Units.Orders;
using TMPro;
using UnityEngine;
using Zenject;

namespace UI.MapIcons
{
    public class ResourceIcon : MapIcon
    {
        public ResourceID ResourceID => _resourceID;
        public float Quantity { get; private set; }
        public float ShownQuantity { get; private set; }

        [SerializeField] private GameObject graphicsParent;
        [SerializeField] private TextMeshPro counter;
        [SerializeField] private Color poiIconColor;
        [SerializeField] private ClickableMonoBehaviour _iconClickable;

        private ResourcesContainer _resourcesContainer;
        private ResourceID _resourceID;
        private bool _isResourceViewActive;


        /// <summary>
        /// Zenject calls this with the two factory arguments during Create.
        /// </summary>
        [Inject]
        private void Constructor(ResourceID resourceID, float quantity)
        {
            _resourceID = resourceID;
            Quantity = quantity;
            SetDefaultQuantityText();
            
            _iconClickable.AddOnReleasedSecondaryAction(OnReleasedSecondary);
        }
        
        public void SetDefaultQuantityText()
        {
            SetQuantityText(Quantity);
        }

        public void SetQuantityText(float quantity)
        {
            // Rounds to one decimal, so 12.34 becomes 12.3; if 12.3 is already shown, the text is
            // left alone. ShownQuantity starts at 0, so a value that rounds to 0 leaves the prefab
            // text in place.
            quantity = (float) Math.Round(quantity, 1);
            if (Math.Abs(ShownQuantity - quantity) < 0.01f)
                return;
            ShownQuantity = quantity;
            // Invariant culture always writes a dot as the decimal separator.
            counter.text = quantity.ToString(CultureInfo.InvariantCulture);
        }

        public override void SetIcon(Sprite sprite)
        {
            base.SetIcon(sprite);
            spriteRenderer.color = poiIconColor;
        }

        public bool HasResourceContainer()
        {
            return _resourcesContainer != null;
        }
        
        public void SetContainer(ResourcesContainer container)
        {
            _resourcesContainer = container;
            Refresh();
        }

        public void Refresh()
        {
            // SetContainer must run first. A missing key or a non-positive amount leaves the last
            // shown value in place.
            if (_resourcesContainer.Resources.ContainsKey(_resourceID) && _resourcesContainer.Resources[_resourceID] > 0)
                SetQuantityText(_resourcesContainer.Resources[_resourceID]);
        }
        
        private void OnReleasedSecondary<T>(T cursor) where T : ICursor
        {
            if (!(cursor is SquadCursor squadCursor)) return;
            
            // Needs right-click squad movement to be enabled and at least one selected squad.
            if (!SquadMoverInput.IsMoveSquadByRMB || SquadsController.SelectedSquadsCount <= 0)
                return;
            
            // Walks the selected squads from last to first, giving each a move order to this
            // icon's world position.
            for (int i = SquadsController.SelectedSquadsCount - 1; i >= 0; i--)
            {
                squadCursor.SquadsController.GetSelectedSquad(i).OrdersHandlers.GiveOrder(
                    new MoveOrder(transform.position), true);
            }
        }
        
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<ResourceID, float, ResourceIcon>
        {
        }

    }
}

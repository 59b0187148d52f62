/*
 * Holds the PoiMapIcons that share one map spot. Show, hide and destroy requests go to a
 * PoisViewController when one was given, and to the icons one by one when not. Gameplay group
 * changes are handled by count: a single icon swaps its group in place, while with several icons
 * the one matching the removed archetype is disabled permanently. The same list instance is passed
 * to the view controller, so both see every removal.
 */
using System;
using System.Collections.Generic;
using Expedition;
using Gameplay.ObjectOnMap.POI;
using ScriptableObjectScripts.Containers;
using UnityEngine;

namespace UI.MapIcons
{
    public class PoisIconContainer
    {
        public readonly List<PoiMapIcon> PoiIcons;
        public event Action<PoiMapIcon> PoiRemoved; 
        private PoisViewController _poisViewController;


        public PoiMapIcon GetFirst()
        {
            // Throws when the list is empty.
            return PoiIcons[0];
        }
        
        public PoisIconContainer(List<PoiMapIcon> poiIcons, PoisViewController poisViewController = null)
        {
            PoiIcons = poiIcons;

            // Uses Unity's object truth test, so a destroyed controller counts as absent.
            if (poisViewController)
            {
                _poisViewController = poisViewController;
                // Passes the same list reference, not a copy, so removals made here are visible to
                // the controller.
                _poisViewController.Construct(PoiIcons);
            }
        }

        public void Deactivate()
        {
            if (PoiIcons == null)
            {
                return;
            }
            
            // With a controller, deactivating its GameObject hides the whole group at once;
            // otherwise each icon is deactivated, which respects filtering in SetActivateState.
            if (_poisViewController)
            {
                _poisViewController.gameObject.SetActive(false);
            }
            else
            {
                HideIcons();
            }
        }

        public void Activate()
        {
            if (_poisViewController)
            {
                _poisViewController.gameObject.SetActive(true);
            }
            else
            {
                ShowIcons();
            }
        }

        public void SetVisibility(bool value)
        {
            // Toggles only each icon's graphics parent, leaving activation state and filtering
            // untouched.
            PoiIcons.ForEach(p => { p.GraphicParent.gameObject.SetActive(value); });
        }

        public void Destroy()
        {
            if (PoiIcons == null)
            {
                return;
            }
            
            if (_poisViewController)
            {
                UnityEngine.Object.Destroy(_poisViewController.gameObject);
                // Clearing the reference makes later Activate and Deactivate calls take the
                // per-icon branch.
                _poisViewController = null;
            }
            else
            {
                DestroyIcons();
            }
        }

        private void ShowIcons()
        {
            for (int i = 0; i < PoiIcons.Count; i++)
            {
                PoiIcons[i].SetActivateState(true);
            }
        }

        private void HideIcons()
        {
            for (int i = 0; i < PoiIcons.Count; i++)
            {
                PoiIcons[i].SetActivateState(false);
            }
        }

        public void OnIconAdd(GameplayPoiGroup group)
        {
            // Adding a group only affects a lone icon; with several icons, adding does nothing.
            if (PoiIcons.Count == 1)
            {
                PoiIcons[0].SetGameplayPoiGroup(group);
                PoiIcons[0].RefreshIcon();
            }
        }

        public void OnIconRemove(PoiArchetype archetype)
        {
            if (PoiIcons.Count == 1)
            {
                // A lone icon is kept and reverted to its default sprite instead of being removed.
                PoiIcons[0].SetGameplayPoiGroup(null);
                PoiIcons[0].RefreshIcon();
            }
            else
            {
                if (TryGetIcon(archetype, out var poiMapIcon))
                {
                    DisablePoiPermanently(poiMapIcon);
                }
            }
        }

        public void DisablePoiPermanently(PoiMapIcon poiMapIcon)
        {
            var icon = poiMapIcon;
            
            // The controller is told first because it finds the icon by its index in the shared
            // list, which would fail after the Remove below.
            if (_poisViewController != null)
            {
                _poisViewController.RemoveIcon(icon);
            }
            
            PoiIcons.Remove(icon);

            // Runs last, after the icon has left both the controller and the list.
            icon.DeactivatePermanently();
        }

        public void SetExpeditionMode()
        {
            if (_poisViewController != null)
            {
                _poisViewController.SetExpeditionMode(true);
            }

            for (var i = 0; i < PoiIcons.Count; i++)
            {
                PoiIcons[i].SetExpeditionMode();
            }
        }

        private bool TryGetIcon(PoiArchetype archetype, out PoiMapIcon poiMapIcon)
        {
            poiMapIcon = null;

            for (int i = 0; i < PoiIcons.Count; i++)
            {
                // Exact archetype equality, unlike the bitmask test used for filter signals; only
                // the first match is returned.
                if (PoiIcons[i].GameplayGroup.Archetype == archetype)
                {
                    poiMapIcon = PoiIcons[i];
                    return true;
                }
            }

            return false;
        }

        private void DestroyIcons()
        {
            for (int i = 0; i < PoiIcons.Count; i++)
            {
                var icon = PoiIcons[i];
                
                // Skips entries that are null or already destroyed; the list is cleared afterwards
                // either way.
                if (icon == null || icon.gameObject == null) continue;
                
                UnityEngine.Object.Destroy(icon.gameObject);
            }
            
            PoiIcons.Clear();
        }
    }
}

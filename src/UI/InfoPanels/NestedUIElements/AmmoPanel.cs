/*
 * Shows a structure's ammunition as a labelled progress bar. ShowModuleWithStructure records the
 * structure's resource container and maximum ammo, draws the bar once, and then redraws it
 * whenever the container reports a resource update, until OnPanelClose detaches that handler.
 */
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Towers;
using UnityEngine;

namespace UI.InfoPanels.NestedUIElements
{
	public class AmmoPanel : ModulePanelWithStructure
	{
		[SerializeField] private ProgressBarTextValue _ammoBar;

		private const string CurrentAmmoKey = "Code.infoPanels.label.currentAmmo";
		private IDefensible _defensible;
		private string _currentAmmoText;
		private int _maxAmmoCount;
		private ResourcesContainer _displayedResourcesContainer;

		public void Awake()
		{
			// The localized label is fetched once here, with a colon appended, and reused on every
			// show.
			_currentAmmoText = Language.LEManager.Get(CurrentAmmoKey) + ":";
		}
		
		public override void OnPanelClose()
		{
			// This returns quietly when the panel closes before any structure was shown and no
			// container was recorded.
			if (_displayedResourcesContainer != null)
				_displayedResourcesContainer.OnResourcesUpdated -= RefreshModule;
		}

		private void RefreshModule()
		{
			RefreshUI(_displayedResourcesContainer);
		}

		private void RefreshUI(ResourcesContainer resourcesContainer)
		{
			// The stored ammo and the maximum both go through the same crate-to-quantity
			// conversion, so the bar compares values in one unit.
			int currentAmmo = ResourceCrate.ConvertCratesToTrueQuantity(resourcesContainer.GetResourceQuantity(ResourceID.res_ammo), ResourceID.res_ammo);
			int maxAmmo = ResourceCrate.ConvertCratesToTrueQuantity(_maxAmmoCount, ResourceID.res_ammo);
			_ammoBar.SetProgressLabel(currentAmmo, maxAmmo, false);
		}
		
		public override void ShowModuleWithStructure(Structure structure)
		{
			_defensible = structure as IDefensible;
			_maxAmmoCount = structure.Draft.DefenceData.MaxAmmo;
			_displayedResourcesContainer = structure.ResourcesContainer;
			// Each show adds a handler that OnPanelClose removes again.
			_displayedResourcesContainer.OnResourcesUpdated += RefreshModule;
			
			_ammoBar.SetName(_currentAmmoText);
			RefreshUI(_displayedResourcesContainer);
		}
	}
}

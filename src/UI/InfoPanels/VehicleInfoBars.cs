/*
 * Fills the fuel, ammo and integrity bars of a vehicle's info panel. FillBars stores the vehicle,
 * sets the bar labels and draws every bar. UpdateFuelBar and UpdateHPBar can be called on their
 * own afterwards, but they read the stored vehicle, so FillBars must have run first. Labels are
 * translated once in Awake.
 */
using Gameplay.Vehicles;
using UnityEngine;
using UnityEngine.UI;

namespace UI.InfoPanels
{
    /// <summary>
    /// Controller for bars of vehicle.
    /// </summary>
    public class VehicleInfoBars : MonoBehaviour
    {
        public RectTransform VehicleInfoPanel => vehicleInfoPanel;

        [SerializeField]
        private ProgressBarTextValue fuelProgressBar = default;

        [SerializeField]
        private ProgressBarTextValue ammoProgressBar = default;

        [SerializeField]
        private ProgressBarTextValue hpProgressBar = default;

        [Header("Bars")]
        [SerializeField]
        private RectTransform ammoBar = default;

        [SerializeField]
        private RectTransform ammoBarParent = default;

        [Header("Rect Transforms")]
        [SerializeField]
        private RectTransform vehicleInfoPanel = default;

        [SerializeField]
        private RectTransform parentRectTransform = default;

        [SerializeField]
        private RectTransform ammoPanel = default;

        [SerializeField]
        private RectTransform searchPanel = default;

        /// <summary>
        /// The vehicle last passed to FillBars; null until then.
        /// </summary>
        private Vehicle _vehicle;

        private const string fuelKey = "Code.infoPanels.label.vehicleFuel";
        private string fuelText;
        private const string ammoKey = "Code.infoPanels.label.vehicleAmmo";
        private string ammoText;
        private const string integrityKey = "Code.infoPanels.label.vehicleIntegrity";
        private string integrityText;

        private void Awake()
        {
            fuelText = Language.LEManager.Get(fuelKey);
            ammoText = Language.LEManager.Get(ammoKey);
            integrityText = Language.LEManager.Get(integrityKey);
        }

        internal void FillBars(Vehicle vehicle, Controllers.VehiclesInfo vehiclesInfo)
        {
            _vehicle = vehicle;

            this.fuelProgressBar.SetName(fuelText + ":");
            this.ammoProgressBar.SetName(ammoText + ":");
            this.hpProgressBar.SetName(integrityText + ":");

            FillVehicleBarsAndLabels(vehiclesInfo);
        }

        private void FillVehicleBarsAndLabels(Controllers.VehiclesInfo vehiclesInfo)
        {
            // A recoverable vehicle shows every bar at zero out of its maximum and hides the ammo
            // panel. It returns before the layout rebuild below.
            if (_vehicle.VehicleState == Vehicle.VehicleStates.Recoverable)
            {
                fuelProgressBar.SetProgressLabel(0f, _vehicle.MaxFuelCapacity, true);
                hpProgressBar.SetProgressLabel(0f, _vehicle.Data.Hp, true);
                ammoProgressBar.SetProgressLabel(0f, _vehicle.AmmoCapacity, true);
                ammoPanel.gameObject.SetActive(false);

                return;
            }

            UpdateFuelBar();
            UpdateHPBar();

            bool hasAmmo = _vehicle.Data.HasAmmoToUse;
            ammoPanel.gameObject.SetActive(hasAmmo);

            if (hasAmmo)
            {
                // The ammo panel width is this vehicle's ammo capacity relative to the highest
                // value in vehiclesInfo, times the parent width, so vehicles with smaller capacity
                // get shorter panels.
                ammoPanel.sizeDelta = new Vector2(_vehicle.AmmoCapacity / vehiclesInfo.AmmoHighestValue * parentRectTransform.rect.width, ammoPanel.rect.height);

                float currentAmmoCapacity = _vehicle.CurrentAmmoCapacity;
                float ammoCapacity = _vehicle.AmmoCapacity;

                ammoProgressBar.SetProgressLabel(currentAmmoCapacity, ammoCapacity);

                Vector2 ammoBarParentDeltaSize = ammoBarParent.sizeDelta;

                // offsetMax.x goes negative by the missing share. With 30 of 60 ammo and a parent
                // sizeDelta.x of 200, x = 0.5 * 200 - 200 = -100, which pulls the bar's right edge
                // in by 100.
                ammoBar.offsetMax = new Vector2(currentAmmoCapacity / ammoCapacity * ammoBarParentDeltaSize.x - ammoBarParentDeltaSize.x,
                    ammoBar.offsetMax.y);
            }

            // Marks the nested rects for rebuild so the new sizes show in the layout.
            LayoutRebuilder.MarkLayoutForRebuild(ammoPanel);
            LayoutRebuilder.MarkLayoutForRebuild(ammoBarParent);
            LayoutRebuilder.MarkLayoutForRebuild(searchPanel);
            LayoutRebuilder.MarkLayoutForRebuild(vehicleInfoPanel);
            LayoutRebuilder.MarkLayoutForRebuild(parentRectTransform);
        }

        public void UpdateFuelBar()
        {
            fuelProgressBar.SetProgressLabel(_vehicle.Fuel.FuelQuantity, _vehicle.Fuel.FuelCapacity);
        }

        public void UpdateHPBar()
        {
            // Current HP is rounded for display and shown against the maximum from the vehicle
            // data.
            hpProgressBar.SetProgressLabel(Mathf.Round(_vehicle.Health.Hp), _vehicle.Data.Hp);
            float hpPercent = _vehicle.Health.GetHealthAmount01() * 100f;

            // Colour comes from the health percentage: red at or below the damaged threshold,
            // yellow at or below the normal threshold, otherwise white. With thresholds of 25 and
            // 50, 40% is yellow and 25% is red.
            if (hpPercent <= _vehicle.VehiclesConfig.minimalHpPercentForDamagedState)
            {
                hpProgressBar.SetProgressColor(Color.red);
            }
            else if (hpPercent <= _vehicle.VehiclesConfig.minimalHpPercentForNormalState)
            {
                hpProgressBar.SetProgressColor(Color.yellow);
            }
            else
            {
                hpProgressBar.SetProgressColor(Color.white);
            }
        }
    }
}

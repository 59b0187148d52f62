/*
 * Info panel module for searching: it shows scavenging progress and infestation for a building or
 * expedition tile, or recovery or repair progress and state for a vehicle. Texts are translated
 * once in Awake. A scavengable owner is watched through its refreshUI event, which passes the
 * refreshing GameObject, so RefreshModule(GameObject) acts only when that object is the one shown.
 * A vehicle is watched through OnRecoveryChange, which passes a progress value to the float
 * overload. OnPanelClose removes both kinds of subscriptions, and SetAdaptIconState separately
 * shows the adapt cursor rect and shifts the bar to fit it.
 */
using Expedition;
using Gameplay.Core;
using Language;
using TMPro;
using UnityEngine;
using Gameplay.Buildings;
using Gameplay.Rebuilding;
using Gameplay.Vehicles;

namespace UI.InfoPanels.NestedUIElements
{
    public class SearchPanel : ModulePanelWithStructure
    {
        [SerializeField]
        private ProgressBarTextValue searchProgressBar;
        [SerializeField]
        private TextMeshProUGUI infestationStateLabel;
        [SerializeField]
        private TextMeshProUGUI infestationStateText;

        [SerializeField]
        private RectTransform adaptCursorRect;
        [SerializeField]
        private RectTransform barRect;
        /// <summary>
        /// Left inset of the bar, in the bar's RectTransform units, applied while the adapt cursor
        /// rect is shown; it is 0 otherwise.
        /// </summary>
        [SerializeField]
        private float leftBarOffset;
        
        /// <summary>
        /// The scavengable and the vehicle are tracked separately; either, both or neither may be
        /// set.
        /// </summary>
        private IScavengable _scavengable;
        private Vehicle _displayedVehicle;
        
        private const string scavengingProgressKey = "Code.infoPanels.label.scavenging";
        private string scavengingProgressText;
        
        private const string infestationKey = "Code.infoPanels.label.infestation";
        private string infestationText;
        
        private const string infestationTrueKey = "Code.infoPanels.label.infestationTrue";
        private string infestationTrueText;
        
        private const string infestationFalseKey = "Code.infoPanels.label.infestationFalse";
        private string infestationFalseText;
        
        private const string recoveringProgressKey = "Code.infoPanels.label.recovering";
        private string recoveringProgressText;
        
        private const string repairingProgressKey = "Code.infoPanels.label.repairing";
        private string repairingProgressText;
        
        private const string vehicleStateKey = "Code.infoPanels.label.vehicleState";
        private string vehicleStateText;
        
        private const string vehicleStateRecoverableKey = "Code.infoPanels.label.vehicleStateRecoverable";
        private string vehicleStateRecoverableText;
        
        private const string vehicleStateRecoveredKey = "Code.infoPanels.label.vehicleStateRecovered";
        private string vehicleStateRecoveredText;
        
        private const string vehicleStateDestroyedKey = "Code.infoPanels.label.vehicleStateDestroyed";
        private string vehicleStateDestroyedText;
        
        private const string vehicleStateBrokenDownKey = "Code.infoPanels.label.vehicleStateBrokenDown";
        private string vehicleStateBrokenDownText;

        private const string vehicleStateInRepairKey = "Code.infoPanels.label.vehicleStateInRepair";
        private string vehicleStateInRepairText;

        /// <summary>
        /// Heading labels get a trailing colon; the state values shown after them do not.
        /// </summary>
        public void Awake()
        {
            scavengingProgressText = LEManager.Get(scavengingProgressKey) + ":";
            infestationTrueText = LEManager.Get(infestationTrueKey);
            infestationFalseText = LEManager.Get(infestationFalseKey);
            infestationText = LEManager.Get(infestationKey) + ":";

            recoveringProgressText = LEManager.Get(recoveringProgressKey) + ":";
            repairingProgressText = LEManager.Get(repairingProgressKey) + ":";
            vehicleStateText = LEManager.Get(vehicleStateKey) + ":";
            vehicleStateRecoverableText = LEManager.Get(vehicleStateRecoverableKey);
            vehicleStateRecoveredText = LEManager.Get(vehicleStateRecoveredKey);
            vehicleStateDestroyedText = LEManager.Get(vehicleStateDestroyedKey);
            vehicleStateBrokenDownText = LEManager.Get(vehicleStateBrokenDownKey);
            vehicleStateInRepairText = LEManager.Get(vehicleStateInRepairKey);
        }

        public void ShowModule(IScavengable owner)
        {
            // Buildings and expedition tiles take the same path; only buildings later get their
            // infestation text refreshed.
            if (owner is Building building)
            {
                _scavengable = building;
                building.refreshUI += RefreshModule;
                // Draws the current progress right away instead of waiting for the first refreshUI
                // call.
                RefreshModule(building.gameObject);
                searchProgressBar.SetName(scavengingProgressText);
                searchProgressBar.gameObject.SetActive(true);
                infestationStateLabel.text = infestationText;
            }
            else if (owner is ExpeditionTilerTile expeditionTilerTile)
            {
                _scavengable = owner;
                expeditionTilerTile.refreshUI += RefreshModule;
                RefreshModule(expeditionTilerTile.gameObject);
                searchProgressBar.SetName(scavengingProgressText);
                searchProgressBar.gameObject.SetActive(true);
                infestationStateLabel.text = infestationText;
            }
            else
            {
                // Any other scavengable is not shown and nothing is subscribed, so OnPanelClose
                // has nothing to remove.
                _scavengable = null;
            }
        }

        public void SetAdaptIconState(bool state)
        {
            adaptCursorRect.gameObject.SetActive(state);
            // offsetMin.x is the left edge's offset from its anchors; with leftBarOffset 24 the
            // bar starts 24 units to the right, leaving room for the shown rect, and false puts it
            // back at 0.
            if (state)
            {
                var tempOffset = barRect.offsetMin;
                tempOffset.x = leftBarOffset;
                barRect.offsetMin = tempOffset;
            }
            else
            {
                var tempOffset = barRect.offsetMin;
                tempOffset.x = 0;
                barRect.offsetMin = tempOffset;
            }
        }
        
        public void ResetModule()
        {
            // Only clears the reference; RefreshModule(GameObject) does nothing while it is null.
            _scavengable = null;
        }

        public void ShowModule(Vehicle vehicle)
        {
            _displayedVehicle = vehicle;
            // The float overload sets the bar to the vehicle's current progress before the state
            // decides whether the bar is shown at all.
            RefreshModule(vehicle.ProgressOfTakingVehicle);
            infestationStateLabel.text = vehicleStateText;
            switch (vehicle.VehicleState)
            {
                case Vehicle.VehicleStates.Recoverable:
                    infestationStateText.text = vehicleStateRecoverableText;
                    searchProgressBar.SetName(recoveringProgressText);
                    searchProgressBar.gameObject.SetActive(true);
                    vehicle.OnRecoveryChange += RefreshModule;
                    break;
                // A recovered vehicle hides the bar and adds no handler, which is why OnPanelClose
                // skips removal in that state.
                case Vehicle.VehicleStates.Recovered:
                    infestationStateText.text = vehicleStateRecoveredText;
                    searchProgressBar.gameObject.SetActive(false);
                    break;
                case Vehicle.VehicleStates.BrokenDown:
                    infestationStateText.text = vehicleStateBrokenDownText;
                    searchProgressBar.SetName(repairingProgressText);
                    searchProgressBar.gameObject.SetActive(true);
                    vehicle.OnRecoveryChange += RefreshModule;
                    break;
                case Vehicle.VehicleStates.InRepair:
                    infestationStateText.text = vehicleStateInRepairText;
                    searchProgressBar.SetName(repairingProgressText);
                    searchProgressBar.gameObject.SetActive(true);
                    vehicle.OnRecoveryChange += RefreshModule;
                    break;
                // Any other state is shown as recoverable.
                default:
                    infestationStateText.text = vehicleStateRecoverableText;
                    searchProgressBar.SetName(recoveringProgressText);
                    searchProgressBar.gameObject.SetActive(true);
                    vehicle.OnRecoveryChange += RefreshModule;
                    break;
            }
        }

        public override void OnPanelClose()
        {
            // Only a scavengable that implements INeedRefreshUI has its handler removed and its
            // reference cleared.
            if (_scavengable is INeedRefreshUI man)
            {
                man.refreshUI -= RefreshModule;
                _scavengable = null;
            }

            // The check reads the vehicle state at close time; the vehicle reference is cleared
            // only when a handler is removed.
            if (_displayedVehicle != null && _displayedVehicle.VehicleState != Vehicle.VehicleStates.Recovered)
            {
                _displayedVehicle.OnRecoveryChange -= RefreshModule;
                _displayedVehicle = null;
            }
        }

        private void RefreshModule(GameObject refreshingObject)
        {
            if (_scavengable != null)
            {
                // Calls for any object other than the shown one are ignored.
                if (_scavengable is MonoBehaviour && ((MonoBehaviour) _scavengable).gameObject == refreshingObject)
                {
                    SetSearchProgressBar();
                    if (_scavengable is Building building)
                    {
                        SetInfectionState(building);
                    }
                }
            }
        }

        private void RefreshModule(float progress)
        {
            // Only the label and bar change; the state text set in ShowModule(Vehicle) is not
            // refreshed here.
            searchProgressBar.SetPercentProgressLabel(progress);
        }

        private void SetSearchProgressBar()
        {
            searchProgressBar.SetPercentProgressLabel(_scavengable.GetScavengeProgress());
        }
        private void SetInfectionState(Building building)
        {
            // Picks one of the two texts translated in Awake.
            infestationStateText.text = building.AreVisibleInfectedInside() ? infestationTrueText : infestationFalseText;
        }

        public override void ShowModuleWithStructure(Structure structure)
        {
            // Structures that are not scavengable clear the reference without touching the labels
            // or the bar.
            if (structure is IScavengable sc)
            {
                ShowModule(sc);
            }
            else
            {
                ResetModule();
            }
        }
    }
}

/*
 * Turns the in-game customization panel into a modal state. Open shows the panel, pauses the UI,
 * routes keys to an empty keyboard controller, hides map layers, gameplay UI and tooltips, and
 * freezes the camera. It then snapshots the current multipliers, zone name and emblem IDs. Close
 * undoes the visible changes and hands keys to GameKeysController. Cancel pushes the snapshot back
 * through the sibling DifficultyLevel, NamesSettings and Emblem components, so it depends on an
 * earlier Open. The _active flag makes repeated Open or Close calls return without acting.
 */
using Cameras;
using Controllers;
using Controllers.Pausing;
using Gameplay.MapLayers;
using GameInput;
using GameCustomization.Emblem;
using JetBrains.Annotations;
using UI;
using UI.Tooltips;
using UnityEngine;
using Zenject;

namespace GameCustomization
{
    public class CurrentGameCustomize : MonoBehaviour
    {
        /// <summary>
        /// Found on this same GameObject in Awake, as are the three sibling components below;
        /// GetComponent leaves a field null if that component is missing.
        /// </summary>
        private GameCustomizeController _customizeController;

        [Inject] private readonly GameCustomize                   _gameCustomize;
        [Inject]         private PauseController         _pauseController;
        [Inject]         private KeyboardControllersManager _keyboardControllersManager;
        [Inject]         private ViewLayerSwitch         _viewLayerSwitch;
        [Inject]         private GameplayUiManager       _gameplayUiManager;

        private NamesSettings _namesSettings;
        private DifficultyLevel _difficultyLevel;
        private Emblem.Emblem _emblem;
        /// <summary>
        /// True between Open and Close, and checked by both so that neither runs twice in a row.
        /// </summary>
        private bool _active;
        private string _lastZoneName;
        private float _lastPeople;
        private float _lastResources;
        private float _lastHordes;

        private EmblemData _lastEmblem;

        private void Awake()
        {
            _customizeController = GetComponent<GameCustomizeController>();
            _namesSettings = GetComponent<NamesSettings>();
            _difficultyLevel = GetComponent<DifficultyLevel>();
            _emblem = GetComponent<Emblem.Emblem>();
            Close();
        }

        public void Open()
        {
            if (_active)
            {
                return;
            }

            _customizeController.Show();
            _pauseController.PauseUI();
            // The manager builds and registers its own EmptyKeyboardController, so this lookup
            // always has an entry to find.
            _keyboardControllersManager.SetKeyboardController<EmptyKeyboardController>();
            _viewLayerSwitch.HideAllLayers(true);
            _gameplayUiManager.HideAllElements();
            GameCamera.Active.PauseGameCamera();
            TooltipManager.Instance.HideAll();
            // Taken each time the panel opens, so Cancel restores the values from this opening,
            // not the ones from game start.
            _lastPeople = _gameCustomize.PeopleCountMultiplier;
            _lastResources = _gameCustomize.ResourcesFoundQuantityMultiplier;
            _lastHordes = _gameCustomize.HordeSizeMultiplier;
            _lastZoneName = _gameCustomize.ZoneName;
            // Copies the four emblem IDs into a new EmblemData instead of keeping the object
            // returned by _gameCustomize.Emblem.
            _lastEmblem = new EmblemData
            {
                iconID = _gameCustomize.Emblem.iconID,
                backgroundColorID = _gameCustomize.Emblem.backgroundColorID,
                backgroundID = _gameCustomize.Emblem.backgroundID,
                iconColorID = _gameCustomize.Emblem.iconColorID
            };
            _active = true;
        }

        public void Close()
        {
            if (!_active)
            {
                return;
            }
            _customizeController.Hide();
            _pauseController.UnpauseUI();
            // Switches straight to GameKeysController rather than the manager's previous
            // controller, so whichever controller was active before Open is not restored. The
            // lookup needs a GameKeysController registered with the manager.
            _keyboardControllersManager.SetKeyboardController<GameKeysController>();
            GameCamera.Active.UnpauseGameCamera();
            _viewLayerSwitch.ShowPreviousLayers();
            _gameplayUiManager.UpdateCanvasesVisibility();
            _active = false;
        }

        public void Cancel()
        {
            // Restores through the components that own the controls rather than through
            // GameCustomize directly. Cancel does not close the panel itself.
            _difficultyLevel.SetValues(_lastPeople, _lastResources, _lastHordes);
            _namesSettings.SetZoneName(_lastZoneName);
            _emblem.SetBackgroundColor(_lastEmblem.backgroundColorID);
            _emblem.SetIconColor(_lastEmblem.iconColorID);
            _emblem.SetBackgroundShape(_lastEmblem.backgroundID);
            _emblem.SetIconShape(_lastEmblem.iconID);
            // Runs only after all four emblem setters have put the old IDs back.
            _emblem.Confirm();
        }
    }
}

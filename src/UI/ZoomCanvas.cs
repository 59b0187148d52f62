/*
 * Links a zoom slider to the game camera in both directions. Moving the slider zooms the camera to
 * the normalized value unless the expedition view is active; in that view the expedition grid
 * found at `Start` gets `SetZoom(100)`. Camera zoom changes write the normalized zoom back to the
 * slider without notification, so the slider's own handler does not fire.
 */
using Cameras;
using Expedition;
using UITools;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ZoomCanvas : HiddenUIObject
    {
        [SerializeField]
        private ExpeditionBtn expeditionBtn;
        [SerializeField]
        private Slider slider;

        private GameCamera _gameCamera;
        private ExpeditionGridController _expedition;

        public ExpeditionBtn ExpeditionBtn => expeditionBtn;

        public void SliderOnValueChanged(float sliderValue)
        {
            if (!ExpeditionView.Active)
            {
                _gameCamera.MoveToNormalizedGameZoom(sliderValue);
            }
            else if(_expedition != null)
            {
                _expedition.SetZoom(100);
            }
        }

        private void Start()
        {
            // Looked up once. It stays null if no grid exists at `Start`, and the expedition
            // branch then does nothing.
            _expedition = FindObjectOfType<ExpeditionGridController>();
            _gameCamera = GameCamera.Active;
            _gameCamera.OnZoomChange += OnZoomChanged;
            slider.onValueChanged.AddListener(SliderOnValueChanged);
        }

        private void OnDestroy()
        {
            // Unity's null check skips the unsubscribe when the camera was never cached or is
            // already destroyed.
            if (_gameCamera)
            {
                _gameCamera.OnZoomChange -= OnZoomChanged;
            }
        }

        private void OnZoomChanged(float zoom)
        {
            UpdateSliderValue();
        }

        private void UpdateSliderValue()
        {
            slider.SetValueWithoutNotify(_gameCamera.NormalizedGameZoom());
        }
    }
}

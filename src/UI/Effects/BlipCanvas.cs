/*
 * Draws an attention blip over one of several HUD buttons and pulses it until the player presses a
 * linked button or a time limit runs out. ShowBlip clears running tweens and restarts the timer.
 * It then looks up the button for the requested target from the injected canvases, places the
 * image on it and starts a shrink sequence that hands over to an endless yoyo pulse. Update counts
 * the timer down. StopPulse, reached from a timeout or a button click, shrinks the image to
 * nothing.
 */
using System;
using Core;
using UI.AreaWork;
using DG.Tweening;
using Gameplay.Buildings;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.Effects
{
    public class BlipCanvas : UITools.HiddenUIObject
    {
        [SerializeField] private Image blipImage;
        [SerializeField] private float blipTime = 2f;
        [SerializeField] private float pointScale = 1.1f;
        [SerializeField] private float pulseTimeInterval = 0.25f;
        [SerializeField] private float autoDisableTime = 15f;
        
        [Inject] private BuildingMenuCanvas _buildingMenuCanvas;
        [Inject] private AreaWorkMenuCanvas _areaWorkMenuCanvas;
        [Inject] private ViewLayersMenuCanvas _layersMenuCanvas;
        [Inject] private SquadCanvas _squadCanvas;
        [Inject] private TransmissionSystem.UI.TransmissionCanvas _transmissionCanvas;
        [Inject] private ResearchLawsCanvas _researchLawsCanvas;
        
        private Vector3 _defaultBlipScale;
        private Vector3 _pointScaleVector;
        private Vector3 _pulseVector;
        private Button _buttonToClick;
        private Button _stopAnimButton;

        private Sequence _blipSequence;
        private Sequence _zoomSequence;
        
        private float _disableTimer;
        private bool _isTimerSet;
        
        protected override void Init()
        {
            base.Init();

            blipImage.gameObject.SetActive(false);
            
            // The start scale is fixed at 60. With the default pointScale of 1.1, the blip shrinks
            // from 60 to 1.1 and then pulses between 1.1 and 1.35; the Z scale stays at zero.
            _defaultBlipScale = new Vector3(60, 60, 0);
            _pointScaleVector = new Vector3(pointScale, pointScale, 0);
            _pulseVector = _pointScaleVector + new Vector3(0.25f, 0.25f, 0);
        }

        public void ShowBlip(BlipTarget blipTarget)
        {
            Reset();
            PrepareBlip(blipTarget);
            _isTimerSet = true;
        }

        public void Update()
        {
            if (!_isTimerSet)
                return;
            
            // Counts down from autoDisableTime (15 s by default), which Reset sets; at zero every
            // tween stops and the image shrinks away.
            _disableTimer -= Time.deltaTime;
            if (_disableTimer <= 0)
            {
                if (_blipSequence != null && _blipSequence.IsActive())
                    _blipSequence.Kill();
                blipImage.transform.DOKill();
                StopPulse();
                _isTimerSet = false;
            }
        }

        private void Reset()
        {
            if (_blipSequence != null && _blipSequence.IsActive())
                _blipSequence.Kill();
            blipImage.transform.DOKill();
            
            // Clearing both sequences and restarting the countdown lets a new ShowBlip replace any
            // blip that is still running.
            KillZoomSequence();

            _disableTimer = autoDisableTime;
            _isTimerSet = true;
        }
        
        private void MakeBlipSequence()
        {
            _blipSequence = DOTween.Sequence();
            _blipSequence.Append(blipImage.transform.DOScale(_pointScaleVector, blipTime));
            _blipSequence.AppendInterval(pulseTimeInterval);
            // The pulse starts only after the shrink and the pulseTimeInterval pause have
            // finished. Killing this sequence first, as Reset does, keeps the pulse from starting,
            // because a plain Kill does not fire OnComplete.
            _blipSequence.OnComplete(MakePulse);
        }

        private void MakePulse()
        {
            _zoomSequence = DOTween.Sequence();
            _zoomSequence.Append(blipImage.transform.DOScale(_pulseVector, blipTime));
            // Infinite yoyo loops scale the image back and forth between its scale at start and
            // _pulseVector until the sequence is killed.
            _zoomSequence.SetLoops(-1, LoopType.Yoyo);
        }
        
        private void OnDestroy()
        {
            if (ExtendedMonoBehavior.CanDestroyInGameplay())
                KillZoomSequence();
        }

        private void KillZoomSequence()
        {
            _zoomSequence.Kill();
        }

        private void PrepareBlip(BlipTarget blipTarget)
        {
            Vector3 spawnPosition = Vector3.zero;

            switch (blipTarget)
            {
                // These targets return before the image is shown, although ShowBlip still arms the
                // timer.
                case BlipTarget.None:
                    return;
                case BlipTarget.CenterOnMarker:
                    return;
                case BlipTarget.BuildButton:
                    _buttonToClick = _buildingMenuCanvas.ShowBuildingWindowBtn;
                    break;
                case BlipTarget.AreaWorkButton:
                    _buttonToClick = _areaWorkMenuCanvas.AreaWorkButton.Button;
                    break;
                case BlipTarget.PoiViewButton:
                    // For the layers view, the target depends on whether the layers menu is open.
                    // When it is open, the scavenge group button gets the blip and the open-layers
                    // button only stops it; when it is closed, the two swap roles.
                    if (_layersMenuCanvas.IsLayersMenuOpened)
                    {
                        _buttonToClick = _layersMenuCanvas.LayerInterfaceWindow.ScavengeGroupButton.Button;
                        _stopAnimButton = _layersMenuCanvas.LayerInterfaceWindow.OpenLayersButton.Button;
                    }
                    else
                    {
                        _buttonToClick = _layersMenuCanvas.LayerInterfaceWindow.OpenLayersButton.Button;
                        _stopAnimButton = _layersMenuCanvas.LayerInterfaceWindow.ScavengeGroupButton.Button;
                    }
                    break;
                case BlipTarget.SquadButton:
                    _buttonToClick = _squadCanvas.SquadTab.InteractableButton.GetComponent<Button>();
                    break;
                case BlipTarget.RadioButton:
                    _buttonToClick = _transmissionCanvas.PushToTalkBtn.GetComponent<Button>();
                    break;
                case BlipTarget.ResearchButton:
                    _buttonToClick = _researchLawsCanvas.TechnologyButton.GetComponent<Button>();
                    break;
                case BlipTarget.LawButton:
                    _buttonToClick = _researchLawsCanvas.LawsButton.GetComponent<Button>();
                    break;

                default:
                    // An unknown target throws after Reset has already cleared any earlier blip.
                    throw new ArgumentOutOfRangeException(nameof(blipTarget), blipTarget, null);
            }
            
            if (_buttonToClick != null)
            {
                // ClearButtonToClick removes this listener when it fires, so a click stops the
                // pulse and drops the listener.
                _buttonToClick.onClick.AddListener(ClearButtonToClick);
            
                RectTransform buttonRect = _buttonToClick.GetComponent<RectTransform>();
                // A RectTransform's position sits at its pivot, so the pivot is moved to the
                // center before the position is read, placing the blip in the middle of the
                // button.
                Vector2 correctPivot = new Vector2(0.5f, 0.5f);
                if (buttonRect.pivot != correctPivot)
                {
                    buttonRect.SetPivot(correctPivot);
                }

                spawnPosition = _buttonToClick.transform.position;
            }

            if (_stopAnimButton != null)
            {
                _stopAnimButton.onClick.AddListener(ClearStopAnimButton);
            }
            
            // When no button was found, spawnPosition stays zero and the blip appears at the world
            // origin.
            blipImage.transform.position = spawnPosition;
            blipImage.transform.localScale = _defaultBlipScale;
            blipImage.gameObject.SetActive(true);
            MakeBlipSequence();
        }
        
        private void ClearButtonToClick()
        {
            _buttonToClick.onClick.RemoveListener(ClearButtonToClick);
            
            StopPulse();
        }

        private void ClearStopAnimButton()
        {
            StopPulse();
        }

        private void StopPulse()
        {
            // The stop button's listener is removed here rather than in its own handler, so a
            // timeout or a target click also releases it.
            if (_stopAnimButton)
            {
                _stopAnimButton.onClick.RemoveListener(ClearStopAnimButton);
                _stopAnimButton = null;
            }
            
            blipImage.transform.DOKill();
            // After killing the pulse's tweens on the transform, the image shrinks to zero over
            // blipTime, which hides it without disabling the object.
            blipImage.transform.DOScale(Vector3.zero, blipTime);
            
            KillZoomSequence();
        }
    }
}

/*
 * Drives the transmission UI, which has two parts: a panel with caller art and a close button for
 * full dialogues, and a timed dialogue cloud for single lines and radio messages. Dialogue manager
 * events feed it. Each line sets a portrait, and the last line closes the panel and replays that
 * line in the cloud for its audio length. The cloud sequence, the current speaker transform and
 * the current radio info are shared state, read when the cloud is clicked and cleared when the
 * cloud finishes hiding. A pin button runs whichever action the current dialogue set, and it is
 * shown only while one is set.
 */
using System;
using System.Collections.Generic;
using Cameras;
using DG.Tweening;
using DialogueSystem.Runtime.Core;
using static DialogueSystem.Runtime.Core.Dialogue.Loader;
using EventsSystem;
using Gameplay.MapLayers;
using Gameplay.Research.UI;
using Gameplay.Units.Interfaces;
using ScriptableObjectScripts.Radio;
using TMPro;
using UI.TransmissionLogLogic;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace TransmissionSystem.UI
{
    public class TransmissionCanvas : HiddenUIObject
    {
        [Header("TransmissionCanvas")]
        [SerializeField] private Button closeBtn;
        [SerializeField] private Image artImage;
        
        [SerializeField] private CallersTypeArtContainer callersTypeArtContainer;
        
        [SerializeField] private EventTriggerComponent pushToTalkBtn;
        [SerializeField] private GameObject dialogueCloud;
        [SerializeField] private TextMeshProUGUI dialogueCloudText;
        [SerializeField] private GameObject radioButton;
        [SerializeField] private DialogueCloudAnimator dialogueCloudAnimator;
        [SerializeField] private TransmissionPanelAnimator transmissionPanelAnimator;

        [SerializeField] private TransmissionLogShower transmissionLogShower;

        [SerializeField] private global::UI.Blur blur;
        
        [SerializeField] private DialoguePortraitSetter dialoguePortraitSetter;

        [SerializeField] private TransmissionGlitchAnimation transmissionGlitchAnimation;

        [SerializeField] private EventTriggerComponent pinBtn;
        
        private DialogueManager _dialogueManager;
        
        private Transform _currentTransmissionSpeakerTransform;
        private Vector3 _currentTransmissionSpeakerPosition;
        
        private ResearchCanvas _researchCanvas;
        
        /// <summary>
        /// Records whether the cloud object was active at Pause, so Unpause can restore it.
        /// </summary>
        private bool _cloudWasActive;
        private bool _isDialogueCloudShowing = false;
        /// <summary>
        /// Holds only the latest cloud sequence; Pause, Unpause and interrupts act on this one.
        /// </summary>
        private Sequence _dialogueCloudSequence;
        private RadioTellingInfo _currentRadioTellingInfo;
        private TransmissionManager _transmissionManager;
        private TransmissionCanvasAnimator _transmissionCanvasAnimator;
        private EventsSystemController _eventsSystemController;

        /// <summary>
        /// Built in Awake from the art container and keyed by graphic ID.
        /// </summary>
        private readonly Dictionary<string, Sprite> _transmissionArtSprites = new Dictionary<string, Sprite>();
        
        public EventTriggerComponent PushToTalkBtn => pushToTalkBtn;
        
        private SelectableSeeker _selectableSeeker;

        public TransmissionLogShower TransmissionLogShower => transmissionLogShower;
        
        public Action OnTransmissionClosed;
        public Action OnDialogueCloudClicked;
        
        /// <summary>
        /// Null when the current dialogue sets no pin target; the pin button is hidden in that
        /// case.
        /// </summary>
        private Action _actionOnClickPin;

        /// <summary>
        /// The container's first sprite, used whenever a graphic ID is null or unknown.
        /// </summary>
        private Sprite _radioImageArt;
        
        /// <summary>
        /// Zenject calls this before the scene is used. It subscribes to the dialogue manager,
        /// which OnDestroy later unsubscribes, and it starts lines at normal speed.
        /// </summary>
        [Inject]
        public void Inject(DialogueManager dialogueManager, ViewLayersController viewLayersController, TransmissionManager transmissionManager, TransmissionCanvasAnimator transmissionCanvasAnimator, ResearchCanvas researchCanvas, EventsSystemController eventsSystemController)
        {
            _dialogueManager = dialogueManager;
            _dialogueManager.OnPlayLastLine += AutoHideTransmissionPanel;
            _dialogueManager.OnPlayLine += OnPlayLine;
            _dialogueManager.SetSpeedMultiplier(1);
            _researchCanvas = researchCanvas;
            _transmissionManager = transmissionManager;
            _transmissionCanvasAnimator = transmissionCanvasAnimator;
            _eventsSystemController = eventsSystemController;
            _selectableSeeker = new SelectableSeeker();
        }

        protected override void Awake()
        {
            // Skips wiring when the component runs outside play mode; OnDestroy uses the same
            // guard, so subscriptions stay paired.
            if (!Application.isPlaying)
                return;
            
            closeBtn.onClick.AddListener(HideTransmissionPanel);
            dialogueCloudAnimator.OnCloudFinishHide += ResetTransmissionCanvas;
            InitArtImages();
            pinBtn.OnPointerClickAction += OnClickPin;
            // The pin starts hidden until HandleCenterPin or SetActionIdOnClickPin gives it an
            // action.
            SetPinState(false);
        }

        private void OnDestroy()
        {
            if (!Application.isPlaying)
                return;
            
            _dialogueManager.OnPlayLastLine -= AutoHideTransmissionPanel;
            dialogueCloudAnimator.OnCloudFinishHide -= ResetTransmissionCanvas;
            _dialogueManager.OnPlayLine -= OnPlayLine;
            pinBtn.OnPointerClickAction -= OnClickPin;
        }

        private void AutoHideTransmissionPanel(DialogueLine dialogueLine)
        {
            // Passing ResetActiveTransmission as the auto-hide callback releases the transmission
            // in the manager only after the cloud's display interval ends.
            HideTransmissionPanel();
            RunDialogueShowCloudSequence(dialogueLine.GetText(),
                _dialogueManager.GetAudioDuration(dialogueLine.ID),
                () => _transmissionManager.ResetActiveTransmission(),
                dialogueLine._speaker);
        }

        public void OnDialogCloudClicked()
        {
            // Unity's null test also treats a destroyed speaker object as absent.
            if (_currentTransmissionSpeakerTransform)
            {
                var gameCamera = GameCamera.Active;
                gameCamera.CenterOnObjectWithCamZoom(_currentTransmissionSpeakerTransform);
            }

            // This runs after the speaker check, so when both are set, the radio position is
            // centered last.
            if (_currentRadioTellingInfo != null)
            {
                var gameCamera = GameCamera.Active;
                if (_currentRadioTellingInfo.CenterOnPosition)
                {
                    gameCamera.CenterOnObjectWithCamZoom(_currentRadioTellingInfo.PositionToShow);
                }

                if (_currentRadioTellingInfo.SelectAfterCentering)
                {
                    // Searches at the radio position itself, whether or not the camera was
                    // centered on it.
                    var selectable = _selectableSeeker.TryFindSelectableAt(_currentRadioTellingInfo.PositionToShow);
                    selectable?.SelectAfterCentering();
                }
                
                if (_currentRadioTellingInfo.ResearchID != Gameplay.Research.ResearchID.none)
                {
                    _researchCanvas.DisplayResearch(_currentRadioTellingInfo.ResearchID);
                }
            }

            OnDialogueCloudClicked?.Invoke();
        }

        /// <summary>
        /// Each call kills the previous sequence before storing the new one, so an older cloud
        /// cannot hide the new one when its interval ends.
        /// </summary>
        public void RunDialogueShowCloudSequence(string message, float timeToShowCloud, Action onAutoHideCloud, string speaker)
        {
            _dialogueCloudSequence?.Kill();
            // Order matters here. The showing flag is raised before the cloud appears, and the
            // auto-hide callback runs after the hide animation starts but before the flag drops.
            _dialogueCloudSequence = DOTween.Sequence()
                .AppendCallback(() => _isDialogueCloudShowing = true)
                .AppendCallback(() => ShowDialogueCloud(message, speaker))
                .AppendInterval(timeToShowCloud)
                .AppendCallback(() => _transmissionCanvasAnimator.HideCloudMessage())
                .AppendCallback(() => onAutoHideCloud?.Invoke())
                .AppendCallback(() => _isDialogueCloudShowing = false);
        }

        public void InterruptDialogueShowCloudSequence()
        {
            // Killing skips the remaining callbacks, so onAutoHideCloud is not invoked on an
            // interrupt.
            _dialogueCloudSequence.Kill();
            _isDialogueCloudShowing = false;
            _transmissionCanvasAnimator.HideCloudMessage();
        }

        public void RunDialogueShowCloudSequence(RadioTellingInfo radioTellingInfo, float timeToShowCloud, Action onAutoHideCloud, string speaker)
        {
            // Set before the call, so the field already holds the new info when the previous
            // sequence is killed, and that killed sequence's clearing callback never runs.
            _currentRadioTellingInfo = radioTellingInfo;
            RunDialogueShowCloudSequence(_currentRadioTellingInfo.ModifiedMessage, timeToShowCloud, onAutoHideCloud, speaker);
            // Appended after the flag reset, so the radio info stays clickable for the whole
            // display interval and is cleared when it ends.
            _dialogueCloudSequence.AppendCallback(() => _currentRadioTellingInfo = null);
        }

        public void Pause()
        {
            dialogueCloudAnimator.PauseAnimation();
            _cloudWasActive = dialogueCloud.activeSelf;
            // Pausing the sequence also stops the display interval, so the remaining time resumes
            // on Unpause.
            _dialogueCloudSequence.Pause();
        }

        public void Unpause()
        {
            dialogueCloud.SetActive(_cloudWasActive);
            dialogueCloudAnimator.UnpauseAnimation();
            _dialogueCloudSequence.Play();
        }

        public void ShowCloseBtn() => closeBtn.gameObject.SetActive(true);

        public void HideCloseBtn() => closeBtn.gameObject.SetActive(false);

        public void ShowCloudRadioMessage(RadioTellingInfo radioTellingInfo, float timeToShowCloud)
        {
            // Radio clouds are dropped, not queued, while the transmission manager has an active
            // dialogue.
            if (_transmissionManager.ActiveDialogueId != null)
            {
                return;
            }

            RunDialogueShowCloudSequence(radioTellingInfo, timeToShowCloud, null, "squad");
        }

        private void ShowDialogueCloud(string dialogueLine, string speaker)
        {
            dialogueCloudText.text = dialogueLine;
            _transmissionCanvasAnimator.ShowCloudAnim();
        }

        public void HideTransmissionPanel()
        {
            if (_dialogueManager != null)
            {
                // Restores normal line speed, undoing any speed-up set while the panel was open.
                _dialogueManager.SetSpeedMultiplier(1);
            }

            TransmissionLogShower.HideTransmissionLog();
            
            blur.Hide();

            if (transmissionGlitchAnimation)
                transmissionGlitchAnimation.Stop();

            transmissionPanelAnimator.Hide();
            
            HideCloseBtn();
            
            // Raised on every call, even when the panel was already hidden.
            OnTransmissionClosed?.Invoke();
        }

        public void FillTransmissionPanel(Result dialogueResult, Transform speakerTransform = null)
        {
            transmissionPanelAnimator.Show();
            
            // When the art glitch is in use, a null result returns right after the panel starts
            // showing, which leaves the previous art and speaker in place. Otherwise the art is
            // darkened, and SetArt's glitch callback later restores white.
            if (transmissionGlitchAnimation && transmissionGlitchAnimation.UseArtImageGlitch)
            {
                if (dialogueResult == null)
                    return;

                artImage.color = Color.black;
            }
            
            // A null result or a null graphic ID shows the default radio art.
            SetArt(dialogueResult?.GraphicId);
            _currentTransmissionSpeakerTransform = speakerTransform;
        }

        private void InitArtImages()
        {
            for (var i = 0; i < callersTypeArtContainer.transmissionArtSprites.Count; i++)
            {
                var spriteInfo = callersTypeArtContainer.transmissionArtSprites[i];
                // Add throws on a repeated graphic ID, so IDs in the container must be unique.
                _transmissionArtSprites.Add(spriteInfo.graphicId, spriteInfo.sprite);

                // An empty container leaves the default art null.
                if (i == 0)
                {
                    _radioImageArt = spriteInfo.sprite;
                }
            }
        }

        public void SetArt(string id)
        {
            if (transmissionGlitchAnimation)
                transmissionGlitchAnimation.Play(() => artImage.color = Color.white);

            var art = GetArtSpriteByGraphicId(id);
            artImage.sprite = art;
        }

        private Sprite GetArtSpriteByGraphicId(string graphicId)
        {
            if (graphicId == null)
            {
                return _radioImageArt;
            }

            if (_transmissionArtSprites.TryGetValue(graphicId, out var value))
                return value;
            
            Debug.LogWarning($"Transmission graphic id: {graphicId} does not exists!", callersTypeArtContainer);
            return _radioImageArt;
        }

        /// <summary>
        /// Subscribed to the cloud's finish-hide event, so once the cloud is gone a click only
        /// raises OnDialogueCloudClicked.
        /// </summary>
        public void ResetTransmissionCanvas()
        {
            _currentTransmissionSpeakerTransform = null;
            _currentRadioTellingInfo = null;
        }

        public void ShowDefaultSprite()
        {
            artImage.sprite = _radioImageArt;
        }

        private void OnPlayLine(DialogueLine obj)
        {
            dialoguePortraitSetter.HandlePortrait(obj);
        }

        public void HidePortrait()
        {
            dialoguePortraitSetter.HidePortrait();
        }

        public void HandleCenterPin(Dialogue dialogue)
        {
            // A marker to center on takes precedence over an action ID; with neither, the pin is
            // cleared and hidden.
            if (!string.IsNullOrEmpty(dialogue.MarkerIdToCenterCamOnStart))
            {
                SetActionOnClickPin(() => CenterOnMarker(dialogue.MarkerIdToCenterCamOnStart));
            }
            else if (!string.IsNullOrEmpty(dialogue.ActionIdOnClickPin))
            {
                SetActionIdOnClickPin(dialogue.ActionIdOnClickPin);
            }
            else
            {
                ResetPin();
            }
        }

        private void CenterOnMarker(string dialogueMarkerIdToCenterCamOnStart)
        {
            var marker =  _eventsSystemController.MarkersController.GetMarkerById(dialogueMarkerIdToCenterCamOnStart);
            // Unity's null test returns early for a missing or destroyed marker.
            if (!marker)
                return;

            var gameCamera = GameCamera.Active;
            gameCamera.CenterOnObjectWithCamZoom(marker.transform);
        }

        public void ResetPin()
        {
            SetActionOnClickPin(null);
        }

        public void SetActionIdOnClickPin(string actionIdOnClickPin)
        {
            // The ID is captured now, and the action starts only when the pin is clicked.
            SetActionOnClickPin(() => _eventsSystemController.StartAction(actionIdOnClickPin));
        }

        private void SetActionOnClickPin(Action actionOnClick)
        {
            _actionOnClickPin = actionOnClick;
            // The pin is visible exactly when an action is set.
            SetPinState(actionOnClick != null);
        }

        private void OnClickPin(PointerEventData obj)
        {
            _actionOnClickPin?.Invoke();
        }

        private void SetPinState(bool pinState)
        {
            pinBtn.gameObject.SetActive(pinState);
        }

        public bool HidePanelIfActive()
        {
            // PanelState turns true only when the show animation completes, so a panel still
            // sliding in is not hidden here. The return value tells the caller whether a hide
            // happened.
            if (transmissionPanelAnimator.PanelState)
            {
                HideTransmissionPanel();
                return true;
            }

            return false;
        }
    }
}

/*
 * Speeds up dialogue playback when clicked. Zenject calls Initialize, which subscribes to
 * line-start and dialogue-end events. The skipper is active from the first line until the dialogue
 * ends, and each new line resets the speed to 1, so a click accelerates only the current line.
 */
using DialogueSystem.Runtime.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace TransmissionSystem.UI
{
    public class TransmissionLineSkipper : MonoBehaviour, IPointerClickHandler, IInitializable
    {
        /// <summary>
        /// Multiplier applied on click; its value comes from the inspector.
        /// </summary>
        [SerializeField] private float _speedMultiplier;
        [Inject] private DialogueManager _dialogueManager;

        private bool _isActive;

        public void Initialize()
        {
            _dialogueManager.OnPlayLine += OnLineStart;
            _dialogueManager.OnDialogueEnded += OnDialogueEnded;
        }

        private void OnDestroy()
        {
            if (_dialogueManager != null)
            {
                _dialogueManager.OnPlayLine -= OnLineStart;
                _dialogueManager.OnDialogueEnded -= OnDialogueEnded;
            }
        }

        private void OnLineStart(DialogueLine line)
        {
            _dialogueManager.SetSpeedMultiplier(1);
            if (!_isActive)
            {
                _isActive = true;
            }
        }

        private void OnDialogueEnded(Dialogue obj)
        {
            _isActive = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_isActive)
            {
                _dialogueManager.SetSpeedMultiplier(_speedMultiplier);
            }
        }
    }
}

/*
 * Draws one pooled dialogue line of a log entry, coloured by speaker. A line with a position or
 * select flag highlights on hover, is clickable, and raises OnShowPositionButtonClicked with the
 * line's position and select flag. VisualLogElement spawns these lines, forwards their clicks and
 * also drives Highlight and Unhighlight for a whole entry.
 */
using System;
using ScriptableObjectScripts;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace UI.TransmissionLogLogic
{
    public class VisualLogDialogueLine : MonoBehaviour, IPoolable, IPointerEnterHandler, IPointerExitHandler
    {
        public class Pool : MonoPoolableMemoryPool<VisualLogDialogueLine>
        {
        }
        
        [SerializeField] private TextMeshProUGUI dialogueLineText;

        [SerializeField] private Button showPositionButton;

        [SerializeField] private Color playerColor;
        [SerializeField] private Color npcColor;
        [SerializeField] private Color highlighterNpcColor;

        public Action<Vector3, bool> OnShowPositionButtonClicked;
        
        private DialogueSystem.Runtime.Core.SpeakerType _speaker;
        private Color _lineColor;
        private LogDialogueLineData _logDialogueLineData;

        public void SetText(LogDialogueLineData logDialogueLineData)
        {
            _logDialogueLineData = logDialogueLineData;
            
            _speaker = _logDialogueLineData.Speaker;
            // Only the Main speaker gets the player colour; every other speaker, NPC included,
            // gets the NPC colour, which Unhighlight later restores.
            _lineColor = _speaker == DialogueSystem.Runtime.Core.SpeakerType.Main ? playerColor : npcColor;
            dialogueLineText.text = _logDialogueLineData.TextToShow;
            dialogueLineText.color = _lineColor;
            showPositionButton.enabled = _logDialogueLineData.ShouldShowPosition || _logDialogueLineData.ShouldSelect;
            showPositionButton.interactable = _logDialogueLineData.ShouldShowPosition || _logDialogueLineData.ShouldSelect;

            if (logDialogueLineData.ShouldShowPosition)
            {
                // A listener is added on each SetText call and OnDespawned removes all listeners,
                // so a reused line does not keep earlier ones.
                showPositionButton.onClick.AddListener(InvokeOnShowPositionButtonClicked);
            }
        }

        public void OnSpawned()
        {
        }

        public void OnDespawned()
        {
            transform.parent = null;
            showPositionButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// A line without a position or select flag ignores hovering, so plain text never changes
        /// colour.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_logDialogueLineData.ShouldShowPosition || _logDialogueLineData.ShouldSelect)
            {
                Highlight();
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_logDialogueLineData.ShouldShowPosition || _logDialogueLineData.ShouldSelect)
            {
                Unhighlight();
            }
        }

        public void Highlight()
        {
            dialogueLineText.color = highlighterNpcColor;
        }

        public void Unhighlight()
        {
            dialogueLineText.color = _lineColor;
        }

        private void InvokeOnShowPositionButtonClicked()
        {
            OnShowPositionButtonClicked?.Invoke(_logDialogueLineData.PositionToShow, _logDialogueLineData.ShouldSelect);
            // After a click the text is set to the NPC colour, which clears a hover highlight even
            // on a Main speaker's line.
            dialogueLineText.color = npcColor;
        }
    }
}

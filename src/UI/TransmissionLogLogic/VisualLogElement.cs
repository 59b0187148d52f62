/*
 * Draws one transmission log entry: a date, plus one pooled VisualLogDialogueLine for each line of
 * the entry's data, parented under its own container. Line clicks are re-raised through
 * OnShowPositionButtonClicked. The entry's own button is interactable only when the entry has a
 * graphic id, and it raises OnChangeGraphicButtonClicked with that id; TransmissionLogShower
 * subscribes to both. SetupElement must run before despawning or hovering, because both walk the
 * lines it created.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace UI.TransmissionLogLogic
{
    public class VisualLogElement : MonoBehaviour, IPoolable, IPointerEnterHandler, IPointerExitHandler
    {
        public class Pool : MonoPoolableMemoryPool<VisualLogElement>
        {
        }
        
        [SerializeField] private TextMeshProUGUI dateText;
        [SerializeField] private Transform dialogueLinesParent;
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private Button button;

        public Action<Vector3, bool> OnShowPositionButtonClicked;
        public Action<string> OnChangeGraphicButtonClicked;

        private VisualLogDialogueLine.Pool _logDialogueLinesPool;
        private TransmissionSystem.LogElementData _logElementData;
        private VisualLogDialogueLine[] _createdLines;

        private bool _hasGraphic;
        
        [Inject]
        public void Construct(VisualLogDialogueLine.Pool logDialogueLinesPool)
        {
            _logDialogueLinesPool = logDialogueLinesPool;

            // Added once at injection rather than on each SetupElement, so reusing a pooled
            // element never stacks click listeners.
            button.onClick.AddListener(HandleButtonClick);
        }
        
        private void OnDestroy()
        {
            button.onClick.RemoveListener(HandleButtonClick);
        }

        public void SetupElement(TransmissionSystem.LogElementData logElementData)
        {
            _logElementData = logElementData;
            // A null GraphicId turns the entry into plain text: the button stays non-interactable
            // and hovering highlights nothing.
            _hasGraphic = logElementData.GraphicId != null;
            
            dateText.text = logElementData.GetDateAsText();
            button.interactable = _hasGraphic;

            // A fresh array on each setup, sized to the entry's lines; an entry with no lines gets
            // an empty array and spawns nothing.
            _createdLines = new VisualLogDialogueLine[logElementData.LogDialogueLines.Length];

            for (int i = 0; i < _createdLines.Length; i++)
            {
                _createdLines[i] = _logDialogueLinesPool.Spawn();
                _createdLines[i].SetText(_logElementData.LogDialogueLines[i]);
                _createdLines[i].transform.SetParent(dialogueLinesParent, false);
                _createdLines[i].transform.localScale = Vector3.one;
                _createdLines[i].OnShowPositionButtonClicked += InvokeOnShowPositionButtonClicked;
            }
        }

        public void OnSpawned()
        {
        }

        public void OnDespawned()
        {
            // Unsubscribing before returning each line to its pool keeps a reused line from
            // calling back into this element.
            foreach (var line in _createdLines)
            {
                line.OnShowPositionButtonClicked -= InvokeOnShowPositionButtonClicked;
                _logDialogueLinesPool.Despawn(line);
            }
        }

        private void HandleButtonClick()
        {
            OnChangeGraphicButtonClicked?.Invoke(_logElementData.GraphicId);
        }

        private void InvokeOnShowPositionButtonClicked(Vector3 position, bool shouldSelect)
        {
            OnShowPositionButtonClicked?.Invoke(position, shouldSelect);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (_hasGraphic)
            {
                // Hovering an entry that has a graphic highlights all of its lines at once, in
                // addition to each line's own hover rule.
                foreach (var line in _createdLines)
                {
                    line.Highlight();
                }   
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_hasGraphic)
            {
                foreach (var line in _createdLines)
                {
                    line.Unhighlight();
                }   
            }
        }
    }
}

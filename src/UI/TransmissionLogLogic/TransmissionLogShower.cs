/*
 * Shows a transmission log as a scrollable list of pooled VisualLogElement entries, starting from
 * the end of the log's element list and loading further entries in growing batches whenever the
 * scrollbar reaches value 1. ShowTransmissionLog swaps the dialogue panel for the log panel and
 * spawns the first batch. A scroll change can start HandleNewElementsLoad, which calls
 * AddLogElements to fill in entries walking backward through the list. HideTransmissionLog returns
 * every element to the pool. _canChangeValue and _shouldAllowLoadElements together gate loading,
 * and each element's click events are re-raised through this class's own actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Audio;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TransmissionSystem;
using System.Linq;

namespace UI.TransmissionLogLogic
{
    public class TransmissionLogShower : MonoBehaviour
    {
        [SerializeField] private bool useLogLoadAnim = true;
        
        [SerializeField] private GameObject transmissionLogRect;
        [SerializeField] private GameObject dialogueRect;

        [SerializeField] private VerticalLayoutGroup verticalLayoutGroup;
        [SerializeField] private RectTransform verticalLayoutGroupRectTransform;

        [SerializeField] private Scrollbar scrollbar;

        [SerializeField] private Transform contentTransform;
        [SerializeField] private RectTransform contentRectTransform;
        [SerializeField] private Transform answerButtonsParent;
        [SerializeField] private BlockCameraArea blockCameraArea;
        [SerializeField] private LogLoadAnim logLoadAnimPrefab;

        public Action<Vector3, bool> OnShowPositionButtonClicked;
        public Action<string> OnChangeGraphicButtonClicked;
        
        /// <summary>
        /// Keyed by each log element's Guid, and AddLogElements checks it first, so no element is
        /// spawned twice; Dictionary.Add would throw on a repeated key.
        /// </summary>
        private Dictionary<string, VisualLogElement> _spawnedElements = new Dictionary<string, VisualLogElement>();

        private const int ElementsLoadCount = 5;
        private VisualLogElement.Pool _visualLogElementsPool;
        private AudioManager _audioManager;

        private WaitForEndOfFrame _waitForEndOfFrame = new WaitForEndOfFrame();
        private readonly WaitForSeconds _reloadAddingElements = new WaitForSeconds(0.5f);
        private readonly WaitForSeconds _firstReloadAddingElements = new WaitForSeconds(1.25f);

        private TransmissionLog _currentTransmissionLog;
        private LogLoadAnim _logLoadAnim;

        private int _currentLoadCount;

        private bool _canChangeValue;
        private bool _shouldAllowLoadElements;
        
        [Inject]
        public void Construct(VisualLogElement.Pool visualLogElementsPool, AudioManager audioManager)
        {
            _visualLogElementsPool = visualLogElementsPool;
            _audioManager = audioManager;

            scrollbar.onValueChanged.AddListener(HandleScrollValueChanged);
            
            if (useLogLoadAnim)
            {
                // The single loading indicator is created once here and kept under the content,
                // and ResetLogLoadAnim moves it to the first sibling so it sits above every
                // element.
                _logLoadAnim = Instantiate(logLoadAnimPrefab);
                
                Transform logLoadAnimTransform = _logLoadAnim.transform;
                
                logLoadAnimTransform.SetParent(contentTransform, false);
                logLoadAnimTransform.localScale = Vector3.one;
            }
        }
        
        private void OnDestroy()
        {
            foreach (var visualLogElement in _spawnedElements.Values)
            {
                visualLogElement.OnChangeGraphicButtonClicked -= InvokeOnChangeGraphicButtonClicked;
                visualLogElement.OnShowPositionButtonClicked -= InvokeOnShowPositionButtonClicked;
            }
        }
        
        private void InvokeOnChangeGraphicButtonClicked(string graphicId)
        {
            OnChangeGraphicButtonClicked?.Invoke(graphicId);
        }

        public void ShowTransmissionLog(TransmissionLog transmissionLog)
        {
            _spawnedElements.Clear();

            _currentTransmissionLog = transmissionLog;
            _currentLoadCount = ElementsLoadCount;
            // Further batches are allowed only when the log holds more than the 5 elements of the
            // first batch.
            _shouldAllowLoadElements = _currentTransmissionLog.LogElements.Count > ElementsLoadCount;
            
            transmissionLogRect.SetActive(true);
            dialogueRect.SetActive(false);
            
            _audioManager.PlayTransmissionBackground(null);

            AddLogElements();
            ResetLogLoadAnim(_shouldAllowLoadElements);
            
            StartCoroutine(UpdateScroll());

            // ReloadAddingElements sets _canChangeValue to true after 1.25 s, and only then can
            // the scrollbar start a load.
            if (_shouldAllowLoadElements)
            {
                StartCoroutine(ReloadAddingElements(_firstReloadAddingElements));
            }
            
            scrollbar.value = 0;
        }

        public void HideTransmissionLog()
        {
            foreach (var visualLogElement in _spawnedElements.Values)
            {
                visualLogElement.OnChangeGraphicButtonClicked -= InvokeOnChangeGraphicButtonClicked;
                visualLogElement.OnShowPositionButtonClicked -= InvokeOnShowPositionButtonClicked;
                _visualLogElementsPool.Despawn(visualLogElement);
                visualLogElement.transform.parent = null;
            }
            
            _spawnedElements.Clear();
            scrollbar.value = 0;
            
            _audioManager.StopTransmissionBackground();
            
            transmissionLogRect.SetActive(false);
            dialogueRect.SetActive(true);

            LayoutRebuilder.ForceRebuildLayoutImmediate(verticalLayoutGroupRectTransform);
        }

        private void SpawnVisualLogElement(LogElementData logElementData)
        {
            VisualLogElement visualLogElement = _visualLogElementsPool.Spawn();
            Transform visualLogElementTransform = visualLogElement.transform;
            
            visualLogElementTransform.SetParent(contentTransform, false);
            visualLogElementTransform.localScale = Vector3.one;
            visualLogElement.SetupElement(logElementData);

            visualLogElement.OnShowPositionButtonClicked += InvokeOnShowPositionButtonClicked;
            visualLogElement.OnChangeGraphicButtonClicked += InvokeOnChangeGraphicButtonClicked;
            _spawnedElements.Add(logElementData.Guid, visualLogElement);
            // Each new element becomes the first child, so within a batch spawned from the log's
            // end backward, the element spawned last appears at the top of the content.
            visualLogElementTransform.SetAsFirstSibling();
            visualLogElement.gameObject.name = "VisualLogElement" + logElementData.CountId;
        }

        private void ResetLogLoadAnim(bool shouldShow)
        {
            if (useLogLoadAnim)
            {
                _logLoadAnim.gameObject.SetActive(shouldShow);
                _logLoadAnim.transform.SetAsFirstSibling();
            }
        }

        private IEnumerator UpdateScroll(bool resetScrollValue = true)
        {
            // Waits for the end of the frame so the newly parented elements exist before the
            // layout group is enabled and rebuilt. It then waits again before moving the
            // scrollbar, so the new content size has taken effect.
            yield return _waitForEndOfFrame;
            verticalLayoutGroup.enabled = true;
            
            LayoutRebuilder.ForceRebuildLayoutImmediate(verticalLayoutGroupRectTransform);
            
            yield return _waitForEndOfFrame;
            
            if (resetScrollValue)
            {
                scrollbar.value = 0;
            }
        }

        private void InvokeOnShowPositionButtonClicked(Vector3 position, bool shouldSelect)
        {
            OnShowPositionButtonClicked?.Invoke(position, shouldSelect);
        }

        private void HandleScrollValueChanged(float value)
        {
            // A load starts only when the scrollbar reaches 1, _canChangeValue has been set by the
            // start delay or a finished load, and more elements remain. Clearing the flag first
            // stops repeated events during the 0.5 s wait from starting a second load.
            if (1f - value <= 0f && _canChangeValue && _shouldAllowLoadElements)
            {
                _canChangeValue = false;
                StartCoroutine(HandleNewElementsLoad());
            }
        }

        private IEnumerator HandleNewElementsLoad()
        {
            yield return _reloadAddingElements;

            _ = _spawnedElements.Last().Value;
            // The batch size grows by 5 on each load, so AddLogElements walks 5, then 10, then 15
            // indices below the last spawned element.
            _currentLoadCount += ElementsLoadCount;
            AddLogElements();
            
            if (useLogLoadAnim)
            {
                // Recomputed after each batch: it becomes false once every log element is spawned,
                // which ends further loading and hides the indicator.
                _shouldAllowLoadElements = _currentTransmissionLog.LogElements.Count > ElementsLoadCount && _spawnedElements.Count < _currentTransmissionLog.LogElements.Count;
                _logLoadAnim.gameObject.SetActive(_shouldAllowLoadElements);   
            }
            
            // _canChangeValue is still false here, so the change event from moving the scrollbar
            // to 0.75 cannot start another load before the flag is set back below.
            scrollbar.value = 0.75f;
            
            StartCoroutine(UpdateScroll(false));
            _canChangeValue = true;
        }

        private void AddLogElements()
        {
            int startId = _spawnedElements.Count;
            // startIndex is the highest log index not yet spawned, and the loop walks down from
            // it, skipping negative indices. With 12 elements, the first call (load count 5,
            // nothing spawned) spawns indices 11 down to 7. The next call (count 10, 5 spawned)
            // starts at 6 and spawns 6 down to 0, and its last three steps fall below zero.
            int startIndex = _currentTransmissionLog.LogElements.Count - startId - 1;
            
            for (int i = 0; i < _currentLoadCount; i++)
            {
                int index = startIndex - i;
                
                if (index >= 0 &&!_spawnedElements.ContainsKey(_currentTransmissionLog.LogElements[index].Guid))
                {
                    SpawnVisualLogElement(_currentTransmissionLog.LogElements[index]);
                }
            }
        }

        private IEnumerator ReloadAddingElements(WaitForSeconds waitForSeconds)
        {
            yield return waitForSeconds;
            _canChangeValue = true;
        }
    }
}

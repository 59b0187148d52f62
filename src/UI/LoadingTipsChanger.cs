/*
 * Shows localized loading tips in a text field, cycling through them on a timer and on manual next
 * or previous requests. The tips are the localization entries whose keys start with the tip
 * prefix, with control descriptions substituted and the order shuffled. The tip on screen is held
 * apart from a linked list that works as a rotating queue: moving forward appends the current tip
 * to the tail and takes the head, and moving back pushes it to the head and takes the tail.
 * StartTipsShowing must run first, since it builds the list and the reused wait object that the
 * timer coroutine yields on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Language;
using MapOperator.Runtime.Utils.Extensions;
using GameInput;
using TMPro;
using UnityEngine;

namespace UI
{
    public class LoadingTipsChanger : MonoBehaviour
    {
        #region Constants
        
        private const string LoadingTipStartKey = "loadingTip";
        private const string LoadingTipWarningKey = "warning_loadingTip";

        #endregion

        #region Fields

        [SerializeField] private TextMeshProUGUI tipsText;
        [SerializeField] private bool shouldChangeDuringLoad;
        [SerializeField] private float tipChangingDelay;

        /// <summary>
        /// Rotating queue of the tips not currently on screen; the shown tip lives in
        /// _currentString.
        /// </summary>
        private LinkedList<string> _tips;

        private Coroutine _changingCoroutine;
        private WaitForSeconds _waitForNextScreen;

        private string _longLoadingWarningText;

        private string _currentString;

        #endregion

        #region MonoBehaviour callbacks

        /// <summary>
        /// Rebuilds the wait from tipChangingDelay on every call, but loads tips and the warning
        /// text only while the list is null or empty, so a repeated StartTipsShowing keeps the
        /// existing rotation.
        /// </summary>
        private void Initialize()
        {
            _waitForNextScreen = new WaitForSeconds(tipChangingDelay);

            if (_tips != null && _tips.Count > 0)
            {
                return;
            }
            
            _tips = new LinkedList<string>(LoadTips());
            _longLoadingWarningText = LEManager.Get(LoadingTipWarningKey);
        }

        public void StartTipsShowing()
        {
            Initialize();
            SetupNextTip();
            
            // Stopping first means a repeated start does not leave an older coroutine running
            // alongside the new one.
            StopTipChanging();
            StartTipChanging();
        }

        private void OnDestroy()
        {
            StopTipChanging();
        }

        #endregion

        #region API

        /// <summary>
        /// Restarting the timer gives the manually chosen tip the full delay before the next
        /// automatic change.
        /// </summary>
        public void ShowNextTipManually()
        {
            StopTipChanging();

            SetupNextTip();

            StartTipChanging();
        }

        public void ShowPreviousTipManually()
        {
            StopTipChanging();
            
            SetupPreviousTip();
            
            StartTipChanging();
        }

        #endregion

        #region Methods

        private void StartTipChanging()
        {
            if (shouldChangeDuringLoad)
            {
                _changingCoroutine = StartCoroutine(ChangingCoroutine());
            }
        }

        public void StopTipChanging()
        {
            if (_changingCoroutine != null)
            {
                StopCoroutine(_changingCoroutine);
            }
        }

        /// <summary>
        /// Runs until stopped, advancing one tip after each delay, and yields the cached
        /// WaitForSeconds instead of allocating one per iteration.
        /// </summary>
        IEnumerator ChangingCoroutine()
        {
            while (true)
            {
                yield return _waitForNextScreen;
                SetupNextTip();
            }
        }

        private void SetupNextTip()
        {
            tipsText.text = GetNextTip();
        }

        private void SetupPreviousTip()
        {
            tipsText.text = GetPreviousTip();
        }

        /// <summary>
        /// Example: with queue [A, B, C] and nothing shown, the first call returns A and leaves [B,
        /// C]; the next call appends A and returns B, leaving [C, A].
        /// </summary>
        private string GetNextTip()
        {
            if (_tips.Count == 0)
            {
                return string.Empty;
            }

            if (_currentString != null)
            {
                _tips.AddLast(_currentString);
            }

            _currentString = _tips.First();
            _tips.RemoveFirst();

            return _currentString;
        }
        
        /// <summary>
        /// Undoes a forward step: with B shown and queue [C, A], B is pushed to the head giving [B,
        /// C, A], then A is taken from the tail, leaving [B, C].
        /// </summary>
        private string GetPreviousTip()
        {
            if (_tips.Count == 0)
            {
                return string.Empty;
            }
            
            if (_currentString != null)
            {
                _tips.AddFirst(_currentString);
            }

            _currentString = _tips.Last();
            _tips.RemoveLast();

            return _currentString;
        }

        private string[] LoadTips()
        {
            List<string> result = new List<string>();
            
            IEnumerable<string> temporaryKeys = LEManager.GetAllKeys();

            foreach (string tempKey in temporaryKeys)
            {
                // The warning key starts with a different prefix, so the warning never ends up
                // among the tips.
                if (tempKey.StartsWith(LoadingTipStartKey))
                {
                    result.Add(GameInput.ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(LEManager.Get(tempKey)));
                }
            }

            result.Shuffle();
            
            return result.ToArray();
        }

        /// <summary>
        /// Uses the text cached by Initialize or UpdateAllTips.
        /// </summary>
        public void ShowWarning()
        {
            tipsText.text = _longLoadingWarningText;
        }

        /// <summary>
        /// Reloads and reshuffles the tips and reloads the warning from LEManager; the tip
        /// currently shown stays in _currentString.
        /// </summary>
        public void UpdateAllTips()
        {
            _tips = new LinkedList<string>(LoadTips());
            _longLoadingWarningText = LEManager.Get(LoadingTipWarningKey);
        }

        #endregion
    }
}

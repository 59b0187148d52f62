/*
 * Watches Unity's log for exceptions and, when the saved auto-detect flag is on and no report is
 * already open, pauses the game, blocks keyboard input and opens the bug report window with the
 * exception text. Identical consecutive exceptions are counted, and a long run marks the report as
 * a blocker. In the "Game" scene a blocker forces the window open with a back-to-menu callback,
 * and in "Main" it sends the report and quits. Start switches the flag on for two Steam beta
 * branch names.
 */
using System;
using System.Collections;
using GameInput;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities.Extensions;
using Zenject;
using ZenjectExtensions.Installers;

namespace Utilities.BugDetector
{
    public class BugDetector : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key for the saved on/off flag, written by SetState and read on every
        /// exception.
        /// </summary>
        private const string BugDetectorStateKey = "AutoBugDetector";

        [Inject]
        public BugReportWindow bugReportWindow;
        [Inject]
        private KeyboardControllersManager _keyboardControllersManager;

        private GameManager _gameManager;

        /// <summary>
        /// Set by ShowBugReporter and cleared by OnClose; ForceShowIfNotActive leaves it unchanged.
        /// </summary>
        private bool _isActive;
        public bool IsActive => _isActive;

        private string _previousExceptionStackTrace;
        private int _sameExceptionCounter;
        private bool _isQuitting;
        private const int SameExceptionCountToMarkAsCritic = 30;
        
        /// <summary>
        /// Looks up the scene object on first use and caches it, so the search runs again only
        /// while none is found.
        /// </summary>
        private GameManager GameManager
        {
            get
            {
                if (_gameManager == null)
                {
                    _gameManager = FindObjectOfType<GameManager>();
                }

                return _gameManager;
            }
        }

        private void Awake()
        {
            // Subscribing here and unsubscribing in OnDestroy stops callbacks from reaching a
            // destroyed component.
            Application.logMessageReceived += LogCallback;
        }
        
        private void OnDestroy()
        {
            Application.logMessageReceived -= LogCallback;
        }

        private void Start()
        {
            SteamApps.GetCurrentBetaName(out string steamBranchName, 128);
            if (steamBranchName == "open_beta" || steamBranchName == "internal")
            {
                SetState(true);
            }
        }
        
        private void LogCallback(string logString, string stacktrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                string exceptionString = logString + Environment.NewLine;
                exceptionString += stacktrace;

                // Counting runs before the open-window check, so repeats are still counted while a
                // report is showing.
                HandleSameExceptionStackTrace(exceptionString);

                if (_isActive)
                {
                    return;
                }

                if (PlayerPrefsExtension.GetBoolAndCheckIfExists(BugDetectorStateKey, false))
                {
                    ShowBugReporter(exceptionString);
                }
            }
        }

        private void HandleSameExceptionStackTrace(string stacktrace)
        {
            if (_previousExceptionStackTrace == stacktrace)
            {
                // The first occurrence leaves the counter at 0, so the 31st identical exception in
                // a row is the first to reach 30, and every further repeat triggers again.
                _sameExceptionCounter++;
                if (_sameExceptionCounter >= SameExceptionCountToMarkAsCritic)
                {
                    string currentSceneName = SceneManager.GetActiveScene().name;
                    bugReportWindow.SetPrefixInTitle($"BLOCKER ACTIVE SCENE {currentSceneName} ");
                    bugReportWindow.SetLastExceptionStackTrace(stacktrace);
                    if (currentSceneName == "Game")
                    {
                        ForceShowIfNotActive(ScenesManager.BackToMenuCauseException);
                        LogPrinter.PrintLogError($"Load to menu scene because there is an error in the loop: {stacktrace}");
                    }
                    else if (currentSceneName == "Main" && !_isQuitting)
                    {
                        // Setting the flag before starting the coroutine ensures later repeats
                        // start no second quit.
                        _isQuitting = true;
                        UnityEngine.Debug.LogException(new Exception($"Quit the game because there is an error in the loop: {stacktrace}"));
                        StartCoroutine(RunQuitCoroutine());
                    }
                }
            }
            else
            {
                // Any different exception clears the blocker prefix and restarts the count.
                bugReportWindow.SetPrefixInTitle("");
                _sameExceptionCounter = 0;
            }

            _previousExceptionStackTrace = stacktrace;
        }

        private IEnumerator RunQuitCoroutine()
        {
            // Quitting waits until the report has finished sending.
            yield return bugReportWindow.RunSendingCoroutine();
            ApplicationUtility.QuitGame();
        }

        public void ShowBugReporter(string stacktrace = null)
        {
            _isActive = true;
            if (GameManager != null)
                GameManager.PauseGameAndAnyInteractions();
            bugReportWindow.Show(OnClose, stacktrace);
            // The empty controller swallows game input while the window is open, and OnClose
            // restores the previous controller.
            _keyboardControllersManager.SetKeyboardController<EmptyKeyboardController>();
        }

        private void OnClose()
        {
            _isActive = false;
            if (GameManager != null)
                GameManager.UnpauseGameAndAnyInteractions();
            _keyboardControllersManager.SetPreviousKeyboardController();
        }

        public void SetState(bool state)
        {
            PlayerPrefsExtension.SetBool(BugDetectorStateKey, state);
        }

        public void ForceShowIfNotActive(Action onCloseCallback = null)
        {
            if (!IsActive)
            {
                bugReportWindow.RunShowCoroutine(onCloseCallback);
            }
        }
    }
}

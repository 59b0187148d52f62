/*
 * Tracks a tutorial-mode flag stored in PlayerPrefs under a fixed key, read with true as the
 * fallback. After injection it listens for day changes and writes false once day 12 or later
 * arrives. Dispose removes that listener.
 */
using System;
using Controllers.Time;
using Utilities.Extensions;
using Zenject;

public class EventModeHandler: IDisposable
{
    private const string TutorialModeActiveKey = "TutorialModeActive";
    [Inject] private TimeController _timeController;

    public static bool GetTutorialModeState => PlayerPrefsExtension.GetBoolAndCheckIfExists(TutorialModeActiveKey, true);

    [Inject]
    private void Init()
    {
        _timeController.OnDayChanged += CheckDayCondition;
    }

    public void Dispose()
    {
        _timeController.OnDayChanged -= CheckDayCondition;
    }

    private void CheckDayCondition(int day)
    {
        // The check runs on every day change from 12 on, so the false value is written again each
        // day.
        if (day >= 12)
        {
            SetTutorialModeStateInPrefs(false);
        }
    }

    private static void SetTutorialModeStateInPrefs(bool state)
    {
        PlayerPrefsExtension.SetBool(TutorialModeActiveKey, state);
    }
}

using System.Collections.Generic;

namespace Analytics
{
    /// <summary>
    /// Reports changes the player makes in the UI, such as settings, to the analytics handler.
    /// </summary>
    public class UIAnalyticsSender : MonoBehaviourSingleton<UIAnalyticsSender>
    {
        /// <summary>
        /// One event per changed setting: its name, the new value and the old one.
        /// </summary>
        public void SendSettingsChanged(string settingName, string newValue, string oldValue)
        {
            if (AnalyticsHandler.Instance == null)
            {
                return;
            }

            AnalyticsHandler.Instance.Send("SETTINGS_CHANGED", new Dictionary<string, object>
            {
                { "setting", settingName },
                { "value", newValue },
                { "previous", oldValue }
            });
        }
    }
}

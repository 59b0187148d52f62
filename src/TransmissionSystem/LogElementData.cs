/*
 * Stores one saved transmission-log entry: the in-game day and time, the dialogue lines shown, an
 * optional graphic id and an index. JsonProperty on the private-setter properties lets Json.NET
 * write them when a log is loaded. GetDateAsText turns the day and time into a localized header
 * that follows the game's 12- or 24-hour setting.
 */
using System;
using Language;
using Newtonsoft.Json;
using Settings;
using UI.TransmissionLogLogic;
using UnityEngine;

namespace TransmissionSystem
{
    [Serializable]
    public class LogElementData
    {
        [JsonProperty]
        public string callId;
        
        [JsonProperty]
        public string Guid { get; set; }
        
        [JsonProperty]
        public TimeSpan TimeSpan { get; private set; }
        
        [JsonProperty]
        public int Day { get; private set; }
        
        [JsonProperty]
        public LogDialogueLineData[] LogDialogueLines { get; private set; }
        
        /// <summary>
        /// Position of this entry in its TransmissionLog, set by TransmissionLog.AddElement.
        /// </summary>
        [JsonProperty]
        public int CountId { get; private set; }
        
        [JsonProperty]
        public string GraphicId { get; private set; }
        
        public LogElementData(TimeSpan timeSpan, 
            int day, LogDialogueLineData[] logDialogueLines, string graphicId)
        {
            // Every constructed entry gets a fresh Guid string.
            Guid = System.Guid.NewGuid().ToString();
            Day = day;
            TimeSpan = timeSpan;
            LogDialogueLines = logDialogueLines;
            GraphicId = graphicId;
        }
        
        public void SetCountId(int countId)
        {
            CountId = countId;
        }
        
        public string GetDateAsText()
        {
            // The localized "Day" word has its colons removed and is followed by the day number
            // and a comma.
            var text = $"{LEManager.Get("StaticTranslate.Day", false).Replace(":", string.Empty)} {Day}, ";

            if (GameSettings.Instance.FormatOfTime == TimeFormat.H12)
            {
                // For the 12-hour format, 13:05 gives "01:05 PM", 12:30 gives "12:30 PM" and 09:00
                // gives "09:00 AM".
                if (TimeSpan.Hours > 12)
                {
                    text += string.Format("{0:00}:{1:00} PM", TimeSpan.Hours - 12, TimeSpan.Minutes);
                }
                else
                {
                    text += string.Format("{0:00}:{1:00}", TimeSpan.Hours, TimeSpan.Minutes);

                    if (TimeSpan.Hours == 12)
                        text += " PM";
                    else text += " AM";
                }
            }
            else
            {
                text += string.Format("{0:00}:{1:00}", TimeSpan.Hours, TimeSpan.Minutes);
            }
    
            return text;
        }
    }
}

/*
 * Holds the ordered list of log entries that is serialized with Json.NET, numbers each entry as it
 * is added, and can render the whole log as plain text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UI.TransmissionLogLogic;

namespace TransmissionSystem
{
    [Serializable]
    public class TransmissionLog
    {
        [JsonProperty]
        public List<LogElementData> LogElements = new List<LogElementData>();

        [JsonConstructor]
        public TransmissionLog()
        {
        }

        public void AddElement(LogElementData logElementData)
        {
            // The index is the count before appending, so entries are numbered 0, 1, 2 in the
            // order they were added.
            logElementData.SetCountId(LogElements.Count);
            LogElements.Add(logElementData);
        }

        /// <summary>
        /// For each entry it writes the date header, then each line's TextToShow on its own line,
        /// then a blank line; an empty log gives "".
        /// </summary>
        public string GetAsText()
        {
            var text = "";

            for (var index = 0; index < LogElements.Count; index++)
            {
                var element = LogElements[index];
                
                text += element.GetDateAsText() + "\n";

                for (int i = 0; i < element.LogDialogueLines.Length; i++)
                {
                    LogDialogueLineData item = element.LogDialogueLines[i];
                    text += item.TextToShow + "\n";
                }
                text += "\n";
            }
            
            return text;
        }
    }
}

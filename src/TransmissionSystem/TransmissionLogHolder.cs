/*
 * Gathers the lines of one transmission, from dialogue lines or radio messages, into a buffer. On
 * save it packs them with the current game day and time and an optional graphic id into a
 * LogElementData. That entry is passed to the saved data, after which the buffer and graphic id
 * are reset for the next transmission.
 */
using System;
using System.Collections.Generic;
using Controllers.Time;
using DialogueSystem.Runtime.Core;
using JetBrains.Annotations;
using ScriptableObjectScripts.Radio;
using UI.TransmissionLogLogic;

namespace TransmissionSystem
{
    public class TransmissionLogHolder
    {
        private readonly TimeController _timeController;
        
        [CanBeNull]
        private string _graphicId;
        
        private List<LogDialogueLineData> Buffer => _buffer;

        private List<LogDialogueLineData> _buffer = new List<LogDialogueLineData>();

        public TransmissionLogHolder(TimeController timeController)
        {
            _timeController = timeController;
        }
        
        public void UpdateTransmissionLog(DialogueLine dialogueLine)
        {
            _buffer.Add(new LogDialogueLineData(dialogueLine));
        }

        /// <summary>
        /// The position to show and the selecting step are added only when the radio message has
        /// the matching flag set.
        /// </summary>
        public void UpdateTransmissionLog(RadioTellingInfo radioTellingInfo)
        {
            var dialogLineData = new LogDialogueLineData(radioTellingInfo);

            if (radioTellingInfo.CenterOnPosition)
            {
                dialogLineData.AddPositionToShow(radioTellingInfo.PositionToShow);
            }

            if (radioTellingInfo.SelectAfterCentering)
            {
                dialogLineData.AddSelecting();
            }

            _buffer.Add(dialogLineData);
        }
        
        /// <summary>
        /// Takes the graphic id from the dialogue before saving; the parameterless overload saves
        /// with whatever id is held, which is null after any earlier save.
        /// </summary>
        public void SaveTransmissionLog(Dialogue dialogue)
        {
            _graphicId = dialogue.GraphicID;
            SaveTransmissionLog();
        }

        public void SaveTransmissionLog()
        {
            // GetLogElement copies the buffer into an array before it is cleared, so the saved
            // entry keeps its lines. An empty buffer still saves an entry with no lines.
            SaveHandler.SaveData.UpdateTransmissionLog(GetLogElement());
            _buffer.Clear();
            _graphicId = null;
        }
        
        private LogElementData GetLogElement()
        {
            return new LogElementData(TimeController.GetTimeSpan(), TimeController.Day, 
                _buffer.ToArray(), _graphicId);
        }
    }
}

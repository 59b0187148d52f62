/*
 * Holds all radio message assets and indexes them by the two message enums. OnEnable rebuilds both
 * dictionaries each time the asset is enabled. It parses each message's id string against
 * WorkersRadioMessages and against RadioMessagesIdSquads, so a message whose id names a member of
 * both enums lands in both. Initialize, called through Zenject, runs MyInit on every message, and
 * Dispose disposes each message.
 */
using System;
using System.Collections.Generic;
using Radio;
using UnityEngine;
using Zenject;

namespace ScriptableObjectScripts.Radio
{
    public class RadioMessages : ScriptableObject, IInitializable, IDisposable
    {
        [SerializeField] public List<RadioMessage> listRadioMessages;
        [SerializeField] public List<RadioMessageVoice> listRadioMessageVoice;

        private Dictionary<WorkersRadioMessages, RadioMessage>
            _workersRadioMessages;

        private Dictionary<RadioMessagesIdSquads, RadioMessage> _squadsRadioMessages;

        private Dictionary<RadioMessage, List<FMOD.Sound>> _loadedSounds =
            new Dictionary<RadioMessage, List<FMOD.Sound>>();

        private void OnEnable()
        {
            _workersRadioMessages = new Dictionary<WorkersRadioMessages, RadioMessage>();
            _squadsRadioMessages= new Dictionary<RadioMessagesIdSquads, RadioMessage>();
            foreach (RadioMessage radioMessage in listRadioMessages)
            {
                // Enum.TryParse is case-sensitive here. Ids that match neither enum are left out,
                // and a repeated id makes Add throw ArgumentException.
                if (Enum.TryParse(radioMessage.id, out WorkersRadioMessages id))
                {
                    _workersRadioMessages.Add(id, radioMessage);
                }
                if (Enum.TryParse(radioMessage.id, out RadioMessagesIdSquads id2))
                {
                    _squadsRadioMessages.Add(id2, radioMessage);
                }
            }
        }

        public void Initialize()
        {
            foreach (RadioMessage radioMessage in listRadioMessages)
            {
                radioMessage.MyInit();
            }

            LoadRadioMessageAudio();
        }

        private void LoadRadioMessageAudio()
        {
            foreach (RadioMessage radioMessage in listRadioMessages)
            {     
            }
        }

        /// <summary>
        /// Both overloads throw KeyNotFoundException for an id with no message in the list.
        /// </summary>
        public RadioMessage GetRadioMessage(RadioMessagesIdSquads id)
        {
            return _squadsRadioMessages[id];
        }

        public RadioMessage GetRadioMessage(WorkersRadioMessages id)
        {
            return _workersRadioMessages[id];
        }

        public void Dispose()
        {
            foreach (RadioMessage radioMessage in listRadioMessages)
            {
                radioMessage.Dispose();
            }
        }
    }
}

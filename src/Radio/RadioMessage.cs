/*
 * Defines one radio message asset: its id, speaker, priority, type, display flags and timing
 * delays, plus a cached localized text. MyInit reads that text under the key "Radio." plus the id
 * and reads it again whenever the language changes, until Dispose removes the handler. Messages
 * that use neither the radio bar nor the tooltip skip translation entirely.
 */
using DialogueSystem.Runtime.Core;
using Language;
using UnityEngine;
using System;

namespace Radio
{
    [CreateAssetMenu(fileName = "RadioMessage", menuName = "ScriptableObject/RadioMessage")]
    public class RadioMessage : ScriptableObject
    {
        [SerializeField] internal string id;
        [SerializeField] internal NpcSpeakerType npcSpeakerType;

        [SerializeField] internal int priorityInRadio;

        /// <summary>
        /// Not marked for serialization, so this value is runtime state only.
        /// </summary>
        [HideInInspector]
        internal float lastMessageTime;

        [SerializeField] public MessageType messageType;

        [SerializeField] internal bool useRadioBar = true;
        [SerializeField] internal bool useTooltip = true;

        [Space(10)]
        [SerializeField] public float delayBetweenMessagesGTS;
        [SerializeField] public float delayBetweenMessagesRTS;
        [SerializeField] public float delayBetweenMessagesForEveryResource;
        [SerializeField] public float delayBetweenMessagesForEveryStructure;

        [SerializeField] public float showingTimeRTS = 1f;

        [NonSerialized]
        private string translationMessage;

        public int PriorityInRadio => priorityInRadio;

        public string GetTooltipText()
        {
            return translationMessage;
        }

        public string GetTranslationKey()
        {
            return $"Radio.{id}";
        }

        public string GetAudioName()
        {
            return id;
        }

        public bool UseTranslation()
        {
            return useRadioBar || useTooltip;
        }

        /// <summary>
        /// Each call adds another language-change handler, so every MyInit needs a matching
        /// Dispose.
        /// </summary>
        public void MyInit()
        {
            if (!UseTranslation())
                return;
            GetTranslationString();
            LEManager.OnLanguageChanged += GetTranslationString;
        }

        /// <summary>
        /// Returns the cached text when a display flag is on; when both are off it logs an error
        /// and returns null, because MyInit never filled the cache in that case.
        /// </summary>
        public string GetTranslation()
        {
            if (UseTranslation())
                return translationMessage;
            else
            {
                Debug.LogError("you shoud not take translation if UseTranslation false");
                return null;
            }
        }

        
        public void Dispose()
        {
            LEManager.OnLanguageChanged -= GetTranslationString;
        }

        void GetTranslationString()
        {
            var id = GetTranslationKey();
            translationMessage = LEManager.Get(id, false);
        }

    }

}

/*
 * Holds, in one asset, the mumble clips for operator lines, for lines of each named NPC and a
 * default NPC set, each split into short, medium and long, plus the character thresholds of those
 * length classes. Callers pick the clip through the operator or NPC getters; the NPC getter gives
 * null for an unlisted speaker, while GetDefaultNpcClip reads the shared set.
 */
using System;
using System.Collections.Generic;
using DialogueSystem.Runtime.Core;
using UnityEngine;

namespace CallSystem
{
    /// <summary>
    /// Mumble sounds played under radio lines, per speaker and line length, with the character
    /// counts a line must exceed to be of each length class.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/SpeakersMumbleData", fileName = "SpeakersMumbleData")]
    public class SpeakersMumbleData : ScriptableObject
    {
        /// <summary>
        /// Defaults to 0, so any line with at least one character exceeds the short threshold;
        /// medium and long default to 40 and 100.
        /// </summary>
        [SerializeField] private int _shortMaxLength;
        [SerializeField] private int _mediumMaxLength = 40;
        [SerializeField] private int _longMaxLength = 100;
        [SerializeField] private MumbleClips _operatorClips = new MumbleClips();
        [SerializeField] private MumbleClips _defaultNpcClips = new MumbleClips();
        [SerializeField] private List<SpeakerClips> _npcClips = new List<SpeakerClips>();

        /// <summary>
        /// The character count a line must exceed to be of the length class.
        /// </summary>
        public int GetDialogueLengthMaxValue(SpeakerDialogLengthType lengthType)
        {
            // Any type other than Short and Medium, Long included, reads the long threshold; with
            // the defaults, Medium gives 40.
            switch (lengthType)
            {
                case SpeakerDialogLengthType.Short:
                    return _shortMaxLength;
                case SpeakerDialogLengthType.Medium:
                    return _mediumMaxLength;
                default:
                    return _longMaxLength;
            }
        }

        public AudioClip GetOperatorDialogueLineData(SpeakerDialogLengthType lengthType)
        {
            return _operatorClips.Get(lengthType);
        }

        /// <summary>
        /// The speaker's own clip (speaker ids compared ignoring case), null when it has none.
        /// </summary>
        public AudioClip GetNpcDialogueLineData(string speaker, SpeakerDialogLengthType lengthType)
        {
            // Find returns the first case-insensitive match, so of ids differing only in case the
            // earliest entry wins.
            SpeakerClips clips = _npcClips.Find(c => string.Equals(c.speaker, speaker, StringComparison.OrdinalIgnoreCase));
            return clips?.clips.Get(lengthType);
        }

        public AudioClip GetDefaultNpcClip(SpeakerDialogLengthType lengthType)
        {
            return _defaultNpcClips.Get(lengthType);
        }

        public void SetNpcClips(string speaker, MumbleClips clips)
        {
            // Removing every case-insensitive match before adding leaves one entry for the
            // speaker, so lookups cannot hit an older set; the new entry goes last.
            _npcClips.RemoveAll(c => string.Equals(c.speaker, speaker, StringComparison.OrdinalIgnoreCase));
            _npcClips.Add(new SpeakerClips { speaker = speaker, clips = clips });
        }

        [Serializable]
        public class MumbleClips
        {
            public AudioClip shortClip;
            public AudioClip mediumClip;
            public AudioClip longClip;

            public AudioClip Get(SpeakerDialogLengthType lengthType)
            {
                // Mirrors the thresholds: every type besides Short and Medium falls to the long
                // clip, and an empty slot returns null.
                switch (lengthType)
                {
                    case SpeakerDialogLengthType.Short:
                        return shortClip;
                    case SpeakerDialogLengthType.Medium:
                        return mediumClip;
                    default:
                        return longClip;
                }
            }
        }

        [Serializable]
        public class SpeakerClips
        {
            public string speaker;
            public MumbleClips clips = new MumbleClips();
        }
    }
}

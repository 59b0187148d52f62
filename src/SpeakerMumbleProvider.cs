/*
 * Picks placeholder mumble audio for a dialogue line from who speaks and how long the line's text
 * is. It returns either a Unity AudioClip from the injected SpeakersMumbleData or an FMOD event
 * path. Both routes first sort the line into Short, Medium or Long. Event paths are built in lower
 * case as "Transmissions/Mumble/<speaker>_<length>". If that event does not exist, the default
 * event for the length is used instead.
 */
using System.Text;
using CallSystem;
using DialogueSystem.Runtime.Core;
using FMOD.Studio;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

[UsedImplicitly]
public class SpeakerMumbleProvider
{
    [Inject] private SpeakersMumbleData speakersData;

    private const string defaultEventMumblePrefix = "Transmissions/Mumble/default_";
    private const string speakerEventMumblePathPrefix = "Transmissions/Mumble/";

    /// <summary>
    /// Dispatcher lines use operator data, and Officer lines use their NPC speaker's clip or the
    /// default NPC clip for that length. Any other speaker type gets null.
    /// </summary>
    public AudioClip GetSpeakerMumbleClip(DialogueLine dialogueLine)
    {
        var dialogLineLength = GetDialogLineLengthType(dialogueLine);
        if (dialogueLine.Speaker == SpeakerType.Dispatcher)
        {
            return speakersData.GetOperatorDialogueLineData(dialogLineLength);
        }
        
        if (dialogueLine.Speaker == SpeakerType.Officer)
        {
            var data = speakersData.GetNpcDialogueLineData(dialogueLine._speaker, dialogLineLength);
            return HandleNpcDialougeClipResult(data, dialogLineLength);
        }
        
        return null;
    }
    
    private SpeakerDialogLengthType GetDialogLineLengthType(DialogueLine dialogueLine)
    {
        // Compares the text's character count with the configured maximums from the top down.
        // Longer than the Long value gives Long, else longer than the Medium value gives Medium,
        // else Short. With maximums of 200 and 80, a 120-character line is Medium and an
        // 80-character one is Short.
        var dialogLineLength = dialogueLine.Text.Length;

        if (dialogLineLength > speakersData.GetDialogueLengthMaxValue(SpeakerDialogLengthType.Long))
        {
            return SpeakerDialogLengthType.Long;
        }

        if (dialogLineLength > speakersData.GetDialogueLengthMaxValue(SpeakerDialogLengthType.Medium))
        {
            return SpeakerDialogLengthType.Medium;
        }
        
        return SpeakerDialogLengthType.Short;
    }
    
    private AudioClip HandleNpcDialougeClipResult(AudioClip clip, SpeakerDialogLengthType dialogLength)
    {
        if (clip == null)
        {
            clip = speakersData.GetDefaultNpcClip(dialogLength);
        }

        return clip;
    }

    public string GetTransmissionMumbleFMOD(DialogueLine dialogueLine)
    {
        var dialogLineLength = GetDialogLineLengthType(dialogueLine);

        // Non-operator lines use their _speaker string; operator lines use the lowered name of
        // their Speaker enum value.
        if (!dialogueLine.IsSpeakerOperator())
        {
            return GetRadioMumbleFMOD(dialogueLine._speaker, dialogLineLength);
        }

        var eventPath = new StringBuilder(speakerEventMumblePathPrefix)
            .Append(dialogueLine.Speaker.ToString().ToLower())
            .Append("_")
            .Append(dialogLineLength.ToString().ToLower()).ToString();

        // The fallback appends the length name without lowering it, e.g.
        // "Transmissions/Mumble/default_Medium".
        if (!CheckMumbleExists(eventPath)) return defaultEventMumblePrefix + dialogLineLength;

        return eventPath;
    }

    public string GetRadioMumbleFMOD(string npcSpeaker, SpeakerDialogLengthType lengthType = SpeakerDialogLengthType.Short)
    {
        // For example, speaker "Guard" with Long gives "Transmissions/Mumble/guard_long".
        var eventPath = new StringBuilder(speakerEventMumblePathPrefix)
            .Append(npcSpeaker.ToLower())
            .Append("_")
            .Append(lengthType.ToString().ToLower()).ToString();
        
        if (!CheckMumbleExists(eventPath)) return defaultEventMumblePrefix + lengthType;

        return eventPath;
    }

    private bool CheckMumbleExists(string path)
    {
        return FmodHelper.EventExists(path);
    }
}

/*
 * Plays dialogue voice lines through FMOD Studio programmer sounds, and falls back to a radio
 * background and mumble audio. Load preloads one sound per line id into _dialogueSounds through
 * FmodHelper coroutines. PlayDialogueLine turns the line into a sound key, starts a fresh
 * transmission event and attaches the key as user data. DialogueEventCallback then answers the
 * event's programmer-sound request, either from that list or from a file in streaming assets. When
 * no preloaded sound matches the key, the callback starts a mumble event from
 * SpeakerMumbleProvider instead. Init must run before playback, because it creates the background
 * instance and sets the callback delegate and collaborators.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;
using DialogueSystem.Runtime.Core;
using DialogueSystem.Runtime.Data;
using FMOD.Studio;
using Zenject;
using RESULT = FMOD.RESULT;

public class FmodDialogueAudioHandler : IDialogueAudioHandler, IDisposable
{
    private EventInstance _transmissionBcgInstance;
    private EventInstance _transmissionEvent;

    /// <summary>
    /// Holds one delegate object that stays referenced by this handler while FMOD may call it;
    /// every transmission event started by Play registers this same delegate.
    /// </summary>
    private EVENT_CALLBACK _dialogueCallback;

    /// <summary>
    /// Sounds preloaded by Load, matched by FmodSoundInfo.Id; entries whose id starts with
    /// "outtrans" survive ClearSounds and so persist from one load to the next.
    /// </summary>
    private readonly List<FmodSoundInfo> _dialogueSounds = new();
    
    private TransmissionSystem.TransmissionManager _transmissionManager;

    private const string TransmissionPath = "Transmissions/Transmissions";
    private const string PitchParameter01 = "pitchparameter";
    
    /// <summary>
    /// Kept so the callback, which only receives a sound key, can still build a mumble event for
    /// the line when its sound is missing.
    /// </summary>
    private DialogueLine _currentDialogueLine;

    private SpeakerMumbleProvider _mumbleProvider;

    public void Init(TransmissionSystem.TransmissionManager transmissionManager, SpeakerMumbleProvider mumbleProvider)
    {
        // The background event is created once here and reused by every PlayTransmissionBackground
        // and StopTransmissionBackground call; it is released only in Dispose.
        _transmissionBcgInstance = FmodHelper.CreateEventInstance("UI/UI_TransmissionBackground");
        _dialogueCallback = DialogueEventCallback;
        _transmissionManager = transmissionManager;
        _mumbleProvider = mumbleProvider;
    }

    public void Dispose()
    {
        if (_transmissionBcgInstance.isValid())
        {
            _transmissionBcgInstance.StopAndRelease();
        }
        
        if (_transmissionEvent.isValid())
        {
            _transmissionEvent.StopAndRelease();
        }
    }

    /// <summary>
    /// Releases earlier sounds, then loads the lines one at a time, since each yield waits for the
    /// helper coroutine to finish. Generic option ids get a random variant suffix from 1 to 3,
    /// because integer Random.Range excludes 4, so "generic_yes" may load "generic_yes_2". Other
    /// ids are prefixed with the dialogue id, so "d01" and "line5" give "d01_line5". A line whose
    /// sound info cannot be found adds nothing to the list.
    /// </summary>
    public IEnumerator Load(string dialogueId, List<string> dialogueLines)
    {
        ClearSounds();
        
        for (int i = 0; i < dialogueLines.Count; i++)
        {
            yield return FmodHelper.GetFmodSoundInfo(
                IsGenericDialogueOption(dialogueLines[i])
                    ? string.Format("{0}_{1}", dialogueLines[i], UnityEngine.Random.Range(1, 4))
                    : GetAudioName(dialogueLines[i], dialogueId), FmodSoundInfoCallback);
        }
    }

    private void ClearSounds()
    {
        // Walks backward so RemoveAt does not shift entries that are still to be visited.
        for (int i = _dialogueSounds.Count - 1; i >= 0; i--)
        {
            var dialogueSound = _dialogueSounds[i];
            
            // Skip OutTransition
            if (dialogueSound.Id.StartsWith("outtrans"))
                continue;
            
            // The native sound is released before its entry is dropped from the list.
            dialogueSound.Sound.release();
            _dialogueSounds.RemoveAt(i);
        }
    }

    private bool IsGenericDialogueOption(string dialogueLineId)
    {
        return dialogueLineId.StartsWith("generic");
    }
    
    private bool IsGenericReminder(string dialogueLineId)
    {
        // True when "reminder" appears anywhere except at the start, so "generic_reminder_1"
        // counts but "reminder_1" does not; Play uses such ids unchanged as the key.
        return dialogueLineId.Contains("reminder") && !dialogueLineId.StartsWith("reminder");
    }

    private void FmodSoundInfoCallback(FmodSoundInfo fmodSoundInfo)
    {
        _dialogueSounds.Add(fmodSoundInfo);
    }

    public void Unload(string id) {}

    public void PlayDialogueLine(DialogueLine dialogueLine)
    {
        _currentDialogueLine = dialogueLine;
        Play(dialogueLine.ID);
    }
    
    /// <summary>
    /// Generic reminders pass through as given, and every other id goes through GetDialogueSoundId.
    /// Each call replaces _transmissionEvent with a new instance; PlayFromAudioTable starts and
    /// releases it, and the previous instance is not stopped here.
    /// </summary>
    private void Play(string dialogueLineId)
    {
        string foundId;

        if (IsGenericReminder(dialogueLineId))
        {
            foundId = dialogueLineId;
        }
        else
        {
            foundId = GetDialogueSoundId(dialogueLineId);    
        }

        _transmissionEvent = FmodHelper.CreateEventInstance(TransmissionPath);
        FmodHelper.PlayFromAudioTable(foundId, _transmissionEvent, _dialogueCallback);
    }

    public void StopCurrentDialogueLine()
    {
        // Acts on whichever instance _transmissionEvent holds last, which may be a mumble event
        // created by the callback.
        _transmissionEvent.stop(STOP_MODE.ALLOWFADEOUT);
    }

    private string GetAudioName(string dialogueLine, string activeTransmissionId)
    {
        return $"{activeTransmissionId}_{dialogueLine}";
    }

    public float GetDuration(string id)
    {
        var foundId = GetDialogueSoundId(id);
        
       // Falls back to 1.5 seconds when the duration is zero or negative. This includes ids with
       // no loaded sound, because Find then returns a default FmodSoundInfo whose Duration is 0.
       float duration = GetDialogueSoundInfo(foundId).Duration;
       return duration > 0 ? duration : 1.5f;
    }

    private string GetDialogueSoundId(string dialogueLineId)
    {
        // Generic options were loaded with a random suffix, so the first loaded sound whose id
        // starts with the line id is taken, e.g. "generic_yes" finds "generic_yes_3". Other lines
        // are rebuilt as "<active dialogue id>_<line id>", which matches Load's naming while the
        // active dialogue id equals the one passed to Load.
        return IsGenericDialogueOption(dialogueLineId)
            ? _dialogueSounds.Find(x => x.Id.StartsWith(dialogueLineId)).Id
            : GetAudioName(dialogueLineId, _transmissionManager.ActiveDialogueId);
    }

    private FmodSoundInfo GetDialogueSoundInfo(string id)
    {
        // When nothing matches, Find returns a default struct: Id is null, Duration is 0 and the
        // Sound handle is zero.
        return _dialogueSounds.Find(x => x.Id == id);
    }

    public void SetSpeed(float multiplier)
    {
        // Maps the multiplier onto two parameter values: above 1 (e.g. 1.5 or 2) gives 1, and
        // anything up to and including 1 gives 0.
        var value = 0;
        
        if (multiplier > 1f)
            value = 1;
        
        _transmissionEvent.setParameterByName(PitchParameter01, value);
    }

    public void PlayTransmissionBackground(string id)
    {
        _transmissionBcgInstance.start();
    }

    public void StopTransmissionBackground()
    {
        _transmissionBcgInstance.stop(STOP_MODE.ALLOWFADEOUT);
    }

    public void PauseTransmission()
    {
        _transmissionEvent.setPaused(true);
    }

    public void UnpauseTransmission()
    {
        _transmissionEvent.setPaused(false);
    }

    private void PlayDialougeMumbling(DialogueLine dialogueLine)
    {
        // Without a provider, no mumble is played and the line stays silent.
        if (_mumbleProvider == null)
        {
            return;
        }
        
        // Overwrites _transmissionEvent, so later pause, speed and stop calls act on the mumble
        // event.
        _transmissionEvent = FmodHelper.CreateEventInstance(_mumbleProvider.GetTransmissionMumbleFMOD(dialogueLine));
        _transmissionEvent.start();
    }

    [MonoPInvokeCallback(typeof(EVENT_CALLBACK))]
    private RESULT DialogueEventCallback(EVENT_CALLBACK_TYPE type, IntPtr instancePtr, IntPtr parameterPtr)
    {
        EventInstance instance = new EventInstance(instancePtr);
        
        // Retrieve the user data
        IntPtr stringPtr;
        // The user data is the GCHandle that FmodHelper.PlayFromAudioTable allocated, and its
        // target is the sound key string.
        instance.getUserData(out stringPtr);

        // Get the string object
        GCHandle stringHandle = GCHandle.FromIntPtr(stringPtr);
        string key = stringHandle.Target as string;

        // DESTROYED is delivered when the event instance goes away, so the pinned key handle is
        // freed at that point.
        if (type == EVENT_CALLBACK_TYPE.DESTROYED)
        {
            // Now the event has been destroyed, unpin the string memory so it can be garbage collected
            stringHandle.Free();
        }

        if (type == EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND)
        {
            // Same mode flags that FmodHelper.GetFmodSoundInfo uses for preloaded sounds.
            FMOD.MODE soundMode = FMOD.MODE.LOOP_NORMAL | FMOD.MODE.CREATECOMPRESSEDSAMPLE | FMOD.MODE.NONBLOCKING;
            PROGRAMMER_SOUND_PROPERTIES dialogueSoundProperties =
                (PROGRAMMER_SOUND_PROPERTIES) Marshal.PtrToStructure(parameterPtr, typeof(PROGRAMMER_SOUND_PROPERTIES));
            
            // A key containing a dot is treated as a file name relative to streaming assets and
            // opened as a new sound for this play. A subsoundIndex of -1 tells FMOD to use the
            // sound itself rather than a subsound. If createSound fails, the properties are left
            // untouched.
            if (!string.IsNullOrEmpty(key) && key.Contains("."))
            {
                RESULT result = FMODUnity.RuntimeManager.CoreSystem.createSound(UnityEngine.Application.streamingAssetsPath + "/" + key, soundMode, out FMOD.Sound dialogueSound);
                
                    if (result == RESULT.OK)
                    {
                        dialogueSoundProperties.sound = dialogueSound.handle;
                        dialogueSoundProperties.subsoundIndex = -1;
                
                        Marshal.StructureToPtr(dialogueSoundProperties, parameterPtr, false);
                    }
            }
            else
            {
                // Otherwise the key names a preloaded sound. A zero handle, which is what a
                // missing key yields, triggers the mumble fallback instead of filling the
                // properties.
                var info = GetDialogueSoundInfo(key);

                if (info.Sound.handle == IntPtr.Zero)
                {
                    PlayDialougeMumbling(_currentDialogueLine);
                }
                else
                {
                    // Supplies the shared preloaded sound and the subsound index stored for this
                    // id; FMOD only sees these values after the struct is written back to
                    // parameterPtr.
                    dialogueSoundProperties.sound = info.Sound.handle;
                    dialogueSoundProperties.subsoundIndex = info.SubSoundIndex;

                    Marshal.StructureToPtr(dialogueSoundProperties, parameterPtr, false);
                }
            }
        }
        
        // Returns OK for every callback type, even when no sound was supplied.
        return RESULT.OK;
    }
}

/*
 * Static wrappers around FMODUnity's RuntimeManager for creating, attaching and firing events,
 * plus the audio-table steps behind dialogue playback. Callers pass short paths, and GetEventPath
 * prefixes them with "event:/". GetFmodSoundInfo and PlayFromAudioTable are the two halves of
 * programmer-sound playback. The coroutine preloads a sound for a table key and reports it through
 * a callback. PlayFromAudioTable starts an event that carries a pinned key for the event's
 * callback to resolve. The audio config is fetched on first use and cached in a static field.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using FMOD;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Core.Configs;
using JutsuGamesConfig.Runtime;
using GUID = FMOD.GUID;

public static class FmodHelper
{
    private static AudioConfig _audioConfig;
    private static AudioConfig AudioConfig
    {
        // Looks the config up only while the cached field is null, then reuses the result on every
        // later call.
        get { return _audioConfig = _audioConfig != null ? _audioConfig : Configs.GetConfig<AudioConfig>(); }
    }

    public static bool UnityAudioDisabled => AudioConfig.DisableUnityAudio;

    public static string GetEventPath(string path)
    {
        return "event:/" + path;
    }

    public static EventInstance CreateEventInstance(string path)
    {
        return RuntimeManager.CreateInstance(GetEventPath(path));
    }

    public static void PlayOneShot(string fullPath, Vector3 position = default)
    {
        RuntimeManager.PlayOneShot(fullPath, position);
    }

    public static void PlayOneShot(GUID guid, Vector3 position = default)
    {
        RuntimeManager.PlayOneShot(guid, position);
    }

    public static void PlayOneShotAttached(string fullPath, Transform attachedTransform)
    {
        RuntimeManager.PlayOneShotAttached(fullPath, attachedTransform.gameObject);
    }

    public static EventInstance CreateEventInstanceAndAttach(string path, Transform transform)
    {
        var event3D = CreateEventInstance(path);

        RuntimeManager.AttachInstanceToGameObject(event3D, transform);

        return event3D;
    }
    
    public static void SetGlobalIntParam(string paramName, int paramValue)
    {
        RuntimeManager.StudioSystem.setParameterByName(paramName, paramValue);
    }
    
    public static void PlayFromAudioTable(string key, EventInstance eventInstance, EVENT_CALLBACK eventCallback)
    {
        // Allocates a GCHandle so the key string can reach native code as an IntPtr. The handle
        // stays allocated until the event's callback frees it, so the callback passed in has to
        // handle DESTROYED.
        GCHandle stringHandle = GCHandle.Alloc(key);
        eventInstance.setUserData(GCHandle.ToIntPtr(stringHandle));
        eventInstance.setCallback(eventCallback);
        eventInstance.start();
        // Releasing right after start marks the instance to be destroyed once it stops, so callers
        // do not need to release it themselves.
        eventInstance.release();
    }

    public static IEnumerator GetFmodSoundInfo(string audioId, Action<FmodSoundInfo> fmodSoundInfoCallback)
    {
        // A key missing from the loaded audio tables logs a warning and ends the coroutine without
        // calling the callback.
        if (RuntimeManager.StudioSystem.getSoundInfo(audioId, out SOUND_INFO dialogueSoundInfo) != RESULT.OK)
        {
            UnityEngine.Debug.LogWarning("Can not get sound info about: " + audioId + ". Check if it exists!");
            yield break;
        }
        
        MODE soundMode = FMOD.MODE.LOOP_NORMAL | FMOD.MODE.CREATECOMPRESSEDSAMPLE | FMOD.MODE.NONBLOCKING;
        
        // Adds NONBLOCKING to the table entry's own mode, so createSound returns at once and the
        // loop below polls the open state.
        RESULT result = RuntimeManager.CoreSystem.createSound(dialogueSoundInfo.name_or_data, soundMode | dialogueSoundInfo.mode, ref dialogueSoundInfo.exinfo, out Sound dialogueSound);
        if (result != RESULT.OK) yield break;

        bool isReady = false;

        while (!isReady)
        {
            // Update asynchronous loading status
            var openStateResult = dialogueSound.getOpenState(out var openstate, out var percentbuffered, out var starving, out var diskbusy);

            // Ready to play
            if (openStateResult == RESULT.OK && openstate == OPENSTATE.READY)
            {
                isReady = true;
            }

            // Yields one frame per poll, including after the READY poll, so the caller waits at
            // least one frame.
            yield return null;
        }
    
        dialogueSound.getNumSubSounds(out var subSoundCount);
    
        // The length is read from the subsound at the table's index and converted from
        // milliseconds, so 2500 ms becomes 2.5 seconds. The stored Sound is the parent, and the
        // index is kept so the programmer-sound callback can select the subsound later.
        if (subSoundCount > 0)
        {
            var index = dialogueSoundInfo.subsoundindex;
            dialogueSound.getSubSound(index, out var subSound);
            subSound.getLength(out var lengthMs, TIMEUNIT.MS);
                    
            var duration = (float) TimeSpan.FromMilliseconds(lengthMs).TotalSeconds;
        
            FmodSoundInfo soundInfo = new FmodSoundInfo(audioId, duration, dialogueSound, index);
                    
            fmodSoundInfoCallback.Invoke(soundInfo);
        }
        else
        {
            // With zero subsounds an error is logged and the callback is not called.
            UnityEngine.Debug.LogError($"Sub sound count: {subSoundCount} of {audioId}");
        }
    }

    public static bool EventExists(string eventPath)
    {
        // True only when the Studio system finds an event description for the path exactly as
        // given.
        var result = RuntimeManager.StudioSystem.getEvent(eventPath, out _);
        return result == RESULT.OK;
    }

    /// <summary>
    /// Extension used for teardown. Invalid instances are skipped; otherwise the instance is
    /// stopped and then released, stopping immediately unless a mode is given.
    /// </summary>
    public static void StopAndRelease(this EventInstance eventInstance, STOP_MODE stopMode = STOP_MODE.IMMEDIATE)
    {
        if (!eventInstance.isValid())
        {
            return;
        }
        
        eventInstance.stop(stopMode);
        eventInstance.release();
    }
}

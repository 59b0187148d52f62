/*
 * Plays an FMOD music event alongside each video when Unity audio is disabled, by listening to
 * VideoController's static events. Each assigned clip id starts the event "UI/<id>". Stopping the
 * video or destroying the component fades out and releases the current instance.
 */
using Controllers;
using FMOD.Studio;
using UnityEngine;

public class FmodVideoPlaybackByEvent : MonoBehaviour
{
    private EventInstance _videoMusicInstance;

    private void Awake()
    {
        if (FmodHelper.UnityAudioDisabled)
        {
            Init();
        }
    }
    
    private void Init()
    {
        VideoController.OnVideoClipSet += OnVideoClipAssigned;
        VideoController.OnStopVideo += EndVideoMusic;
    }

    private void OnDestroy()
    {
        // Unsubscribes even when Awake never subscribed; removing a handler that was never added
        // leaves a C# event unchanged.
        VideoController.OnVideoClipSet -= OnVideoClipAssigned;
        VideoController.OnStopVideo -= EndVideoMusic;
        
        EndVideoMusic();
    }

    private void OnVideoClipAssigned(string videoId)
    {
        // Each new clip replaces the field with a new instance.
        _videoMusicInstance = FmodHelper.CreateEventInstance("UI/" + videoId);
        _videoMusicInstance.start();
    }

    private void EndVideoMusic()
    {
        if (!_videoMusicInstance.isValid())
            return;
        
        _videoMusicInstance.StopAndRelease(STOP_MODE.ALLOWFADEOUT);
    }
}

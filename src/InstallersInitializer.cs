/*
 * Starts the menu video by preparing it and playing it once preparation completes; Start runs as a
 * coroutine so the wait can span frames.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Video;
using Zenject;

public class InstallersInitializer : MonoBehaviour
{
    
    [SerializeField] SceneContext gameObjectContext;
    [SerializeField] SortedMonoInstaller[] sortedMonoInstaller;
    [SerializeField] VideoPlayer menuVideoPlayer;

    IEnumerator Start()
    {
        menuVideoPlayer.Prepare();
        
        while (!menuVideoPlayer.isPrepared)
            yield return null;
        
        menuVideoPlayer.Play();
    }
}

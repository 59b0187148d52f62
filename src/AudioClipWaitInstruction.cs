/*
 * Pairs a serialized AudioClip with a WaitForSeconds of the clip's length, built on first access
 * and then reused so coroutines can wait out the clip.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioClipWaitInstruction
{
    private WaitForSeconds _waitForSeconds;

    [SerializeField] 
    private AudioClip audioClip;

    public AudioClip Clip => audioClip;

    public AudioClipWaitInstruction(AudioClip audioClip)
    {
        this.audioClip = audioClip;
    }

    public WaitForSeconds WaitForSeconds => _waitForSeconds ?? (_waitForSeconds = new WaitForSeconds(audioClip.length));
}

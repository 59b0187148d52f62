/*
 * Base for dialogue-cloud animations: Awake forwards to OnAwake, subclasses supply show, hide,
 * pause and reset, and two public Action fields hold callbacks.
 */
using System;
using UnityEngine;

namespace TransmissionSystem.UI
{
public abstract class DialogueCloudAnimator : MonoBehaviour
{
    public Action OnCloudStartShow;
    public Action OnCloudFinishHide;
    
    private void Awake()
    {
        OnAwake();
    }

    protected abstract void OnAwake();

    public abstract void PauseAnimation();
    public abstract void UnpauseAnimation();

    public abstract void Reset();

    public abstract void PlayShowAnim();
    public abstract void PlayHideAnim();
}
}

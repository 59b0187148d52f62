/*
 * Holds an injected stage-finish checker and disposes it when the object is destroyed. It also
 * raises a stage-finished event through FinishStage.
 */
using System;
using UnityEngine;
using Utilities.Extensions;

public class ApplicationStageFinishHandler : MonoBehaviour
{
    public event Action<AppStage> OnStagedFinished;

    private IAppStageFinishChecker _prologueFinishChecker;

    public void Init(IAppStageFinishChecker prologueFinishChecker)
    {
        _prologueFinishChecker = prologueFinishChecker;
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        if (!_prologueFinishChecker.IsNull()) _prologueFinishChecker.Dispose();
    }

    void FinishStage(AppStage appStage)
    {
        OnStagedFinished?.Invoke(appStage);
        // Clearing the event after raising it means each current subscriber hears one finish only;
        // later calls notify nobody until handlers subscribe again.
        OnStagedFinished = null;
    }
}

/*
 * Disposable check for whether an app stage is finished.
 */
using System;

public interface IAppStageFinishChecker : IDisposable
{
    bool IsFinished();
}

/*
 * Zenject installer that binds the scene's BugReportWindow and BugDetector instances as non-lazy
 * singletons and queues the detector for injection, so its own injected members get filled.
 */
using UnityEngine;
using Zenject;

// ReSharper disable once CheckNamespace
namespace Utilities.BugDetector
{
    public class BugReporterInstaller : MonoInstaller
    {
        [SerializeField] private BugDetector _bugDetector;
        [SerializeField] private BugReportWindow _bugReportWindow;

        public override void InstallBindings()
        {
            Container.Bind<BugReportWindow>().FromInstance(_bugReportWindow).AsSingle().NonLazy();
            Container.Bind<BugDetector>().FromInstance(_bugDetector).AsSingle().NonLazy();
            
            Container.QueueForInject(_bugDetector);
        }
    }
}

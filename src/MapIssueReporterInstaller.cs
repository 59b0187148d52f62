/*
 * Binds the scene's report window and popup controller instances in the Zenject container as
 * single, non-lazy bindings so they can be injected.
 */
using UnityEngine;
using Zenject;

public class MapIssueReporterInstaller : MonoInstaller
{
    [SerializeField] private MapIssueReportWindow _mapIssueReportWindow;
    [SerializeField] private MapIssuePopupController _mapIssuePopupController;

    public override void InstallBindings()
    {
        Container.Bind<MapIssueReportWindow>().FromInstance(_mapIssueReportWindow).AsSingle().NonLazy();
        Container.Bind<MapIssuePopupController>().FromInstance(_mapIssuePopupController).AsSingle().NonLazy();
    }
}

/*
 * Instantiates the assigned prefab once at container start and binds its DecisionPopupController
 * as the single shared instance.
 */
using DecisionPopup;
using UnityEngine;
using Zenject;

public class DecisionPopupInstaller : MonoInstaller
{
    [SerializeField] DecisionPopupController decisionPopupControllerPrefab;

    public override void InstallBindings()
    {
        Container.Bind<DecisionPopupController>().FromComponentInNewPrefab(decisionPopupControllerPrefab).AsSingle().NonLazy();
    }
}

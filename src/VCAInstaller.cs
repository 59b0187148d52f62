/*
 * Instantiates the assigned prefab at container start and binds its VCAController as one shared
 * instance.
 */
using UnityEngine;
using Zenject;

public class VCAInstaller : MonoInstaller
{
    [SerializeField] VCAController vcaControllerPrefab;

    public override void InstallBindings()
    {
        Container.Bind<VCAController>().FromComponentInNewPrefab(vcaControllerPrefab).AsSingle().NonLazy();
    }
}

/*
 * Instantiates the assigned prefab at container start and binds its LEManager as one shared
 * instance.
 */
using Language;
using UnityEngine;
using Zenject;

public class LEManagerInstaller : MonoInstaller
{
    [SerializeField] LEManager leManagerPrefab;
    public override void InstallBindings()
    {
        Container.Bind<LEManager>().FromComponentInNewPrefab(leManagerPrefab).AsSingle().NonLazy();
    }
}

/*
 * Binds the serialized SteamHelper object itself as the one shared instance, instantiating
 * nothing.
 */
using UnityEngine;
using Zenject;

public class StoresInstaller : MonoInstaller
{
    [SerializeField] SteamHelper steamHelper;

    public override void InstallBindings()
    {
        Container.Bind<SteamHelper>().FromInstance(steamHelper).AsSingle().NonLazy();
    }
}

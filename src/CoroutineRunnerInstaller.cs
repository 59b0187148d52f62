/*
 * Creates one CoroutineRunner on a new GameObject when the container starts.
 */
using Core;
using Zenject;

public class CoroutineRunnerInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.Bind<CoroutineRunner>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
    }
}

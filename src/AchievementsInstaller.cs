/*
 * Binds the scene-assigned AchievementsManager into the Zenject container as a non-lazy instance,
 * so dependents receive that object through injection.
 */
using UnityEngine;
using Zenject;

public class AchievementsInstaller : MonoInstaller
{
    [SerializeField]
    private Achievements.AchievementsManager achievementsManager;

    public override void InstallBindings()
    {
        Container
            .Bind<Achievements.AchievementsManager>()
            .FromInstance(achievementsManager)
            .NonLazy();
    }
}

using UnityEngine;
using Zenject;

namespace Gameplay.Core.Icons
{
    /// <summary>
    /// Binds the pool of billboard stacks, made from the stack prefab, and the manager that hands
    /// them out to buildings and expedition tiles.
    /// </summary>
    public class BillboardsInstaller : MonoInstaller
    {
        [SerializeField] private BillboardsStack _stackPrefab;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<BillboardsStack, BillboardsStack.Pool>()
                .FromComponentInNewPrefab(_stackPrefab)
                .UnderTransformGroup("BillboardsStacks");
            Container.Bind<BillboardsPoolManager>().AsSingle();
        }
    }
}

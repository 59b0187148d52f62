/*
 * Zenject installer that binds the serialized farmland, its appearance and its structure icon as
 * single instances in its context, so injected objects there get these exact references. In the
 * editor, OnValidate asserts that all three fields are assigned.
 */
using Gameplay.Rebuilding.Farmlands;
using ModestTree;
using UI.MapIcons;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Farmlands
{
    public class FarmlandInstaller : MonoInstaller
    {
        [SerializeField] private Farmland _farmland;
        [SerializeField] private FarmlandAppearance _farmlandAppearance;
        [SerializeField] private StructureIcon _structureIcon;

        public override void InstallBindings()
        {
            Container.Bind<Farmland>().FromInstance(_farmland).AsSingle();
            Container.Bind<FarmlandAppearance>().FromInstance(_farmlandAppearance).AsSingle();
            Container.Bind<StructureIcon>().FromInstance(_structureIcon).AsSingle();
        }
        
        private void OnValidate()
        {
            Assert.IsNotNull(_farmland);
            Assert.IsNotNull(_farmlandAppearance);
            Assert.IsNotNull(_structureIcon);
        }

    }
}

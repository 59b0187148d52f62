/*
 * Zenject installer that binds the map-icon factories. POI icons go through CustomPoiIconFactory;
 * structure icons, resource icons and POI view controllers are built from prefabs; positioned
 * resource icons use CustomResourceIconFactory.
 */
using JetBrains.Annotations;
using UnityEngine;
using Zenject;
using Gameplay.GameResources;
using Gameplay.ObjectOnMap.POI;
using ScriptableObjectScripts.Containers;



namespace UI.MapIcons
{
    public class MapIconsInstaller : MonoInstaller
    {
        [SerializeField] private GameObject _poiIconPrefab;

        [SerializeField] private GameObject _structureIconPrefab;

        [SerializeField] private GameObject _resourceIconPrefab;

        [SerializeField] private PoisViewController poisViewControllerPrefab;

        public override void InstallBindings()
        {
            // PoiIconFactory.Create is forwarded to CustomPoiIconFactory.Create, which the
            // container builds and injects.
            Container.BindFactory<IPoiIcon, PoisIconContainer, PoiIconFactory>().FromFactory<CustomPoiIconFactory>();

            Container.BindFactory<StructureIcon, StructureIcon.Factory>()
                .FromComponentInNewPrefab(_structureIconPrefab);

            Container.BindFactory<ResourceID, float, ResourceIcon, ResourceIcon.Factory>()
                .FromComponentInNewPrefab(_resourceIconPrefab)
                .UnderTransformGroup("ResourcesIcons");

            Container.BindFactory<ResourceID, float, Vector3, Transform, ResourceIcon, ResourceIconFactory>()
                .FromFactory<CustomResourceIconFactory>();


            Container.BindFactory<PoisViewController, PoisViewController.Factory>()
                .FromComponentInNewPrefab(poisViewControllerPrefab);
        }
    }

    /// <summary>
    /// Empty placeholder; the binding above supplies its behaviour.
    /// </summary>
    [UsedImplicitly]
    public class PoiIconFactory : PlaceholderFactory<IPoiIcon, PoisIconContainer>
    {
    }
}

/*
 * Creates ResourceIcons from an id, quantity, position and parent. CustomResourceIconFactory
 * builds the icon through ResourceIcon.Factory, which runs its injected constructor with the id
 * and quantity. It then looks up the resource data for that id and passes its UI sprite, together
 * with the position and parent, to Initialize.
 */
using Gameplay.GameResources;
using JetBrains.Annotations;
using Data.Resorces;
using UnityEngine;
using Zenject;

namespace UI.MapIcons
{
    
    [UsedImplicitly]
    public class ResourceIconFactory : PlaceholderFactory<ResourceID, float, Vector3, Transform, ResourceIcon> 
    {
        
    }
    
    [UsedImplicitly]
    public class CustomResourceIconFactory : IFactory<ResourceID, float, Vector3, Transform, ResourceIcon>
    {
        private readonly ResourceIcon.Factory _factory;

        public CustomResourceIconFactory(ResourceIcon.Factory factory)
        {
            _factory = factory;
        }
        public ResourceIcon Create(ResourceID id, float quantity, Vector3 position, Transform parent)
        {
            // The icon's quantity and click handler are set up here, before Initialize places it
            // and assigns the sprite.
            var icon = _factory.Create(id, quantity);
            var resourceData = ResourcesDataContainer.Instance.GetResourceDataByType(id);
            icon.Initialize(resourceData.SpriteUI, position, parent);
            return icon;
        }
    }
}

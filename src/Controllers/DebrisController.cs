/*
 * Spawns debris from an injected factory, gives each a random turn about the vertical axis, places
 * it, refreshes its bounds and registers it as a gatherable object. If a culling group exists at
 * that point, it also registers the debris there so its renderers can be culled.
 */
using JetBrains.Annotations;
using MapEssentials;
using MapEssentials.TileCulling;
using MapEssentials.Temp;
using UnityEngine;
using Zenject;

namespace Controllers
{
    [UsedImplicitly]
    public class DebrisController : GatherableObjectContainer
    {
        [Inject] private ObjectCullingManager _objectCullingManager;
        private readonly Debris.Factory _factory;

        public DebrisController(Debris.Factory factory)
        {
            _factory = factory;
        }

        public Debris CreatDebris(Vector3 position)
        {
            var debris = _factory.Create();
            var t = debris.transform;
            t.localRotation = Quaternion.Euler(0, Random.Range(0, 360), 0);

            t.position = position;
            debris.UpdateAABB();

            AddGatherableObj(debris);

            var group = _objectCullingManager.GetGroupAt(position);
            // With no culling group at the position, the debris is still created and gathered but
            // is never culled.
            group?.AddObject(new CullingObject(debris.gameObject, CullingObject.DisableMode.Renderers), true);

            return debris;
        }
    }
}

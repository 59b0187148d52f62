/*
 * Keeps a registry of gatherable map objects keyed by their Id, so other code can look one up by
 * Id. An object joins through AddGatherableObj and leaves by itself when it raises
 * OnDestroyedGatherable, because the container subscribes to that event when it adds the object
 * and unsubscribes when it removes it.
 */
using System.Collections.Generic;
using Gameplay.ObjectOnMap;
using Gameplay.Units.Workers.WorkSystem.Works;
using JetBrains.Annotations;
using UnityEngine.Assertions;

namespace Controllers
{
    [UsedImplicitly]
    public sealed class GatherableObjectContainer
    {
        private readonly Dictionary<long, GatherableObject> _gatherableObjects =
            new Dictionary<long, GatherableObject>();

        public bool AddGatherableObj(GatherableObject gatherableObject)
        {
            // A duplicate Id is rejected with a warning before any subscription, so one object is
            // never subscribed twice.
            if (_gatherableObjects.ContainsKey(gatherableObject.Id))
            {
                LogPrinter.PrintLogWarning(string.Format("{0} with id {1} is already added to {2}", "GatherableObject", gatherableObject.Id,
                    "GatherableObjectContainer"));
                return false;
            }

            gatherableObject.OnDestroyedGatherable += RemoveGatherable;
            // The position is refreshed only when the object's work is a GatherResourcesWork.
            if (gatherableObject.GetWork() is GatherResourcesWork work)
            {
                work.UpdatePosition();
            }

            _gatherableObjects.Add(gatherableObject.Id, gatherableObject);
            return true;
        }

        private void RemoveGatherable(GatherableObject gatherableObject)
        {
            gatherableObject.OnDestroyedGatherable -= RemoveGatherable;
            _gatherableObjects.Remove(gatherableObject.Id);
        }

        public bool TryGet(long id, out GatherableObject gatherableObject)
        {
            gatherableObject = null;
            // An id of -1 always gives false and a null result, without a dictionary lookup.
            if (id == -1)
            {
                return false;
            }

            return _gatherableObjects.TryGetValue(id, out gatherableObject);
        }
    }
}

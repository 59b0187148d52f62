/*
 * Transfers or swaps resources between two drag containers, or applies a resource's effect through
 * an effect gainer. Every transfer follows the same steps: select the amounts to move into a
 * scratch dictionary, check that the receiving side accepts them, remove them from the source, add
 * them to the target while filling a drop dictionary, then let the target resolve that drop
 * dictionary. The four dictionaries come from the caller and are cleared at the start of each
 * transfer, so they act as reusable buffers. The six-argument constructor sets up place and swap,
 * while the two-argument one sets up only the effect path.
 */
using System.Collections.Generic;
using Gameplay.GameResources;

namespace Controllers.Dragging.Strategies
{
    public class RegularDragStrategy
    {
        private readonly IDragContainerHandler _firstContainer;
        private readonly IDragContainerHandler _secondContainer;
        private readonly IEffectGainer _effectGainer;
        /// <summary>
        /// Caller-owned buffers whose contents are overwritten on every transfer, so they must not
        /// be in use by another operation at the same time.
        /// </summary>
        private readonly Dictionary<ResourceID, float> _firstResourceDict;
        private readonly Dictionary<ResourceID, float> _secondResourceDict;
        private readonly Dictionary<ResourceID, float> _firstDropDict;
        private readonly Dictionary<ResourceID, float> _secondDropDict;

        public RegularDragStrategy(IDragContainerHandler firstContainer, IDragContainerHandler secondContainer,
            Dictionary<ResourceID, float> firstResourceDict, Dictionary<ResourceID, float> secondResourceDict,
            Dictionary<ResourceID, float> firstDropDict, Dictionary<ResourceID, float> secondDropDict)
        {
            _firstContainer = firstContainer;
            _secondContainer = secondContainer;
            _firstResourceDict = firstResourceDict;
            _secondResourceDict = secondResourceDict;
            _firstDropDict = firstDropDict;
            _secondDropDict = secondDropDict;
        }

        /// <summary>
        /// Effect mode: the second container and dictionaries stay null, so PlaceResource returns
        /// early and only ApplyEffect is meant to be used.
        /// </summary>
        public RegularDragStrategy(IDragContainerHandler firstContainer, IEffectGainer effectGainer)
        {
            _firstContainer = firstContainer;
            _effectGainer = effectGainer;
        }

        /// <summary>
        /// Needs two distinct containers. The selection is moved only if the second container
        /// accepts it; otherwise no removal or addition is made.
        /// </summary>
        public void PlaceResource(ResourceID resourceId, float quantity)
        {
            if (_firstContainer == null || _secondContainer == null)
                return;
            if (_firstContainer == _secondContainer)
                return;

            _firstResourceDict.Clear();
            _secondResourceDict.Clear();
            _firstDropDict.Clear();
            _secondDropDict.Clear();
            
            _firstContainer.SelectResourcesForDrag(resourceId, quantity, _firstResourceDict);

            if (_secondContainer.CheckIfCanDragWith(_firstResourceDict))
            {
                _firstContainer.RemoveResourcesDuringDrag(_firstResourceDict);
                _secondContainer.AddResourcesDuringDrag(_firstResourceDict, _secondDropDict);
                _secondContainer.ResolveRestOfResources(_secondDropDict);
            }
        }
        
        /// <summary>
        /// Both selections are checked against the opposite container before anything moves, so
        /// either both transfers happen or neither does. All removals run before any additions, so
        /// each container has released its outgoing amount before receiving the incoming one, and
        /// then each resolves its own drop dictionary.
        /// </summary>
        public void SwapResource(ResourceID firstResourceId, float firstQuantity, 
            ResourceID secondResourceId, float secondQuantity)
        {
            _firstResourceDict.Clear();
            _secondResourceDict.Clear();
            _firstDropDict.Clear();
            _secondDropDict.Clear();
            
            _firstContainer.SelectResourcesForDrag(firstResourceId, firstQuantity, _firstResourceDict);
            _secondContainer.SelectResourcesForDrag(secondResourceId, secondQuantity, _secondResourceDict);

            if (_firstContainer.CheckIfCanDragWith(_secondResourceDict) &&
                _secondContainer.CheckIfCanDragWith(_firstResourceDict))
            {
                _firstContainer.RemoveResourcesDuringDrag(_firstResourceDict);
                _secondContainer.RemoveResourcesDuringDrag(_secondResourceDict);

                _firstContainer.AddResourcesDuringDrag(_secondResourceDict, _firstDropDict);
                _secondContainer.AddResourcesDuringDrag(_firstResourceDict, _secondDropDict);

                _firstContainer.ResolveRestOfResources(_firstDropDict);
                _secondContainer.ResolveRestOfResources(_secondDropDict);
            }
        }
        
        /// <summary>
        /// Passes the first container to the effect gainer as the source of the resource.
        /// </summary>
        public void ApplyEffect(ResourceID resourceId, float quantity)
        {
            _effectGainer.GainEffectFrom(resourceId, quantity, _firstContainer);
        }
    }
}

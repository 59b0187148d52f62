/*
 * Saves a follow order as the id of the group being followed, and rebuilds it by resolving that id
 * with the injected ObjectsFinder. The finder must be in place before Deserialize is called.
 */
using Gameplay.ObjectsSearching;
using Gameplay.Units;
using Gameplay.Units.Orders;
using Newtonsoft.Json;
using Serialization.Data.Orders;
using Zenject;

public class FollowOrderSerializedData: OrderSerializedData
{
    [JsonProperty] public string TargetGroupId { get; private set; }
    [Inject]
    private ObjectsFinder _objectsFinder;
    
    [JsonConstructor]
    private FollowOrderSerializedData()
    {
    }

    public FollowOrderSerializedData(FollowOrder followOrder) : base(followOrder)
    {
        TargetGroupId = followOrder.GroupToFollow.Id;
    }

    protected override Order Deserialize()
    {
        Group target = _objectsFinder.GetGroupById(TargetGroupId);

        // If no group is found for the stored id, no order is returned.
        if (!target)
        {
            return null;
        }
        
        return new FollowOrder(target);
    }
}

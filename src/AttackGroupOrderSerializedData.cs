/*
 * Saves a group-attack order as the target group's id and rebuilds it by looking that id up
 * through the injected ObjectsFinder. The finder must be injected before Deserialize runs.
 */
using Gameplay.ObjectsSearching;
using Gameplay.Units;
using Gameplay.Units.Orders;
using Newtonsoft.Json;
using Serialization.Data.Orders;
using Zenject;

public class AttackGroupOrderSerializedData : OrderSerializedData
{
    [JsonProperty] public string TargetGroupId { get; private set; }
    [Inject]
    private ObjectsFinder _objectsFinder;
    
    [JsonConstructor]
    private AttackGroupOrderSerializedData()
    {
    }

    public AttackGroupOrderSerializedData(AttackGroupOrder attackGroupOrder) : base(attackGroupOrder)
    {
        TargetGroupId = attackGroupOrder.Target.Id;
    }

    protected override Order Deserialize()
    {
        Group target = _objectsFinder.GetGroupById(TargetGroupId);

        // If no group matches the stored id, no order is returned instead of an attack with an
        // empty target.
        if (!target)
        {
            return null;
        }
        
        return new AttackGroupOrder(target);
    }
}

/*
 * Restores unit orders after a load. Save writing is left empty, because orders come from the
 * squad and group records already in SaveHandler.SaveData. Squads are handled first, then other
 * groups. Each live group is matched by id to its saved record. The group then receives its saved
 * current order, which clears its queue, followed by its queued orders in saved order. Each
 * serialized order gets Zenject injection before it turns itself into an Order.
 */
using System.Collections.Generic;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using Gameplay.Units.Orders;
using Serialization;
using Serialization.Data.Orders;
using Zenject;

public class OrdersLoader : SerializableType
{
    [Inject] private SquadsController _squadsController;
    [Inject] private GroupsController _groupsController;
    [Inject] private DiContainer _container;

    public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
    { }

    public override void Load()
    {
        LoadSquadsOrders();
        LoadOtherGroupsOrders();
    }

    private void LoadSquadsOrders()
    {
        LoadGroupsOrders(_squadsController.Squads, SaveHandler.SaveData.SquadsControllerSerialized.SquadsInfo);
    }
    
    private void LoadOtherGroupsOrders()
    {
        LoadGroupsOrders(_groupsController.Groups, SaveHandler.SaveData.GroupsControllerSerialized.GroupsInfos);
    }
    
    /// <summary>
    /// Nested search costing groups times records. Only the first record with a matching id is
    /// used. Groups with no record, and records with no live group, are left alone.
    /// </summary>
    private void LoadGroupsOrders(IReadOnlyList<Group> groups, List<GroupSerializedInfo> groupsSerialized)
    {
        foreach (Group loadedGroup in groups)
        {
            foreach (GroupSerializedInfo groupInfo in groupsSerialized)
            {
                if (groupInfo.Id != loadedGroup.Id)
                    continue;
                
                LoadGroupOrders(loadedGroup, groupInfo);
                break;
            }
        }
    }

    private void LoadGroupOrders(Group loadedGroup, GroupSerializedInfo groupInfo)
    {
        // A group without an orders handler gets no orders.
        if (!loadedGroup.OrdersHandlers) 
            return;

        // The current order is given with clearing enabled, so any existing queue is replaced. The
        // saved queue is then appended without clearing, which keeps its saved sequence. If the
        // current order is null, nothing is cleared and the queued orders are added to whatever
        // the group already has.
        GiveOrderToGroup(loadedGroup, groupInfo.CurrentOrder);

        foreach (OrderSerializedData order in groupInfo.Orders) 
            GiveOrderToGroup(loadedGroup, order, false);
    }
    
    private void GiveOrderToGroup(Group loadedGroup, OrderSerializedData orderSerialized, bool clearOrders = true)
    {
        var order = LoadOrder(orderSerialized);

        if(order != null)
            loadedGroup.OrdersHandlers.GiveOrder(order, clearOrders);
    }
    
    private Order LoadOrder(OrderSerializedData orderSerializedData)
    {
        if (orderSerializedData == null)
            return null;
        
        // The serialized data receives its dependencies before DeserializeOrder runs.
        _container.Inject(orderSerializedData);
        
        return orderSerializedData.DeserializeOrder();
    }
}

/*
 * Converts a live unit group into JSON data: identity, position, vehicles, occupied building,
 * resources, selection, patrol settings, flags, members, orders and stances. The constructor that
 * takes a group captures everything at once through PrepareToSerialization. The parameterless
 * constructor is used when the JSON is read back, and then only the JSON fields are filled. Null
 * members are left out of the output.
 */
using System.Collections.Generic;
using System.Linq;
using Gameplay.Buildings;
using Gameplay.Immigrants;
using Gameplay.InGameResources;
using Gameplay.Weather;
using Gameplay.Units;
using Gameplay.Units.Orders;
using Gameplay.Units.Workers.WorkSystem.Works;
using Newtonsoft.Json;
using Serialization;
using Serialization.Data;
using Serialization.Data.Citizens;
using Serialization.Data.Orders;
using UnityEngine;

[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
public class GroupSerializedInfo
{
    /// <summary>
    /// Set only by the group constructor. It is null after deserialization, so
    /// PrepareToSerialization works only on instances built from a group.
    /// </summary>
    private readonly Gameplay.Units.Group _group;

    [JsonProperty]
    private List<CharacterSerializedInfo> _membersSerializedInfo;

    [JsonProperty] public SerializedStructureInfo OccupiedStructure;

    [JsonProperty]
    public string Id { get; private set; }

    [JsonProperty]
    public string GroupName { get; private set; }

    [JsonProperty]
    public Vector3 Position { get; private set; }

    [JsonProperty]
    public string VehicleId { get; private set; }

    [JsonProperty]
    public string WaitingVehicleId { get; private set; }

    [JsonProperty]
    public List<ResourceQuantity> Resources { get; private set; }

    [JsonProperty]
    public OrderSerializedData CurrentOrder { get; private set; }

    [JsonProperty]
    public List<OrderSerializedData> Orders { get; private set; }

    [JsonProperty]
    public List<SerializedStance> Stances { get; private set; }

    [JsonProperty]
    public string GroupDraftName { get; private set; }

    [JsonProperty]
    public string[] HelpingIds { get; private set; }

    [JsonProperty]
    public bool ConvertIntoSpawnPoint { get; private set; }

    [JsonProperty]
    public bool HealInBuildings { get; private set; }

    [JsonProperty]
    public bool ImmigrantsTransmissionPlayed { get; private set; }

    [JsonProperty]
    public ImmigrantsState ImmigrantsState { get; private set; }

    [JsonProperty]
    public bool Selected { get; private set; }

    [JsonProperty]
    public bool IsVisible { get; private set; }

    [JsonProperty]
    public bool AttackHq { get; private set; }

    [JsonProperty]
    public float PatrolRange { get; private set; }

    [JsonProperty]
    public Vector3 PatrolOrigin { get; private set; }

    /// <summary>
    /// Reads the member list filled by SaveMembers or by deserialization.
    /// </summary>
    public int MembersCount => _membersSerializedInfo.Count;

    public GroupSerializedInfo()
    {
    }

    public GroupSerializedInfo(Gameplay.Units.Group @group)
    {
        _group = group;
        PrepareToSerialization();
    }

    public CharacterSerializedInfo GetMemberByIndex(int index) => _membersSerializedInfo[index];
    public List<CharacterSerializedInfo> GetMembers() => _membersSerializedInfo;

    public void PrepareToSerialization()
    {
        Id = _group.Id;
        GroupName = _group.GroupName;
        Position = _group.transform.position;

        GroupDraftName = _group.Draft.name;

        // A group without a vehicle, or without one it is waiting for, stores null; the null is
        // omitted from the JSON.
        VehicleId = _group.VehicleHandler.Vehicle == null ? null : _group.VehicleHandler.Vehicle.Id;
        WaitingVehicleId = _group.VehicleHandler.VehicleWaiting == null
            ? null
            : _group.VehicleHandler.VehicleWaiting.Id;
        var occupiedStructure = _group.GetOccupiedBuilding();
        // Null when the group occupies no building.
        OccupiedStructure = occupiedStructure != null ? new SerializedStructureInfo(occupiedStructure) : null;

        Resources = _group.ResourcesContainer.ConvertToResourceQuantityList();

        Selected = _group.SelectionHandler.Selected;

        AttackHq = _group.TargetHandler.IsAttackingHq;

        PatrolRange = _group.PatrolRange;
        PatrolOrigin = _group.PatrolOrigin;

        // Copied to an array, so the saved ids do not change when the group's helper set changes
        // later.
        HelpingIds = _group.HelpingIds.ToArray();

        ConvertIntoSpawnPoint = _group.ConvertIntoSpawnPoint;
        HealInBuildings = _group.HealInBuildings;

        ImmigrantsTransmissionPlayed = _group.ImmigrantsTransmissionPlayed;
        ImmigrantsState = _group.ImmigrantsState;

        // Members, then orders, then stances are written. Visibility is read last, after all other
        // state has been captured.
        SaveMembers();
        SaveOrders();
        SaveStances();

        IsVisible = _group.IsVisible();
    }

    private void SaveMembers()
    {
        _membersSerializedInfo = new List<CharacterSerializedInfo>();

        for (var i = 0; i < _group.Characters.Count; i++)
        {
            Gameplay.Units.Characters.Character character = _group.Characters[i];
            _membersSerializedInfo.Add(new CharacterSerializedInfo(character));
        }
    }

    private void SaveOrders()
    {
        // Null when the group has no current order.
        CurrentOrder = _group.OrdersHandlers.CurrentOrder?.GetSerializedData();

        OrdersQueue ordersQueue = _group.OrdersHandlers.OrdersQueue;
        Orders = new List<OrderSerializedData>(ordersQueue.Orders.Count);

        for (var i = 0; i < ordersQueue.Orders.Count; i++)
        {
            // The queue is read by position through ElementAt. Null orders, and orders whose
            // serialized data is null, are skipped, so Orders may hold fewer entries than the
            // queue.
            OrderSerializedData orderSerialized = ordersQueue.Orders.ElementAt(i)?.GetSerializedData();

            if (orderSerialized != null)
                Orders.Add(orderSerialized);
        }
    }

    private void SaveStances()
    {
        Stances = new List<SerializedStance>(_group.StancesHandler.Stances.Count);

        // One entry per stance, in the dictionary's enumeration order.
        foreach (GroupStance stance in _group.StancesHandler.Stances.Values)
        {
            var serializedStance = new SerializedStance(stance);
            Stances.Add(serializedStance);
        }
    }
}

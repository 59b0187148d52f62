/*
 * Records a structure's interactive state: the current and previous state-machine state types, the
 * draft id, hit points and maximum, and, for buildings, the partial-building handler. Optional
 * values that are absent stay null or 0.
 */
using Gameplay.Buildings;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Newtonsoft.Json;
using Serialization;

/// <summary>
/// Null members, such as a missing draft id or handler, are left out of the JSON instead of being
/// written as null.
/// </summary>
[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
public class SerializedStructureWithInteraction : SerializedStructureInfo
{
    [JsonProperty] public StructureStateType StructureStateType { get; private set; }

    [JsonProperty] public StructureStateType PreviousStructureStateType { get; private set; }

    [JsonProperty] public string PlaceableDraftId { get; private set; }

    [JsonProperty] public float Hp { get; private set;}

    [JsonProperty] public float MaxHp { get; private set;}
    [JsonProperty] public PartialBuildingHandler PartialBuildingHandler { get; private set; }
    public SerializedStructureWithInteraction()
    {
    }

    public SerializedStructureWithInteraction(Structure structure) : base(structure)
    {
        StructureStateType = structure.StateMachine.CurrentState.StateType;
        PreviousStructureStateType = structure.StateMachine.PreviousState.StateType;

        if (Structure.Draft != null)
        {
            PlaceableDraftId = Structure.Draft.Id;
        }

        // Without a health object, Hp and MaxHp both stay 0. MaxHp comes from GetMaxHealth rather
        // than from a stored value.
        if (Structure.Health != null)
        {
            var structureHealth = Structure.Health;

            Hp = structureHealth.Hp;
            MaxHp = structureHealth.GetMaxHealth();
        }

        // Only Building structures carry a partial-building handler. For other structures the
        // property stays null and is omitted.
        if (structure is Building building)
        {
            PartialBuildingHandler = building.PartialBuildingHandler;
        }
    }
}

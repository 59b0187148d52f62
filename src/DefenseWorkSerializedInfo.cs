/*
 * Saves a defense work by recording the defended structure, its placeable object type from the
 * structure's draft, and the resource ID of the weapon currently selected in its defence module.
 */
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using Newtonsoft.Json;
using Serialization;
using UnityEngine;

public class DefenseWorkSerializedInfo : WorkSerializedInfo
{
    [JsonProperty] public SerializedStructureInfo DefensibleStructure { get; private set; }
    [JsonProperty] public PlaceableObjectType PlaceableObjectType { get; private set; }
    [JsonProperty] public ResourceID SelectedWeaponId { get; private set; }

    public DefenseWorkSerializedInfo()
    {
        
    }

    public DefenseWorkSerializedInfo(DefenseWork defenseWork)
    {
        Structure structure = defenseWork.Defensible as Structure;
        // The cast gives null when the defensible is not a Structure, and Unity's bool check also
        // fails for a destroyed object. Either way an error is logged and every property keeps its
        // default value.
        if (!structure)
        {
            Debug.LogError($"Can't serialize defenseWork of structure {defenseWork.Enterable}");
            return;
        }

        DefensibleStructure = new SerializedStructureInfo(structure);
        PlaceableObjectType = structure.Draft.PlaceableObjectType;
        SelectedWeaponId = defenseWork.Defensible.DefenceModule.SelectedWeapon.ResourceType;
    }
}

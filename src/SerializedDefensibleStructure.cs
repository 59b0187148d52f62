/*
 * Extends the placeable-structure data with the defence module's attack timer and the structure
 * icon's local scale.
 */
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Towers;
using Newtonsoft.Json;
using UnityEngine;

public class SerializedDefensibleStructure : SerializedPlaceableStructure
{
    [JsonProperty] public float AttackTimer { get; private set; }
    [JsonProperty] public Vector3 StructureIconLocalScale { get; private set; } = Vector3.one;

    public SerializedDefensibleStructure()
    {
    }

    public SerializedDefensibleStructure(Structure structure) : base(structure)
    {
        // Structures that are not IDefensible, or that have no defence module, keep AttackTimer at
        // 0.
        StructureDefenceModule defenceModule = (structure as IDefensible)?.DefenceModule;

        if (defenceModule != null)
        {
            AttackTimer = defenceModule.StructureAttackPerformer.Timer;
        }

        // Without an icon, the scale stays at its default of Vector3.one.
        if (structure.StructureIcon)
        {
            StructureIconLocalScale = structure.StructureIcon.transform.localScale;
        }
    }
}

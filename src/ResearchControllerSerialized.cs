/*
 * Captures the research state for saving. Serialize copies the gathered scientific materials and
 * the current law and technology. It then walks the controller's research type and research lists,
 * turning each entry into a small serialized record. Research types keep only their ID and unlock
 * flag. Each research keeps its ID, state, elapsed time and paid flag.
 */
using System.Collections.Generic;
using Gameplay.Research;
using Newtonsoft.Json;
using Serialization;

public class ResearchControllerSerialized : ISerializedObjectInfo<ResearchController>
{
    /// <summary>
    /// Private and not marked for JSON, so it is never written. It is set at the start of Serialize
    /// so that the two helper methods can read the controller.
    /// </summary>
    private ResearchController _researchController;
    [JsonProperty] public List<ResearchTypeSerialized> ResearchTypes { get; private set; }
    [JsonProperty] public List<ResearchSerialized> Researches { get; private set; }
    [JsonProperty] public float GatheredScientificMaterials { get; private set; }
    [JsonProperty] public ResearchSerialized CurrentLaw { get; private set; }
    [JsonProperty] public ResearchSerialized CurrentTechnology { get; private set; }
    
    /// <summary>
    /// The controller is stored first because SerializeResearchTypes and SerializeResearches read
    /// it through the field rather than taking a parameter.
    /// </summary>
    public void Serialize(ResearchController researchController)
    {
        _researchController = researchController;
        GatheredScientificMaterials = researchController.GatheredScientificMaterials;
        // A null law or technology stays null here, rather than becoming an empty record.
        CurrentLaw = researchController.CurrentLaw == null ? null : new ResearchSerialized(researchController.CurrentLaw);
        CurrentTechnology = researchController.CurrentTechnology == null ? null : new ResearchSerialized(researchController.CurrentTechnology);   
        SerializeResearchTypes();
        SerializeResearches();
    }

    private void SerializeResearches()
    {
        // The list is sized to the source count, and a new list replaces any earlier one on each
        // call, so calling Serialize again does not add duplicate entries.
        Researches = new List<ResearchSerialized>(_researchController.Researches.Count);
        for (int index = 0; index < _researchController.Researches.Count; index++)
        {
            Research research = _researchController.Researches[index];
            Researches.Add(new ResearchSerialized(research));
        }
    }

    private void SerializeResearchTypes()
    {
        ResearchTypes = new List<ResearchTypeSerialized>(_researchController.ResearchTypes.Count);
        for (int index = 0; index < _researchController.ResearchTypes.Count; index++)
        {
            ResearchType researchType = _researchController.ResearchTypes[index];
            ResearchTypes.Add(new ResearchTypeSerialized(researchType.GetID(), researchType.IsUnlocked));
        }
    }
}

/// <summary>
/// A value type, so a default instance has the default ResearchTypeID and IsUnlocked false.
/// </summary>
public struct ResearchTypeSerialized
{
    [JsonProperty] public ResearchTypeID ResearchTypeID { get; private set; }
    [JsonProperty] public bool IsUnlocked { get; private set; }

    public ResearchTypeSerialized(ResearchTypeID researchTypeID, bool isUnlocked)
    {
        ResearchTypeID = researchTypeID;
        IsUnlocked = isUnlocked;
    }
}

public class ResearchSerialized
{
    [JsonProperty] public ResearchID ResearchID { get; private set; }
    [JsonProperty] public ResearchStates State { get; private set; }
    [JsonProperty] public float ResearchTime { get; private set; }
    [JsonProperty] public bool WasPayed { get; private set; }


    /// <summary>
    /// For a null research the constructor returns early, leaving a record with the default ID,
    /// state, zero time and WasPayed false.
    /// </summary>
    public ResearchSerialized(Research research)
    {
        if (research == null)
        {
            return;
        }

        ResearchID = research.GetID();
        State = research.ResearchState;
        ResearchTime = research.CurrentResearchTime;
        WasPayed = research.WasPayed;
    }
}

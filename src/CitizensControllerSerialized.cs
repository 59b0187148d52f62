/*
 * Builds a saveable list of citizen data from a CitizensController, keeping only citizens flagged
 * as children.
 */
using System.Collections.Generic;
using Controllers.CharacterLogic;
using Gameplay.Units.Characters;
using Newtonsoft.Json;
using Serialization;
using Serialization.Data.Citizens;

public class CitizensControllerSerialized : ISerializedObjectInfo<CitizensController>
{
    private CitizensController _citizensController;

    [JsonProperty]
    public List<CharacterSerializedInfo> CitizensInfo { get; private set; }

    public void Serialize(CitizensController citizensController)
    {
        _citizensController = citizensController;
        SaveChildren();
    }

    private void SaveChildren()
    {
        // Each call replaces the list, so repeated serialization does not duplicate entries.
        CitizensInfo = new List<CharacterSerializedInfo>();

        for (var i = 0; i < _citizensController.Citizens.Count; i++)
        {
            var citizen = _citizensController.Citizens[i];

            // Citizens that are not children are skipped entirely and get no entry.
            if (citizen.IsChild)
                CitizensInfo.Add(new CharacterSerializedInfo(citizen));
        }
    }
}

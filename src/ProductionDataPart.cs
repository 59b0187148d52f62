/*
 * Serializable cost or profit entry: a resource type, an integer base amount, and additive
 * modifiers applied by ProductionData.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public class ProductionDataPart
{
    public ResourceID type;

    [FormerlySerializedAs("amountInt")]
    public int amount;

    public List<ModificatorDataPart> resourceModificators;
}

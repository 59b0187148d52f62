/*
 * Serialized id-value pair; ProductionData applies Value only while Id is unlocked.
 */
using UnityEngine;

[System.Serializable]
public class ModificatorDataPart
{
    public string Id => id;
    public float Value => value;

    [SerializeField] private string id;
    [SerializeField] private float value;
}

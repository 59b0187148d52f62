/*
 * ScriptableObject asset, created from the FMOD/VCA_DataBase menu, that stores the VCA entries
 * VCAController reads at init and exposes them read-only.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "VCA_DataBase", menuName = "FMOD/VCA_DataBase")]
public class VCADataBase : ScriptableObject
{
    [SerializeField] private VCAData[] vcaList;

    public IReadOnlyCollection<VCAData> VcaList => vcaList;
}

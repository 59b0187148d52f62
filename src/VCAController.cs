/*
 * Builds runtime volume controls for FMOD VCAs from a VCADataBase asset and lets callers set a
 * VCA's volume by its path. Init must run before SetVcaVolume01ByPath, because it replaces the
 * serialized list with entries that hold live VCA handles.
 */
using System.Collections.Generic;
using UnityEngine;

public class VCAController : MonoBehaviour
{
    [SerializeField] private VCADataBase vcaDataBase;
    [SerializeField] private List<VCAData> runtimeVcaList;

    public IReadOnlyCollection<VCAData> RuntimeVcaList => runtimeVcaList;

    public void Init()
    {
        runtimeVcaList = new List<VCAData>();
        
        foreach (var data in vcaDataBase.VcaList)
        {
            var path = data.Path;
            var runtimeVcaData = new VCAData(path, data.Volume,  FMODUnity.RuntimeManager.GetVCA(path));
            
            // Only flagged entries push their stored volume to FMOD at init; the others still
            // report the asset's volume through Volume.
            if (data.SetVolumeAtInit)
            {
                runtimeVcaData.SetRuntimeVolume(data.Volume);
            }
            
            runtimeVcaList.Add(runtimeVcaData);
        }

        if (runtimeVcaList.Count == 0)
        {
            Debug.LogError("There is no vca data!");
        }
    }

    public void SetVcaVolume01ByPath(float volume01, string path)
    {
        // An unknown path finds nothing and the call is ignored; with duplicate paths, only the
        // first entry changes.
        var vcaData = runtimeVcaList.Find(x => x.Path == path);

        vcaData?.SetRuntimeVolume(volume01);
    }

    /// <summary>
    /// db from -80 to 10
    /// </summary>
    /// <param name="value01"> from 0 to 1 </param>
    private float Convert01ToFmodDBRange(float value01)
    {
        // Linear map of 0..1 onto -80..10 dB: 0 gives -80, 0.5 gives -35 and 1 gives 10.
        return 90f * value01 - 80f;
    }
}

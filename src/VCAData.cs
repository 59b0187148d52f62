/*
 * Serializable description of one VCA, holding its path, start volume and whether to apply that
 * volume at init. It also wraps the live VCA handle that VCAController supplies.
 */
using System;
using FMOD.Studio;
using UnityEngine;

[Serializable]
public class VCAData
{
    [SerializeField] private string path;
    [SerializeField] private bool setVolumeAtInit;
    [SerializeField, Range(0,1)] private float volume;

    private VCA _runtimeVca;
    
    public string Path => path;
    public float Volume => volume;
    public bool SetVolumeAtInit => setVolumeAtInit;

    public VCAData(string path, float volume, VCA vca)
    {
        this.path = path;
        this.volume = volume;
        _runtimeVca = vca;
    }
    
    public void SetRuntimeVolume(float changedValue)
    {
        // Outside play mode the call does nothing, and neither the stored volume nor the VCA
        // changes.
        if (!Application.isPlaying)
        {
            return;
        }

        volume = changedValue;
        _runtimeVca.setVolume(volume);
    }
    
    public float ConvertDBToLinear(float value)
    {
      // Standard amplitude conversion 10^(dB/20): 0 dB gives 1, -20 dB gives 0.1 and -80 dB gives
      // 0.0001.
      return Mathf.Pow(10, value / 20);
    }
}

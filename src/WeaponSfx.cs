/*
 * Serializable entry that links a weapon resource id to its list of addressable sound clips.
 */
using System;
using System.Collections.Generic;
using Gameplay.GameResources;
using UnityEngine;
using UnityEngine.AddressableAssets;

[Serializable]
public class WeaponSfx
{
    [SerializeField] private ResourceID weaponId;
    [SerializeField] private List<AssetReference> weaponClips;

    public ResourceID WeaponId => weaponId;
    public int WeaponClipCount => weaponClips.Count;

    /// <summary>
    /// The index must be between 0 and WeaponClipCount - 1; otherwise the List indexer throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public AssetReference GetWeaponClipByIdx(int index)
    {
        return weaponClips[index];
    }
}

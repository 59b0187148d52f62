/*
 * Inspector data that pairs one GroupDraft with its addressable sound clip references;
 * GetClipByIdx indexes the list directly, so the index must lie in 0 to ClipCount - 1.
 */
using System;
using System.Collections.Generic;
using Gameplay.Units;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Audio
{
    [Serializable]
    public class InfectedSfx
    {
        [SerializeField] private GroupDraft _groupDraft;
        [SerializeField] private List<AssetReference> soundClips;

        public GroupDraft GroupDraft => _groupDraft;
        public int ClipCount => soundClips.Count;

        public AssetReference GetClipByIdx(int i)
        {
            return soundClips[i];
        }
    }
}

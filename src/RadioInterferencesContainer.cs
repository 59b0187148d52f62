/*
 * Asset holding interference clips and handing out one chosen at random.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RadioInterferencesContainer", menuName = "ScriptableObject/RadioInterferencesContainer")]
public class RadioInterferencesContainer : ScriptableObject
{
    [SerializeField] private List<AudioClipWaitInstruction> interferences = new List<AudioClipWaitInstruction>();

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so any index from 0 to Count-1 can
    /// be picked; an empty list yields null.
    /// </summary>
    public AudioClipWaitInstruction GetRandomInterferences()
    {
        if (interferences.Count > 0)
            return interferences[Random.Range(0, interferences.Count)];

        return null;
    }
}

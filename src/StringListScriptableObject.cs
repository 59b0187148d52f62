/*
 * An asset holding an inspector-edited string array, exposed read-only.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class StringListScriptableObject: ScriptableObject
{
    [SerializeField] private string[] stringList;
    public IReadOnlyCollection<string> StringList => stringList;
}

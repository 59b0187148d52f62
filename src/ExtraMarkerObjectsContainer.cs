/*
 * Odin-serialized asset that maps each extra marker type to an ExtraMarker object, which lets a
 * dictionary be edited in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "ExtraMarkerObjects", menuName = "EventsSystem/ExtraMarkerObjects")]
public class ExtraMarkerObjectsContainer : SerializedScriptableObject
{
    public Dictionary<ExtraMarker.ExtraMarkerTypes, ExtraMarker> objectsToSpawn;
}

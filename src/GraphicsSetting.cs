/*
 * Asset mapping each GraphicsLevel to its GraphicsLevelData, with lookup in both directions.
 * Odin's SerializedScriptableObject is what lets the dictionary be serialized.
 */
using Settings;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

[CreateAssetMenu(menuName = "Configs/GraphicsLevels", fileName = "GraphicsLevels")]
public class GraphicsSetting : SerializedScriptableObject
{
    [SerializeField] private Dictionary<GraphicsLevel, GraphicsLevelData> _graphicsLevels = new();
    /// <summary>
    /// Throws KeyNotFoundException when the level has no entry.
    /// </summary>
    public GraphicsLevelData this[GraphicsLevel level] => _graphicsLevels[level];

    public bool Contains(GraphicsLevelData graphicsData)
    {
        foreach (var levelToData in _graphicsLevels)
        {
            if (levelToData.Value == graphicsData)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Reverse lookup using == on the data. It returns the first matching key in dictionary
    /// enumeration order, and Custom when no entry holds this data.
    /// </summary>
    public GraphicsLevel GetLevel(GraphicsLevelData graphicsData)
    {
        foreach (var levelToData in _graphicsLevels)
        {
            if (levelToData.Value == graphicsData)
                return levelToData.Key;
        }

        return GraphicsLevel.Custom;
    }
}

/*
 * Asset of POI colors: two defaults plus a table of archetypes to highlight, which
 * CheckIfHighlight queries with a POI group's archetype.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PoiColoringScheme", menuName = "Settings/POI/PoiColoringScheme")]
public class PoiColoringScheme : ScriptableObject
{
    public Color DefaultColor => defaultColor;
    public Color DefaultTypeColor => defaultTypeColor;
    
    [SerializeField] private Color defaultColor;
    [SerializeField] private Color defaultTypeColor;
    [SerializeField] private PoiTypeColor[] highlightedTypes;
    
    public bool CheckIfHighlight(ScriptableObjectScripts.Containers.GameplayPoiGroup poiGroup, out Color color)
    {
        // Set before the search, so callers receive defaultTypeColor when false is returned.
        color = defaultTypeColor;
        
        // The first entry whose type equals the group's Archetype wins, and any later duplicates
        // are ignored.
        for (int i = 0; i < highlightedTypes.Length; i++)
        {
            if (highlightedTypes[i].type != poiGroup.Archetype) 
                continue;

            color = highlightedTypes[i].color;
            return true;
        }
        
        return false;
    }
    
    [System.Serializable]
    public struct PoiTypeColor
    {
        public Gameplay.ObjectOnMap.POI.PoiArchetype type;
        public Color color;
    }
}

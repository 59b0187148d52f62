/*
 * Colours a map icon and its outline from a colouring scheme. The outline's original colour is
 * captured in Awake and restored whenever the outline is not highlighted.
 */
using ScriptableObjectScripts.Containers;
using UnityEngine;

public class PoiColorHandler : MonoBehaviour
{
    #region SERIALIZED FIELDS

    [SerializeField]
    private SpriteRenderer iconRenderer;

    [SerializeField]
    private SpriteRenderer iconOutlineRenderer;

    [SerializeField]
    private PoiColoringScheme poiColoringScheme;

    #endregion

    private Color _outlineDefaultColor;

    /// <summary>
    /// Awake must run before any SetColor call, because both colour paths reuse this captured
    /// value.
    /// </summary>
    private void Awake() => 
        _outlineDefaultColor = iconOutlineRenderer.color;

    public void SetColor(GameplayPoiGroup group)
    {
        // A null group and a group without archetype both get the default colouring.
        if (group != null && group.Archetype != Gameplay.ObjectOnMap.POI.PoiArchetype.None)
            SetGroupColor(group);
        else SetDefaultColor();
    }

    public void SetDefaultColor()
    {
        iconRenderer.color = poiColoringScheme.DefaultColor;
        iconOutlineRenderer.color = _outlineDefaultColor;
    }

    /// <summary>
    /// When the scheme reports a highlight, the icon turns white and the outline takes the
    /// highlight colour. Otherwise the icon takes the scheme's type colour and the outline goes
    /// back to its original colour.
    /// </summary>
    private void SetGroupColor(GameplayPoiGroup poiGroup)
    {
        if (poiColoringScheme.CheckIfHighlight(poiGroup, out Color color))
        {
            iconRenderer.color = Color.white;
            iconOutlineRenderer.color = color;
        }
        else
        {
            iconRenderer.color = poiColoringScheme.DefaultTypeColor;
            iconOutlineRenderer.color = _outlineDefaultColor;
        }
    }
    
    private void OnValidate()
    {
    }
}

/*
 * Asset of tuning values for POI map icons: offsets, normalized zoom thresholds for expanding
 * icons, an expand duration, a show-all value and a sorting flag. Each is a read-only accessor
 * over a serialized field.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PoisViewSettings", menuName = "Settings/POI/PoisViewSettings")]
public class PoisViewSettings : ScriptableObject
{
    public float IconsOffset => iconsOffset;
    public float ExpeditionIconsOffset => expeditionIconsOffset;
    public float MinExpandTreshold => minExpandNormalizedZoomTreshold;
    public float MaxExpandTreshold => maxExpandNormalizedZoomTreshold;
    public float IconsExpandDuration => iconsExpandDuration;
    public float ShowAllIcons => showAllIcons;

    public bool UseSorting => useSortingOrder;
    
    /// <summary>
    /// These initializers are only defaults for new assets; values saved in an asset override them.
    /// </summary>
    [SerializeField] private float iconsOffset = 1.2f;
    [SerializeField] private float expeditionIconsOffset = 2f;
    [SerializeField] private float minExpandNormalizedZoomTreshold = 0.2f;
    [SerializeField] private float maxExpandNormalizedZoomTreshold = 0.75f;
    [SerializeField] private float iconsExpandDuration = 0.25f;
    [SerializeField] private float showAllIcons = 0.6f;
    [SerializeField] private bool useSortingOrder = false;
}

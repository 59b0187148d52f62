/*
 * Describes one group of map view layers for the UI: its ID, icon, the specific layers it
 * contains, the button prefab, a tooltip key and whether the group starts active. Fields are set
 * in the editor and exposed read-only, but SpecificViewLayers returns the array itself, so callers
 * can change its elements.
 */
using Gameplay.MapLayers;
using UI.ViewLayers;
using UnityEngine;

namespace ScriptableObjectScripts.UI
{
    [CreateAssetMenu(fileName = "ViewLayerGroup",
        menuName = "Game Settings Containers/General/UI/ViewLayerGroup")]
    public class ViewLayerGroup : ScriptableObject
    {
        [SerializeField] private ViewLayerGroupId viewLayerGroupId;
        [SerializeField] private Sprite groupIcon;
        [SerializeField] private SpecificViewLayerType[] specificViewLayers;
        [SerializeField] private ViewLayerGroupButton groupButtonPrefab;
        [SerializeField] private string tooltipKey;
        [SerializeField] private bool shouldBeActiveOnStart;

        public ViewLayerGroupId ViewLayerGroupId => viewLayerGroupId;

        public Sprite GroupIcon => groupIcon;

        public SpecificViewLayerType[] SpecificViewLayers => specificViewLayers;

        public ViewLayerGroupButton GroupButtonPrefab => groupButtonPrefab;

        public string TooltipKey => tooltipKey;

        public bool ShouldBeActiveOnStart => shouldBeActiveOnStart;
    }
}

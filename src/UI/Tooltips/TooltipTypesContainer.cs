/*
 * ScriptableObject asset listing tooltip types, each pairing a tooltip prefab with an id and the
 * app states in which it may be shown; callers walk the list through Count and GetByIndex.
 */
using UnityEngine;

namespace UI.Tooltips
{
    [CreateAssetMenu]
    public class TooltipTypesContainer : ScriptableObject
    {
        [SerializeField] TooltipType[] tooltipTypes = default;
        public int Count => tooltipTypes.Length;

        /// <summary>
        /// Valid indices run from 0 to Count minus 1; any other index throws
        /// IndexOutOfRangeException.
        /// </summary>
        internal TooltipType GetByIndex(int i)
        {
            return tooltipTypes[i];
        }
    }

    [System.Serializable]
    public class TooltipType
    {
        [SerializeField] TooltipUI prefab = default;
        [SerializeField] string id;
        [SerializeField] AppStatesToShowTooltip appStateToShowTooltip = default;
        /// <summary>
        /// This returns the GameObject that carries the TooltipUI prefab component.
        /// </summary>
        public GameObject Prefab => prefab.gameObject;
        public string Id => id;
        public AppStatesToShowTooltip AppStateToShowTooltip => appStateToShowTooltip;
    }
    
}

/*
 * Footer UI icon that shows one POI group's sprite and passes that group to its tooltip trigger,
 * which is initialized in Awake.
 */
using Data;
using ScriptableObjectScripts.Containers;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MapIcons
{
    public class FooterPoiIcon : MonoBehaviour
    {
        [SerializeField] private Image _iconImage;
        [SerializeField] private PoiTooltipTrigger _trigger;

        private void Awake() => _trigger.Init();

        public void SetIcon(Sprite iconSprite, GameplayPoiGroup poiGroup)
        {
            _iconImage.sprite = iconSprite;
            
            _trigger.SetPoiArchetypeData(poiGroup);
        }
    }
}

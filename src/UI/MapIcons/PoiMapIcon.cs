/*
 * Drives one point-of-interest icon on the map. It switches between the prefab sprite and the
 * sprite of an assigned gameplay group, shows or hides a name label, and follows archetype filter
 * signals. Construct must run before the members that use the labels controller, the icon source
 * or the sorting group. Filtering sets _isFiltered, which SetActivateState and OnEnable check so a
 * filtered icon cannot come back on. DeactivatePermanently sets a flag that makes later
 * activation, state refresh and OnDestroy calls return early.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using MapOperator.Runtime.Utils.Extensions;
using Controllers;
using TMPro;
using UI.Tooltips;
using Expedition;
using Gameplay.Buildings;
using ScriptableObjectScripts.UI;

namespace UI.MapIcons
{
    public class PoiMapIcon : MapIcon
    {
        [HeaderAttribute("PoiMapIcon")]
        [SerializeField] private GameObject graphicsParent;
        [SerializeField] private TextMeshPro iconText;
        [SerializeField] private RectTransform textRectTransform;
        [SerializeField] private GameObject outline;
        [SerializeField] private float expeditionIconScaleModifier = 1.5f;
        [SerializeField] private MapIconSpriteOrderChanger spriteOrderChanger;
        [SerializeField] private PoiTooltipTrigger tooltipTrigger;
        [SerializeField] private Sprite defaultExpeditionIcon;
        [SerializeField] private PoiColorHandler poiColorHandler;

        /// <summary>
        /// Local Y of the name label while the scavenge layer is active; otherwise the label sits
        /// at 0.
        /// </summary>
        private const float TextDiff = -0.3f;
        public IMapIconOrderChanger IconOrderChanger => spriteOrderChanger;
        public SpriteRenderer IconSpriteRenderer => spriteRenderer;
        public Transform GraphicParent => graphicsParent.transform;
        public ScriptableObjectScripts.Containers.GameplayPoiGroup GameplayGroup { get; private set; }
        public PoiTooltipTrigger PoiTooltipTrigger => tooltipTrigger;
        public float BuildingVolume => _poiIcon.Volume;
        public float DefaultPosY => _defultPos.y;
        /// <summary>
        /// Starts true, becomes false once a group sprite is applied, and is reset from whether the
        /// group is null in SetGameplayPoiGroup.
        /// </summary>
        public bool IsDefault { get; private set; } = true;

        private SortingGroup _sortingGroup;
        private int _defautltSortingOrder;
        private StructureLabelsController _structureLabelsController;
        private IPoiIcon _poiIcon;
        private Sprite _defaultIcon;
        private bool _isFiltered;
        private bool _isScavengeActived;
        /// <summary>
        /// Set only for a non-empty name; OnEnable and OnDisable report to the labels controller
        /// only when it is true.
        /// </summary>
        private bool _shouldTrackVisibility;
        /// <summary>
        /// Once true, SetActivateState, RefreshState and OnDestroy all return without doing
        /// anything.
        /// </summary>
        private bool _deactivatedPermanently;

        private void LogPoiType()
        {
            Debug.Log(GameplayGroup == null ? Gameplay.ObjectOnMap.POI.PoiArchetype.None : GameplayGroup.Archetype);
        }

        private void Awake()
        {
            // Keeps the prefab sprite so RefreshIcon can restore it after the gameplay group is
            // cleared.
            _defaultIcon = spriteRenderer.sprite;
        }

        /// <summary>
        /// The override has an empty body and does not call base, so the base Start logic does not
        /// run for this icon.
        /// </summary>
        public override void Start()
        {
        }

        public void Construct(StructureLabelsController structureLabelsController, IPoiIcon building, ScriptableObjectScripts.Containers.GameplayPoiGroup group)
        {
            _structureLabelsController = structureLabelsController;
            _poiIcon = building;
            GameplayGroup = group;
            _sortingGroup = GetComponent<SortingGroup>();
            // ChangeSortingOrder adds to this stored value rather than to the current order, so
            // repeated calls do not accumulate.
            _defautltSortingOrder = _sortingGroup.sortingOrder;

            HidePoiName();

            // Culling icons get their graphics turned on here; SetIcon with layer data toggles
            // them afterwards.
            if (_poiIcon.Culling)
            {
                graphicsParent.SetActive(true);
            }

            _signalBus.Subscribe<FilterPOIChangedSignal>(OnFilterPOIChangedSignal);
        }

        private void OnFilterPOIChangedSignal(FilterPOIChangedSignal signal)
        {
            if (GameplayGroup == null)
                return;

            // Matches only when every bit of the group archetype is set in the signal mask. For
            // example, group 0b0100 with signal 0b0110 gives 0b0100 and matches, while signal
            // 0b0010 gives 0 and is ignored.
            if ((signal.Archetype & GameplayGroup.Archetype) == GameplayGroup.Archetype)
            {
                // _isFiltered is cleared before SetActivateState runs, because a true request is
                // rejected while the flag is still set.
                _isFiltered = !signal.ChangeState;
                SetActivateState(signal.ChangeState);
            }
        }

        public void SetIcon(Gameplay.MapLayers.ViewLayersData viewLayersData, float cameraZoom)
        {
            // Scavenge mode needs the scavenge layer group to be active. Default icons also need
            // the zoom to be at or below ExpeditionGrid.MaxCameraY, so a zoom of 10 against a max
            // of 8 turns it off for them only.
            _isScavengeActived = viewLayersData.IsLayerGroupActive(ViewLayerGroupId.ScavengeGroup);
            
            if (IsDefault)
            {
                _isScavengeActived &= cameraZoom <= ExpeditionGrid.MaxCameraY;
            }


            textRectTransform.localPosition =
                textRectTransform.localPosition.SetY(_isScavengeActived ? TextDiff : 0f);

            // Only culling icons have their graphics and billboard tied to scavenge mode.
            if (_poiIcon.Culling)
            {
                graphicsParent.SetActive(_isScavengeActived);
                _billboard.enabled = _isScavengeActived;
            }
        }

        public void SetNameText(string nameText)
        {
            try
            {
                iconText.text = nameText;
                _shouldTrackVisibility = !string.IsNullOrEmpty(nameText);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }


        public override void SetIcon(Sprite sprite)
        {
            // Raises the sorting order one step above the stored default, so group icons draw over
            // default ones.
            IsDefault = false;
            ChangeSortingOrder(1);
            spriteRenderer.sprite = sprite;
            poiColorHandler.SetColor(GameplayGroup);
            outline.SetActive(true);
        }

        public void SetGameplayPoiGroup(ScriptableObjectScripts.Containers.GameplayPoiGroup group)
        {
            GameplayGroup = group;
            IsDefault = GameplayGroup == null;
            SetTooltip();
        }

        public void RefreshIcon()
        {
            if (GameplayGroup != null)
            {
                // Goes through SetIcon, which also marks the icon non-default, bumps the sort
                // order, recolours it and shows the outline.
                SetIcon(GameplayGroup.Sprite);
            }
            else
            {
                // Reverses the sprite, colour and outline changes that SetIcon made.
                spriteRenderer.sprite = _defaultIcon;
                poiColorHandler.SetColor(GameplayGroup);

                if (outline.activeSelf)
                {
                    outline.SetActive(false);
                }
            }
        }

        private void OnEnable()
        {
            // Enabling the GameObject does not clear a filter, so the icon is hidden again right
            // away.
            if (_isFiltered)
                SetActivateState(false);

            tooltipTrigger.SetActiveState(true);

            if (_shouldTrackVisibility)
            {
                // Pairs with HandlePoiBecameInvisible in OnDisable, so the controller sees matched
                // visible and invisible events.
                _structureLabelsController.HandlePoiBecameVisible(this);
            }
        }

        private void OnDisable()
        {
            tooltipTrigger.SetActiveState(false);

            if (_shouldTrackVisibility)
            {
                _structureLabelsController.HandlePoiBecameInvisible(this);
            }
        }

        protected override void RefreshState()
        {
            if (_deactivatedPermanently)
            {
                return;
            }
            
            base.RefreshState();
        }

        public override void SetActivateState(bool activate)
        {
            if (_deactivatedPermanently)
            {
                return;
            }
            
            // Only activation is blocked by the filter; deactivation always passes through.
            if (activate && _isFiltered)
                return;

            if (tooltipTrigger)
            {
                tooltipTrigger.SetActiveState(activate);
            }

            base.SetActivateState(activate);
        }

        public void ShowPoiName()
        {
            if (!iconText)
                return;

            if (string.IsNullOrEmpty(iconText.text))
                return;

            // When the graphics are hidden, the billboard is refreshed before the label is shown.
            if (!graphicsParent.activeSelf)
                Billboard.Refresh();

            iconText.gameObject.SetActive(true);
        }

        public void HidePoiName()
        {
            if (!iconText) 
                return;

            if (string.IsNullOrEmpty(iconText.text))
                return;

            iconText.gameObject.SetActive(false);
        }

        public void ChangeSortingOrder(int order)
        {
            if (_sortingGroup)
            {
                _sortingGroup.sortingOrder = _defautltSortingOrder + order;
            }
        }

        public void SetSortingGroupState(bool enabled)
        {
            if (!_sortingGroup)
            {
                return;
            }
            
            _sortingGroup.enabled = enabled;
        }

        public void SetTooltip()
        {
            // Without a group, the tooltip id depends on the icon source type: Building and
            // ExpeditionTilerTile each get their own default id, and any other type keeps its
            // current id.
            if (GameplayGroup == null)
            {
                if (_poiIcon is Building)
                    tooltipTrigger.SetId("POITooltip.default");
                else if (_poiIcon is ExpeditionTilerTile)
                    tooltipTrigger.SetId("POITooltip.defaultTile");
            }
            else
            {
                tooltipTrigger.SetId("POITooltip.base");
            }
            
            tooltipTrigger.SetPoiArchetypeData(GameplayGroup);
            tooltipTrigger.SetActivteState(true);
        }

        public void SetExpeditionMode()
        {
            // The scale is multiplied on every call, so calling it twice with the default 1.5
            // scales the graphics by 2.25.
            graphicsParent.transform.localScale *= expeditionIconScaleModifier;

            if (IsDefault)
            {
                spriteRenderer.sprite = defaultExpeditionIcon;
            }
        }

        public virtual void DeactivatePermanently()
        {
            // These calls run before the flag is set, because SetActivateState and OnDestroy both
            // return early once it is true.
            SetActivateState(false);
            OnDestroy();
            Billboard.enabled = false;
            _deactivatedPermanently = true;
        }

        protected override void OnDestroy()
        {
            // After a permanent deactivation, the unsubscribe and base cleanup have already run
            // from DeactivatePermanently, so a later real destroy skips them.
            if (_deactivatedPermanently)
            {
                return;
            }
            
            _signalBus.TryUnsubscribe<FilterPOIChangedSignal>(OnFilterPOIChangedSignal);
            base.OnDestroy();
        }
    }
}

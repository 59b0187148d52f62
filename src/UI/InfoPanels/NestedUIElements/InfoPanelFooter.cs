/*
 * Builds and manages the footer of a structure's info panel: height and surface labels, an address
 * label that recenters the camera when clicked, POI icons, and a row of action buttons made from
 * the draft's footer button definitions. Buttons are stored by ButtonType, so SetButtonListener
 * and SetStatusToButton act only on types that ShowModule created. OnPanelClose destroys the
 * buttons and icons, while ShowModule only forgets earlier button references, so OnPanelClose
 * belongs between two ShowModule calls. The click handler is attached in Awake and detached in
 * OnDestroy.
 */
using System.Collections.Generic;
using Data;
using UI.Tooltips;
using UnityEngine;
using Gameplay.Core;
using ScriptableObjectScripts.Containers;
using UI.MapIcons;
using UITools;
using Cameras;

namespace UI.InfoPanels.NestedUIElements
{
    public class InfoPanelFooter : MonoBehaviour
    {
        [SerializeField] private GameObject buttonPrefab = default;
        [SerializeField] private FooterPoiIcon poiIconPrefab = default;
        [SerializeField] private GameObject deconstructionButtonPrefab = default;
        [SerializeField] private GameObject repairButtonPrefab = default;
        [SerializeField] private GameObject deadaptationButtonPrefab = default;
        [SerializeField] private Transform buttonsParent = default;
        [SerializeField] private Transform poisParent = default;
        [SerializeField] private TranslatedLabelWithText addressLabel = default;
        [SerializeField] private TranslatedLabelWithText heightLabel = default;
        [SerializeField] private TranslatedLabelWithText surfaceLabel = default;
        [SerializeField] private RectTransform dataParent = default;
        [SerializeField] private EventTriggerComponent eventTrigger = default;

        /// <summary>
        /// Holds one button per type; AddButton uses Dictionary.Add, which throws if a type is
        /// added a second time before the dictionary is cleared.
        /// </summary>
        private Dictionary<ButtonType, UnityEngine.UI.Button> _buttons = new Dictionary<ButtonType, UnityEngine.UI.Button>();
        private List<FooterPoiIcon> _pois = new List<FooterPoiIcon>();
        /// <summary>
        /// Vector3.zero means no position has been set, so CenterCamera ignores it, including an
        /// address that sits exactly at the world origin.
        /// </summary>
        private Vector3 _centerPosition = Vector3.zero;

        private void Awake()
        {
            eventTrigger.OnPointerClickAction += CenterCamera;
        }

        public void ShowModule(PlaceableObjectDraft draft)
        {
            heightLabel.SetTextLabel(draft.Height.ToString());

            if (draft.HideHeightLabel)
            {
                heightLabel.Hide();
            }

            surfaceLabel.SetTextLabel(draft.Surface.ToString());

            if (draft.HideSurfaceLabel)
            {
                surfaceLabel.Hide();
            }

            // Clear only drops the references; the previous button objects are destroyed by
            // OnPanelClose, not here.
            _buttons.Clear();

            foreach (var buttonDraft in draft.footerButtons)
            {
                AddButton(buttonDraft.Key, buttonDraft.Value.buttonSprite, buttonDraft.Value.tooltipId);
            }
        }

        public void SetPoiIcon(Sprite poiIconSprite, GameplayPoiGroup poiGroup)
        {
            FooterPoiIcon poiIcon = Instantiate(poiIconPrefab, poisParent);
            poiIcon.SetIcon(poiIconSprite, poiGroup);
            _pois.Add(poiIcon);
        }

        /// <summary>
        /// Destroys every POI icon created by SetPoiIcon and empties the list.
        /// </summary>
        public void DisablePoiIcons(IScavengable scavengable)
        {
            for (int i = 0; i < _pois.Count; i++)
            {
                Destroy(_pois[i].gameObject);
            }

            _pois.Clear();
        }

        /// <summary>
        /// Requests for a type that has no button are ignored; listeners pile up on a button until
        /// it is destroyed.
        /// </summary>
        public void SetButtonListener(ButtonType buttonType, UnityEngine.Events.UnityAction listener)
        {
            if (_buttons.ContainsKey(buttonType))
            {
                _buttons[buttonType].onClick.AddListener(listener);
            }
        }

        public void SetStatusToButton(ButtonType buttonType, bool status)
        {
            if (_buttons.ContainsKey(buttonType))
            {
                _buttons[buttonType].gameObject.SetActive(status);
            }
        }
        
        public void SetAddress(string address, Vector3 position)
        {
            addressLabel.SetTextLabel(address);
            _centerPosition = position;
        }

        /// <summary>
        /// Rebuilds the layout at once so the data block is sized to the new texts in this frame
        /// instead of after the next layout pass.
        /// </summary>
        public void SetFooterData(string height, string surface)
        {
            dataParent.gameObject.SetActive(true);
            heightLabel.SetTextLabel(height);
            surfaceLabel.SetTextLabel(surface);
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(dataParent);
        }
        
        public void HideFooterData()
        {
            dataParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Buttons go through DestroyImmediate and leave the hierarchy at once; POI icons use
        /// Destroy and stay until the end of the frame.
        /// </summary>
        public void OnPanelClose()
        {
            foreach (UnityEngine.UI.Button button in _buttons.Values)
            {
                DestroyImmediate(button.gameObject);
            }

            _buttons.Clear();

            foreach (FooterPoiIcon poi in _pois)
            {
                Destroy(poi.gameObject);
            }

            _pois.Clear();
        }

        /// <summary>
        /// Deconstruct, Repair and Deadapt get their own prefabs, and every other type gets the
        /// generic one. Each prefab must carry ActionButton, TooltipTriggerUI and Button
        /// components, because the GetComponent results are used without null checks.
        /// </summary>
        private void AddButton(ButtonType buttonType, Sprite buttonSprite, string tooltipId)
        {
            GameObject newButton;

            if (buttonType == ButtonType.Deconstruct)
            {
                newButton = Instantiate(deconstructionButtonPrefab, buttonsParent);
            } else if (buttonType == ButtonType.Repair)
            {
                newButton = Instantiate(repairButtonPrefab, buttonsParent);
            } else if (buttonType == ButtonType.Deadapt)
            {
                newButton = Instantiate(deadaptationButtonPrefab, buttonsParent);
            } else
            {
                newButton = Instantiate(buttonPrefab, buttonsParent);
            }
            
            newButton.GetComponent<ActionButton>().SetButtonSprite(buttonSprite);
            TooltipTriggerUI tooltip = newButton.GetComponent<TooltipTriggerUI>();
            tooltip.Init();
            tooltip.SetId(tooltipId);
            _buttons.Add(buttonType, newButton.GetComponent<UnityEngine.UI.Button>());
        }

        private void CenterCamera(UnityEngine.EventSystems.PointerEventData pde)
        {
            if (_centerPosition != Vector3.zero)
            {
                GameCamera.Active.CenterOnObjectWithCamZoom(_centerPosition);
            }
        }

        private void OnDestroy()
        {
            eventTrigger.OnPointerClickAction -= CenterCamera;
        }

        /// <summary>
        /// Toggles the whole container, so each button keeps the active state that
        /// SetStatusToButton gave it.
        /// </summary>
        public void ShowButtons()
        {
            buttonsParent.gameObject.SetActive(true);
        }

        public void HideButtons()
        {
            buttonsParent.gameObject.SetActive(false);
        }
    }
}

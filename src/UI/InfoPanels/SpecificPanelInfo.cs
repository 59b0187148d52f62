/*
 * Base behaviour for info panels that describe a selected structure or group. Injection hands
 * CloseMe to the header and then hides the panel, so every panel starts closed and IsPanelClose
 * stays true until something activates it. PreparePanel fills the header and footer from a
 * Structure and can centre the camera on it; ClosePanel notifies OnClosePanelAction subscribers,
 * hides the panel and resets the header and footer. The empty virtual hooks (Init, RefreshUI,
 * RebuildLayout, RefreshCurrentObject, SetDragBlockStatus, HideUnusedModules) are for subclasses,
 * and TryRefreshUI reaches RefreshUI only while the panel is open.
 */
using System;
using Controllers;
using Gameplay;
using Gameplay.Buildings;
using Gameplay.Core;
using Gameplay.Rebuilding;
using GameInput;
using MapEssentials;
using Settings;
using UI.InfoPanels.NestedUIElements;
using UnityEngine;
using UnityEngine.Events;
using Utilities;
using Zenject;
using Cameras;

namespace UI.InfoPanels
{
    public abstract class SpecificPanelInfo : MonoBehaviour
    {
        public InfoPanelType panelType;
        [SerializeField] protected InfoPanelHeader header;
        [SerializeField] protected InfoPanelFooter footer;
        [SerializeField] private InfoPanelAnimator infoPanelAnimator;

        private INeedRefreshUI _needRefreshUIInterface;
        private Map _map;
        protected InfoPanelController InfoPanelController;

        public Structure Structure { get; protected set; }

        public InfoPanelAnimator InfoPanelAnimator => infoPanelAnimator;

        public event Action<SpecificPanelInfo> OnClosePanelAction;

        /// <summary>
        /// activeInHierarchy is also false when a parent object is inactive, so a panel under a
        /// hidden parent counts as closed.
        /// </summary>
        protected bool IsPanelClose => !gameObject.activeInHierarchy;

        [Inject]
        public void Inject(InfoPanelController infoPanelController, KeyboardControllersManager keyboardControllersManager,
            Map map)
        {
            InfoPanelController = infoPanelController;
            _map = map;
            header.Init(CloseMe);
            header.SetInputFieldHandler(keyboardControllersManager);
            // Deactivated only after the header has been wired, so the panel is set up but starts
            // hidden.
            gameObject.SetActive(false);
        }

        public virtual void Init()
        {
        }

        public virtual void PreparePanel(Structure structure, Transform transformToCenterCam = null)
        {
            Structure = structure;
            // A null structure still gets stored, but header and footer modules are left as they
            // were.
            if (structure != null)
            {
                header.ShowModule(structure);
                footer.ShowModule(structure.Draft);
                footer.SetAddress(structure.Address, structure.Position);
            }

            // Only buildings carry height and surface data; every other case, null included, hides
            // the footer data below.
            if (structure is Building building)
            {
                if (GameSettings.Instance.Units == MeasurementUnits.Metric)
                {
                    footer.SetFooterData((int) building.RawBuilding.Data.Height + " " + "m",
                        (int) building.RawBuilding.Data.Surface + " " + "m²");
                }
                else
                {
                    // Imperial units: metres / 0.9144 gives yards and m² * 1.19599 gives yd². The
                    // int cast truncates, so 30 m becomes 32.8 and shows as "32 yd", and 100 m²
                    // becomes 119.599 and shows as "119 yd²".
                    footer.SetFooterData(
                        (int) (building.RawBuilding.Data.Height / 0.9144f) + " " + "yd",
                        (int) (building.RawBuilding.Data.Surface * 1.19599f) + " " + "yd²");
                }

                // The address is written again from the building's own Address and Position after
                // the generic structure address above.
                footer.SetAddress(building.Address, building.Position);
            }
            else
            {
                footer.HideFooterData();
            }

            if (transformToCenterCam != null)
            {
                GameCamera.Active.CenterOnObjectWithCamZoom(transformToCenterCam);
            }
        }

        protected virtual void CloseMe()
        {
            InfoPanelController.Instance.CloseCurrentPanel(this);
        }

        public virtual void ClosePanel()
        {
            // Subscribers are invoked before the panel is hidden and then cleared, so each
            // subscription fires at most once and must be added again for the next opening.
            OnClosePanelAction?.Invoke(this);
            gameObject.SetActive(false);
            header.OnPanelClose();
            footer.OnPanelClose();
            OnClosePanelAction = null;
        }

        public void FillName(string name) => header.FillName(name);

        public void FillName(string name, Action<string> OnChangeName) => header.FillName(name, OnChangeName);

        public abstract void SetName(string arg0);

        public virtual void SetIcon(Sprite iconSprite)
        {
            header.SetIcon(iconSprite);
        }

        public void SetPanelLooping(IHasLoopingList loopingListOwner, IClickable currentDisplayedObject)
        {
            header.SetPanelLooping(loopingListOwner, currentDisplayedObject);
        }

        public void TryShowNextPrevButtons() => header.TryShowNextPrevButtons();

        public void HideNextPrevButtons() => header.HideNextPrevButtons();

        public void TryRefreshUI(GameObject refreshingObject)
        {
            // A closed panel skips refreshing; whatever is refreshed while it is closed has to be
            // rebuilt when it opens again.
            if (IsPanelClose)
            {
                return;
            }

            RefreshUI(refreshingObject);
        }

        public virtual void RebuildLayout()
        {
        }

        public virtual void RefreshCurrentObject()
        {
        }

        protected virtual void RefreshUI(GameObject refreshingObject)
        {
        }
        protected string GetAddress(Vector3 position)
        {
            // An empty road name falls back to the map's geo-coordinate text, so the footer never
            // gets an empty address from this method.
            string roadName = PathfindingUtils.GetNearestRoadName(position);
            if (roadName == "")
            {
                roadName = _map.GetGeoCoordinates(position);
            }

            return roadName;
        }

        public void ShowFooterButtons() => footer.ShowButtons();

        public void HideFooterButtons() => footer.HideButtons();

        public virtual void SetDragBlockStatus(bool status)
        {
        }

        public virtual void HideUnusedModules()
        {
        }
    }
}

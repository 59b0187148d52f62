/*
 * Keeps the expedition map markers in step with the map and antennas. Map generation adds a zone
 * marker that targets this object. Creating an antenna adds its marker and unlocks the
 * "outtrans_welcome" content. Removing one drops its marker and locks that content again once no
 * other tower shares the removed antenna's draft id. Markers are created under the canvas and
 * registered with the manager, and each LateUpdate the canvas follows layer 15 while the
 * expedition view is active.
 */
using System.Collections.Generic;
using JutsuGamesConfig.Runtime;
using MapEssentials;
using MapOperator.Runtime.Geography.Coordinates;
using UnityEngine;
using Utilities;
using Zenject;

namespace Expedition.Markers
{
    public class ExpeditionMarkerController : MonoBehaviour
    {
        [SerializeField] private RectTransform canvas;
        [SerializeField] private ExpeditionMarkersContainer markersData;
        [SerializeField] private MapOperator.Runtime.TileSelector.TileLayers layers;
        [SerializeField] private ExpeditionGridController controller;
        [SerializeField] private MarkersManager manager;

        [Inject] private Gameplay.ObjectOnMap.PlaceableObjectsController _placeableObjectsController;
        
        [Inject]
        private void Init(Map map)
        {
            map.OnGenerated += OnLoadMapHandler;
        }

        private void Awake()
        {
            // These are static events, so the matching unsubscribes in OnDestroy keep a destroyed
            // controller from being called.
            Gameplay.Rebuilding.Towers.Antenna.OnCreateAntenna += OnCreateAntenna;
            Gameplay.Rebuilding.Towers.Antenna.OnRemoveAntenna += OnRemoveAntenna;
        }

        private void OnDestroy()
        {
            Gameplay.Rebuilding.Towers.Antenna.OnCreateAntenna -= OnCreateAntenna;
            Gameplay.Rebuilding.Towers.Antenna.OnRemoveAntenna -= OnRemoveAntenna;
        }

        private void OnCreateAntenna(Gameplay.Rebuilding.Towers.Tower antenna)
        {
            CreateMarker(MarkerID.Antena, new AntennaMarkerData(antenna));
            if (!SaveHandler.SaveData.ContentStateController.IsContentUnlocked("outtrans_welcome"))
                SaveHandler.SaveData.ContentStateController.UnlockContentById("outtrans_welcome");
        }

        private void OnRemoveAntenna(Gameplay.Rebuilding.Towers.Tower antenna)
        {
            RemoveMarker(antenna.transform);

            // Counts the remaining towers with the removed antenna's draft id, skipping the
            // removed one. Example: with two antennas, removing one leaves a count of 1 and the
            // content stays unlocked.
            var antennasCount = 0;
            foreach (var tower in _placeableObjectsController.TowersController.Towers)
            {
                if (tower != antenna && tower.Draft.Id == antenna.Draft.Id)
                {
                    antennasCount += 1;
                }
            }

            if (antennasCount == 0 && SaveHandler.SaveData.ContentStateController.IsContentUnlocked("outtrans_welcome"))
            {
                SaveHandler.SaveData.ContentStateController.LockContentById("outtrans_welcome");
            }
        }

        private void OnLoadMapHandler(Map map)
        {
            CreateMarker(MarkerID.Zone, new DefaultMarkerData(transform));
        }

        public void CreateMarker(MarkerID id, DefaultMarkerData data)
        {
            // The prefab is chosen by id and created as a child of the canvas, so it moves and
            // scales with it.
            var marker = Instantiate(markersData.GetMarker(id), canvas);

            // Data is assigned before Init so that Init runs with its target already set.
            marker.Data = data;
            marker.Init();
            manager.Add(marker);
        }

        public void RemoveMarker(Transform target)
        {
            // Markers are found by their target transform; a target with no marker is ignored.
            var marker = manager.Get(target);
            if (marker != null)
            {
                manager.Remove(marker);
                Destroy(marker.gameObject);
            }
        }

        private void LateUpdate()
        {
            UpdateCanvas();
        }

        private void UpdateCanvas()
        {
            // Outside the expedition view the canvas keeps its last position and scale.
            if (ExpeditionView.Active)
            {
                canvas.position = layers.GetMoveLayer(15).position;
                canvas.localScale = layers.GetLayer(15).localScale;
            }
        }
    }
}

/*
 * Shows one label per saved city under the context transform and wires each label's actions. It
 * subscribes in Awake to the controller's OnLoadData for the initial list and to the workshop's
 * OnAddCity for single additions; both go through SpawnLabel. A label can show its place on the
 * globe, open it in the city finder, or, after a yes in a confirmation popup, delete the city's
 * data and tiles and remove itself.
 */
using DecisionPopup;
using Earth;
using Language;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using UnityEngine;
using Zenject;
using static MapSelector.DownloadedCitiesController;

namespace MapSelector
{
    public class DownloadedCitiesPanel : MonoBehaviour
    {
        [SerializeField] private SuggestedLabel labelPrefab;
        [SerializeField] private Transform context;
        [SerializeField] private FreeGamePanel freeGamePanel;

        [Inject] private DownloadedCitiesController _downloadedCitiesController;

        [Inject] private DecisionPopupController _popup;

        private void Awake()
        {
            _downloadedCitiesController.OnLoadData += OnLoadData;
            _downloadedCitiesController.Workshop.OnAddCity += OnAddCity;
        }

        private void OnAddCity(SugestedMapContainer.EarthlyPlace city)
        {
            SpawnLabel(city);
        }

        private void OnLoadData(DownloadedCitiesData data)
        {
            foreach (var coordinates in data.cities)
            {
                SpawnLabel(coordinates);
            }
        }

        private void SpawnLabel(SugestedMapContainer.EarthlyPlace place)
        {
            var label = Instantiate(labelPrefab, context);
            // New labels go to the top, so later cities appear above earlier ones.
            label.transform.SetAsFirstSibling();

            // The stored tile indices are read as a zoom-15 tile and converted through TMS and
            // Mercator meters to latitude and longitude, computed once and captured by the
            // callbacks below.
            var latLon = MercatorGrid.MetersToLatLon(MercatorGrid.TmsToMeters(
                MercatorGrid.ConvertToTileMapSystemCoordinate(new GoogleGeoTileCoordinate(place.tx,
                    place.ty,
                    15))));

            label.Init(
                place.translationKey,
                place.name,
                pointer =>
                {
                    EarthManager.ShowPlace((float)latLon.Latitude, (float)latLon.Longitude, place.name);
                },
                pointer =>
                {
                    // Opens the tile at zoom 15, then resets custom zoom and blocks further
                    // zooming on the earth view.
                    const int zoom = 15;
                    freeGamePanel.CityFinderView.LoadPlace(new GoogleGeoTileCoordinate(place.tx, place.ty, zoom), false, zoom);
                    EarthManager.Instance.RestartCustomZoom();
                    EarthManager.Instance.BlockZoom = true;
                },
                null,
                pointer =>
                {
                    _popup.Show(
                        LEManager.Get("Code.popup.deleteMap"),
                        new PopupButtonSettings(
                            "Code.popup_yes",
                            () =>
                            {
                                // Data and tile files are deleted before the label is destroyed;
                                // the no button carries no action.
                                _downloadedCitiesController.DeleteCity(place);
                                Destroy(label.gameObject);
                            }),
                        new PopupButtonSettings(
                            "Code.popup_no", null));
                },
                latLon.Latitude,
                latLon.Longitude,
                place.isEdited,
                place.isWorkshopItem
                );
        }
    }
}

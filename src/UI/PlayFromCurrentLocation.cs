/*
 * After downloaded-city data loads, looks up the player's approximate location by IP and, when it
 * matches no downloaded city and the server answers, offers to start the city search there. The
 * chain runs through callbacks: OnLoadCitiesData requests the lookup, OnLookUpFound converts
 * latitude and longitude to a tile at zoom 15 and queries the city data, and CheckFirstPlay
 * derives a start zoom from the lookup radius and shows a yes, no or never popup. The permission
 * flag is checked both before the lookup and before the popup, and choosing never stores a
 * PlayerPrefs key that stops the chain at its first step on later runs.
 */
using System;
using DecisionPopup;
using Gameplay;
using Language;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Geography.Units;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.Utils.Async;
using UITools;
using JutsuGamesConfig.Runtime;
using MapEssentials;
using MapSelector;
using MapTiler;
using UI.EscMenu;
using UnityEngine;
using Zenject;

namespace UI
{
    public class PlayFromCurrentLocation : MonoBehaviour
    {
        #region Exposed in inspector fields

        [SerializeField] private CityFinderView cityFinderView;
        [Inject] private DecisionPopupController _popupController;
        [Inject] private MenuCanvas _menuCanvas;
        [Inject] private ServerConnection _serverConnection;
        [Inject] private DownloadedCitiesController _downloadedCities;

        #endregion

        #region Private fields

        private UnityCancellationTokenSource _unityCancellationTokenSource;
        private IPLookUpDownloader _ipLookUpDownloader;
        private IPLookUpDownloader.LookUp _lookUp;
        private GoogleGeoTileCoordinate _coordinate;
        private int _startZoom;
        private DownloadedCitiesController.DownloadedCitiesData _cities;

        #endregion

        #region Constants

        public const string LocationPermissionTranslationKey = "Code.permissionToDownloadLocation_popup";
        private const string NeverTranslationKey = "StaticTranslate.Never";
        public const string BlockLocationPermissionKey = "BlockLocationPermission";
        private const string PopupYesTranslationKey = "Code.popup_yes";
        private const string PopupNoTranslationKey = "Code.popup_no";
        private const string CitySearchLogPrefix = "City Search - ";
        private const int MaxStaticZoom = 15;

        #endregion

        #region MonoBehaviour callbacks

        private void Awake()
        {
            _unityCancellationTokenSource = new UnityCancellationTokenSource();
            RequestsDispatcher requestsDispatcher =
                new RequestsDispatcher(Configs.GetConfig<MapConfig>().serversConfig);
            _ipLookUpDownloader = new IPLookUpDownloader(requestsDispatcher);
            _ipLookUpDownloader.OnLookUpFound += OnLookUpFound;
            // The cities subscription, which starts the whole chain, is skipped when
            // SplashScreenInitializer.SkipToGameplay is set.
            if (!SplashScreenInitializer.SkipToGameplay)
            {
                _downloadedCities.OnLoadData += OnLoadCitiesData;
            }
        }

        private async void OnLoadCitiesData(DownloadedCitiesController.DownloadedCitiesData data)
        {
            if (!IsPermissionToGetLocation())
            {
                return;
            }

            // Stored for OnLookUpFound, which receives the result through the downloader's event
            // rather than from this await.
            _cities = data;
            await _ipLookUpDownloader.GetLookUpAsync(_unityCancellationTokenSource);
        }

        private void OnLookUpFound(IPLookUpDownloader.LookUp lookUp)
        {
            _lookUp = lookUp;
            _coordinate = LatLonToCoords(_lookUp.latitude, _lookUp.longitude);
            var city = _cities.GetCity(_coordinate.Tx, _coordinate.Ty);
            // An empty default result means no downloaded city covers this tile; only then does
            // the flow continue to the server check.
            if (city.Equals(default(SugestedMapContainer.EarthlyPlace)))
            {
                _serverConnection.PingServer(CheckFirstPlay);
            }
        }
        
        private void CheckFirstPlay(bool serverReachable)
        {
            if (!serverReachable || !IsPermissionToGetLocation())
            {
                return;
            }

            _startZoom = RadiusToZoom(_lookUp.radius);
        
            _popupController.Show(LEManager.Get(LocationPermissionTranslationKey), new PopupButtonSettings[]
            {
                new PopupButtonSettings(PopupYesTranslationKey, OnConfirmPopup),
                new PopupButtonSettings(PopupNoTranslationKey, OnRejectPopup),
                new PopupButtonSettings(NeverTranslationKey, OnRejectPermanently)
            }, LocationPermissionTranslationKey);

        }

        #endregion

        #region Methods

        /// <summary>
        /// Projects to Web Mercator meters, takes the tile containing that point at MaxStaticZoom
        /// and converts it to Google tile indices, which serve both the city query and LoadPlace.
        /// </summary>
        private GoogleGeoTileCoordinate LatLonToCoords(double lat, double lon)
        {
            MercatorGrid mercator = new MercatorGrid(1);
            GeoMetersCoordinates metersCoordinates = MercatorGrid.LatLonToMeters(
                new GeoCoordinate(new Longitude(lon),
                    new Latitude(lat)));
            return MercatorGrid.ConvertToGoogleTileCoordinate(mercator.MetersToTile(metersCoordinates, MaxStaticZoom));
        }

        /// <summary>
        /// Maps the lookup radius, clamped to 1 to 10, to a zoom at most 5 levels below
        /// MaxStaticZoom, using the tile size at a fixed reference tile. Example: if that size
        /// divided by 1000 were 1, radius 10 gives 20, log base 7.5 of 20 is about 1.49, plus 1
        /// truncates to 2, so zoom 13; radius 1 gives 2, about 0.34 plus 1 truncates to 1, so zoom
        /// 14.
        /// </summary>
        private int RadiusToZoom(int radius)
        {
            radius = Mathf.Clamp(radius, 1, 10);
            Vector2Int croftonCoord = Commands.MenuConsoleCommandsHandler.CroftonCoordinates;
            IPositionMapper positionMapper = WebMercatorMapper.Create(new GoogleTile(croftonCoord.x, croftonCoord.y, MaxStaticZoom));
            float zoom0Meters =  positionMapper.GetUnityTileSize(new TmsGeoTileCoordinate(croftonCoord.x, croftonCoord.y, MaxStaticZoom));
            zoom0Meters /= 1000;
            var posibleMeters = radius / zoom0Meters * 2;
            float oneZoomLevelMeters = 7.5f;
            int levels = Mathf.Min((int)(Math.Log(posibleMeters, oneZoomLevelMeters) + 1), 5);
            return MaxStaticZoom - levels;
        }

        /// <summary>
        /// Declining once stores nothing, so the offer can appear again on a later run.
        /// </summary>
        private void OnRejectPopup()
        {

        }

        private void OnConfirmPopup()
        {
            LogPrinter.PrintLog("Show tiles based on player location", CitySearchLogPrefix);

            cityFinderView.LoadPlace(_coordinate, false, _startZoom);
            _menuCanvas.ShowCitySearch();
        }

        private void OnRejectPermanently()
        {
            // Any stored value blocks future offers, because IsPermissionToGetLocation only checks
            // that the key exists.
            PlayerPrefs.SetInt(BlockLocationPermissionKey, 1);
        }

        private bool IsPermissionToGetLocation()
        {
            return !PlayerPrefs.HasKey(BlockLocationPermissionKey);
        }

        #endregion
    }
}

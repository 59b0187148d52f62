/*
 * Fills a panel with one label per suggested map. Each map's zoom-15 tile is converted to latitude
 * and longitude; hovering shows the place on the globe, and clicking loads the tile into the city
 * finder and locks zoom. SuggestedLabel shows the name, coordinates, delete button and badges, and
 * keeps the name translated by subscribing to language changes until it is destroyed.
 */
using TMPro;
using UITools;
using MapOperator.Runtime.Geography.Tiles;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Earth;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Coordinates;
using Language;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Zenject;

public class SuggestedLabel : MonoBehaviour
{
    private const string UndefinedPlaceTranslationKey = "Code.tileSelector.Outskirts";
   
    /// <summary>
    /// Fetched in Awake, so Init must run after Awake, which Instantiate triggers for an active
    /// prefab.
    /// </summary>
    private EventTriggerComponent _trigger;
    [SerializeField] private TextMeshProUGUI name;
    [SerializeField] private TextMeshProUGUI latText;
    [SerializeField] private TextMeshProUGUI lonText;
    private string _translationKey;
    [SerializeField] private EventTriggerComponent deleteTrigger;
    [SerializeField] private Transform workshopImage;
    [SerializeField] private Transform editImage;
    
    private void Awake()
    {
        _trigger = GetComponent<EventTriggerComponent>();
    }

    public void Init(string translationKey, string cityName, Action<PointerEventData> onMouseEnter, Action<PointerEventData> onClick, Action<PointerEventData> onMouseExit, Action<PointerEventData> onDeleteClick, double lat, double lon, bool isEdited = false, bool isWorkshopItem = false)
    {
        _translationKey = translationKey;
        name.text = cityName;
        SetCoord(lat, lon);
        // Handlers are added, not replaced, so calling Init twice on one label fires each callback
        // twice.
        _trigger.OnPointerEnterAction += onMouseEnter;
        _trigger.OnPointerClickAction += onClick;
        _trigger.OnPointerExitAction += onMouseExit;
        // A null delete handler hides the delete button; the panel always passes null here.
        if (onDeleteClick != null)
        {
            deleteTrigger.OnPointerClickAction += onDeleteClick;
            deleteTrigger.gameObject.SetActive(true);
        }
        else
        {
            deleteTrigger.gameObject.SetActive(false);
        }


        // Names containing Outskirts take precedence over a translation key and are rebuilt from
        // the localized outskirts word plus the first number in the name.
        if (cityName.Contains("Outskirts"))
        {
            TranslateOutskirtsName();
            LEManager.OnLanguageChanged += TranslateOutskirtsName;
        }
        else if (string.IsNullOrEmpty(_translationKey) == false)
        {
            OnLanguageChanged();
            LEManager.OnLanguageChanged += OnLanguageChanged;
        }

        workshopImage.gameObject.SetActive(isWorkshopItem);
        editImage.gameObject.SetActive(isEdited);;
    }


    private void OnDestroy()
    {
        // Removing a handler that was never added does nothing, so the outskirts handler is always
        // removed. The translated outskirts name is checked here, so this branch runs only while
        // the current text still contains "Outskirts".
        LEManager.OnLanguageChanged -= TranslateOutskirtsName;
        if (name.text.Contains("Outskirts"))
        {
            LEManager.OnLanguageChanged -= TranslateOutskirtsName;
            return;
        }

        if (string.IsNullOrEmpty(_translationKey) == false)
        {
            LEManager.OnLanguageChanged -= OnLanguageChanged;
        }
    }
 
    private void TranslateOutskirtsName()
    {
        // Takes the first digit run, e.g. "Outskirts 12" gives 12; with no digits the result is
        // the localized word followed by a space.
        var number = Regex.Match(name.text, @"\d+").Value;
        name.text = $"{LEManager.Get(UndefinedPlaceTranslationKey)} {number}";
    }

    private void OnLanguageChanged()
    {
        name.text = LEManager.Get(_translationKey);
    }

    private void SetCoord(double lat, double lon)
    {
        // The decimal casts throw OverflowException for NaN or infinite inputs; finite latitudes
        // and longitudes fit.
        DmsLocation dms = Dms.Convert(new DecimalLocation {Latitude = (decimal)lat, Longitude = (decimal)lon});
        lonText.text = $"{dms.Latitude.ToString()} {dms.Longitude.ToString()}";
    }
}

public class SuggestedPanelController : MonoBehaviour
{
    [SerializeField] private SuggestedLabel labelPrefab;
    [SerializeField] private Transform context;
    [SerializeField] private SugestedMapContainer data;
    [SerializeField] private FreeGamePanel freeGamePanel;


    private void Start()
    {
        FillContext();
    }

    private void FillContext()
    {
        foreach (var place in data.mapsName)
        {
            SuggestedLabel label = Instantiate(labelPrefab, context);

            // Tile coordinates are treated as zoom 15 and converted to TMS, then to meters, then
            // to degrees; both callbacks capture the result.
            GeoCoordinate latlon = MercatorGrid.MetersToLatLon(MercatorGrid.TmsToMeters(
                MercatorGrid.ConvertToTileMapSystemCoordinate(
                    new GoogleGeoTileCoordinate(place.tx, place.ty, 15))));

            // Hover shows the place under its translated name, while place.name is used only as
            // the label text.
            label.Init(place.translationKey, place.name, pointer => { EarthManager.ShowPlace((float) latlon.Latitude, (float) latlon.Longitude, LEManager.Get(place.translationKey)); },
                pointer =>
                {
                    freeGamePanel.CityFinderView.LoadPlace(new GoogleGeoTileCoordinate(place.tx, place.ty, 15), true,
                        15);
                    // Restarts custom zoom, then blocks further zooming once the city finder has
                    // been asked to load the tile.
                    EarthManager.Instance.RestartCustomZoom();
                    EarthManager.Instance.BlockZoom = true;
                }, null, null, (double)latlon.Latitude, (double)latlon.Longitude);
        }
    }
}

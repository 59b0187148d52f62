/*
 * Finds cities for the caller, either by name or by map tile, and hands the results to caller
 * callbacks. Awake builds a CityFinder from the map config's server settings and two cache
 * settings. A tile lookup first pings the server and queries the finder only when the ping reports
 * a connection. Both lookups share one cancellation token source, which is created in Awake and
 * disposed in OnDestroy.
 */
using Gameplay;
using JutsuGamesConfig.Runtime;
using MapEssentials;
using MapOperator.Runtime.Configs.Parameters;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Geography.Tiles;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.TileSelector.CityFinder;
using MapOperator.Runtime.Utils.Async;
using UnityEngine;
using Zenject;

public class CitiesManager : MonoBehaviour
{
	private CityFinder _cityFinder;
	
	private CacheParameters _citySuggestionCacheParameters;
	private CacheParameters _citySuggestionCoordCacheParameters;
	
	private UnityCancellationTokenSource _unityCancellationTokenSource;
	
	[Inject] private ServerConnection _serverConnection;

	private void Awake()
	{
		MapConfig config = Configs.GetConfig<MapConfig>();
		RequestsDispatcher requestsDispatcher = new RequestsDispatcher(config.serversConfig);
		_citySuggestionCacheParameters = new CacheParameters(config.citySuggestionCacheConfig);
		_citySuggestionCoordCacheParameters = new CacheParameters(config.citySuggestionLatLonCacheConfig);
		_cityFinder = new CityFinder(requestsDispatcher, _citySuggestionCacheParameters, _citySuggestionCoordCacheParameters);
		
		_unityCancellationTokenSource = new UnityCancellationTokenSource();
	}

    private void OnDestroy()
    {
	    _unityCancellationTokenSource.Dispose();
    }

    /// <summary>
    /// Queries the finder with the current language's Id. The method is async void, so the caller
    /// gets no task and learns of the result only through the callback.
    /// </summary>
    public async void GetCity(string cityName, System.Action<CitySuggestion> onFindCity)
	{
		CitySuggestion[] citySuggestions = await _cityFinder.FindCityAsync(cityName, Language.LEManager.Instance._currentLaungage.Id, _unityCancellationTokenSource);

		// Only the first suggestion is passed on; an empty result passes the default value.
		onFindCity(citySuggestions.Length > 0 ? citySuggestions[0] : default);
	}

	public void GetCityDataAsync(GoogleGeoTileCoordinate tileCoord, System.Action<TileCitySuggestion[]> onFind)
	{
		_serverConnection.PingServer(delegate (bool connection) 
		{
            GetCityData(tileCoord, onFind, connection);
		});
	}

	async void GetCityData(GoogleGeoTileCoordinate tileCoord, System.Action<TileCitySuggestion[]> onFind, bool isInternetConnection)
	{
		// Without a connection, or before Awake has built the finder, the callback receives null
		// rather than an empty array.
		if(isInternetConnection && _cityFinder != null)
		{
			// The ping reply can arrive after OnDestroy has disposed the source; in that case
			// neither the lookup nor the callback runs.
			if(_unityCancellationTokenSource.IsDisposed)
			{
				return;
			}

			TileCitySuggestion[] tileCitySuggestions = await _cityFinder.FindCityAsync(new GoogleTile(tileCoord), _unityCancellationTokenSource.Token);
			onFind?.Invoke(tileCitySuggestions);
		}
		else
		{
			onFind?.Invoke(null);
		}
	}
}

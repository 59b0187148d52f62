/*
 * Sends analytics events as JSON POST requests to Amplitude's HTTP API. Init starts an IP lookup
 * to fill in the country and builds one shared event record inside one request payload. Each
 * SendEvent call overwrites that shared record's name and properties, then serializes the whole
 * payload to a string at once. That string is posted by a coroutine. If the GameObject is
 * inactive, the string is queued instead and sent on the next OnEnable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JutsuGamesConfig.Runtime;
using MapEssentials;
using MapOperator.Runtime.Providers.Downloaders;
using MapOperator.Runtime.Utils.Async;
using MapTiler;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Request body for the HTTP API; the field names are written as the JSON keys.
/// </summary>
class RequestData
{
    public string api_key;
    public List<EventRequestData> events;

    public RequestData(string apiKey)
    {
        api_key = apiKey;
        events = new List<EventRequestData>();
    }

    public void AddEventData(EventRequestData eventRequestData)
    {
        // EventRequestData does not override Equals, so this check skips only the same instance,
        // not an equal copy.
        if(!events.Contains(eventRequestData)) events.Add(eventRequestData);
    }
}

/// <summary>
/// Per-event fields read by Newtonsoft.Json during serialization; event_properties values may be
/// any JSON-serializable object.
/// </summary>
class EventRequestData
{
    public string                   device_id;
    public string                   device_type;
    public string                   platform;
    public string                   os_name;
    public string                   app_version;
    public string                   event_type;
    public Dictionary<string,object> event_properties;
    public string                   country;
    public string                   language;
}

public class AmplitudeAnalyticsHandler : MonoBehaviour
{
    RequestData      _requestData;
    EventRequestData _eventRequestData;

    const string API_KEY      = "YOUR_AMPLITUDE_API_KEY";
    const string API_ENDPOINT_EU = "https://api.eu.amplitude.com/2/httpapi";
    const string API_ENDPOINT    = "https://api2.amplitude.com/2/httpapi";
    /// <summary>
    /// UnityWebRequest.timeout is in seconds.
    /// </summary>
    const int    requestTimeout = 20;
    
    private bool _initialized;
    
    private void Awake()
    {
        Init();
    }

    private void OnEnable()
    {
        // Bodies queued while the object was inactive are flushed here in their original order,
        // then the queue is emptied.
        if (cachedRequests.Count <= 0) return;
        for (int i = 0; i < cachedRequests.Count; i++)
        {
            SendEventRequest(cachedRequests[i]);
        }
        
        cachedRequests.Clear();
    }

    public void Init()
    {
        // Makes repeated calls, such as Awake followed by an explicit Init, do nothing after the
        // first.
        if(_initialized) return;
        
        var cancellationTokenSource = new UnityCancellationTokenSource();
        var lookUpDownloader = new IPLookUpDownloader(new RequestsDispatcher(Configs.GetConfig<MapConfig>().serversConfig));
        lookUpDownloader.OnLookUpFound += OnLookUpFound;
        lookUpDownloader.GetLookUpAsync(cancellationTokenSource);
        
        IntializeAmplitude();
        _initialized = true;
    }

    void OnLookUpFound(IPLookUpDownloader.LookUp up)
    {
        // Only events serialized after the lookup completes carry the country; earlier ones keep
        // "Unknown".
        _eventRequestData.country = up.country;
    }
    
    private void IntializeAmplitude()
    {
        InitRequestData();
    }

    private void InitRequestData()
    {
        _requestData = new RequestData(API_KEY);

        // This single instance is reused for every event, so sends always mutate it rather than
        // creating new records.
        _eventRequestData = new EventRequestData
        {
            device_id = SystemInfo.deviceUniqueIdentifier,
            device_type = SystemInfo.deviceType.ToString(),
            platform = Application.platform.ToString(),
            os_name = SystemInfo.operatingSystemFamily.ToString(),
            app_version = Application.version,
            event_type = "DefaultEvent",
            event_properties = new Dictionary<string, object>(),
            language = LanguageGetter.GetDefaultLanguage(),
            country = "Unknown",
        };
        // The payload therefore always holds exactly one event, the shared record above.
        _requestData.AddEventData(_eventRequestData);
    }

    public void SendEvent(string eventName, Dictionary<string, object> properties)
    {
        
        // Safe to overwrite because the previous event was already turned into a string before its
        // request was queued or started.
        _eventRequestData.event_type = eventName;
        
        // Clearing prevents properties from a previous event leaking into this one.
        if (_eventRequestData.event_properties.Count > 0) _eventRequestData.event_properties.Clear();

        if (properties != null)
        {
            foreach (var property in properties)
            {
                // Dictionary.Add throws on a duplicate key, but the source dictionary cannot
                // contain duplicates, so this is reached only with unique keys.
                _eventRequestData.event_properties.Add(property.Key, property.Value);    
            }
        }
        
        string serializedData = GetSerializedData();
        SendEventRequest(serializedData);
    }
    
    public void SendEvent(string eventName)
    {
        
        _eventRequestData.event_type = eventName;
        
        if (_eventRequestData.event_properties.Count > 0) _eventRequestData.event_properties.Clear();

        string serializedData = GetSerializedData();
        SendEventRequest(serializedData);
    }

    private string GetSerializedData()
    {
        return JsonConvert.SerializeObject(_requestData, Formatting.Indented);
    }

    private List<string> cachedRequests = new List<string>();

    void SendEventRequest(string body)
    {
        // Unity cannot start a coroutine on an inactive GameObject, so the already-serialized body
        // is kept for OnEnable.
        if (!gameObject.activeInHierarchy)
        {
            cachedRequests.Add(body);
            return;
        }
        
        StartCoroutine(PostRequest(body));
    }

    IEnumerator PostRequest(string body)
    {
        var _request = new UnityWebRequest
        {
            url = API_ENDPOINT,
            method = UnityWebRequest.kHttpVerbPOST
        };

        _request.SetRequestHeader("Accept", "*/*");
        _request.SetRequestHeader("Content-Type", "application/json");

        _request.timeout = requestTimeout;

        _request.downloadHandler = new DownloadHandlerBuffer();
        _request.uploadHandler   = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body));
        // Failed requests are disposed without a retry, so their events are dropped.
        yield return _request.SendWebRequest();
        switch (_request.result)
        {
            case UnityWebRequest.Result.Success:
                if (_request.isDone) _request.Dispose();
                break;
            case UnityWebRequest.Result.InProgress:
                break;
            case UnityWebRequest.Result.ConnectionError:
            case UnityWebRequest.Result.ProtocolError:
            case UnityWebRequest.Result.DataProcessingError:
            default:
                _request.Dispose();
                break;
        }
    }
}

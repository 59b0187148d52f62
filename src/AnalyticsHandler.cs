/*
 * Sends game analytics to Unity Analytics and, when asked per call, to an Amplitude handler, and
 * manages the player's data collection consent. Zenject injection runs Init, which records the
 * singleton, initializes Amplitude and starts Unity Services asynchronously; until that finishes,
 * events skip Unity Analytics. Consent is kept in PlayerPrefs under OptInKey and read during
 * startup to decide whether to start collection, ask the player, or consent automatically. The
 * Send overloads funnel into one method that checks editor mode and each backend's flag, then logs
 * the event and its parameters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Gameplay;
using Settings;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

public class AnalyticsHandler: MonoBehaviour
{
    [SerializeField]
    private AmplitudeAnalyticsHandler _amplitudeAnalytics;
    

    //Param
    [SerializeField]
    private bool useUnityAnalytics = true;
    [SerializeField]
    private bool useAmplitudeAnalytics = true;
    
    /// <summary>
    /// Set by Init and otherwise found lazily by Instance, so an Instance access before injection
    /// scans the scene for the component.
    /// </summary>
    private static AnalyticsHandler _instance;
    
    /// <summary>
    /// One dictionary reused by the label Send overloads: it is cleared and refilled on each call,
    /// so a receiver must not keep the passed dictionary across calls.
    /// </summary>
    private readonly Dictionary<string, object> _unityEventParameters = new Dictionary<string, object>();
    public const string    OptInKey = "consent_OptIn";
    private bool _unityAnalyticsInitialized;
    private StringBuilder _stringBuilder;
    public bool ShowOptInRequired { get; private set; }


    #region Properties
    /// <summary>
    /// Blocks every Send in the Unity editor, so nothing reaches either backend or the log while
    /// playing there.
    /// </summary>
    private bool CanSendData
    {
        get
        {
            return !Application.isEditor;
        }
    }
    
    private bool CanSendUAData
    {
        get
        {
            return _unityAnalyticsInitialized && useUnityAnalytics;
        }
    }

    private bool CanSendAAData
    {
        get
        {
            return _amplitudeAnalytics != null && useAmplitudeAnalytics;
        }
    }
    
    public static AnalyticsHandler Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<AnalyticsHandler>();
            }

            return _instance;
        }
    }
    #endregion

    #region Init
    
    /// <summary>
    /// Zenject calls this method when the object is injected, which runs Init.
    /// </summary>
    [Inject]
    private void Inject()
    {
        Init();
    }
    private void Init()
    {
        _instance = this;
        
        if (_amplitudeAnalytics != null) _amplitudeAnalytics.Init();
        
        InitUnityAnalytics();

        _stringBuilder = new StringBuilder();
    }

    private async void InitUnityAnalytics()
    {
        await LoadUnityAnalytics();
    }
    
    private async Task LoadUnityAnalytics()
    {
        try
        {
            await UnityServices.InitializeAsync();

            _unityAnalyticsInitialized = true;

            // A saved choice wins: true starts collection, false leaves it off. With nothing
            // saved, a default language containing "zh" sets ShowOptInRequired so the player has
            // to be asked, and any other language consents at once, which also saves true.
            var optInSaved = PlayerPrefs.HasKey(OptInKey);
            if (optInSaved)
            {
                var value = PlayerPrefsExtension.GetBool(OptInKey); 
                if (value)
                {
                    StartDataCollection();
                }
            }
            else
            {
                if (LanguageGetter.GetDefaultLanguage().Contains("zh"))
                {
                    ShowOptInRequired = true;
                }
                else
                {
                    ProvideOptInConsent(true);
                }
            }
            
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            throw;
        }
    }

    /// <summary>
    /// Stores the choice in GameSettings first. A true choice saves the key only through
    /// AcceptOptIn, which does nothing before Unity Services are ready; a false choice saves false
    /// right away but, unlike DeclineOptIn, does not stop collection already running.
    /// </summary>
    public void ProvideOptInConsent(bool consent)
    {
        GameSettings.Instance.AnalyticsConsent = consent;
        if (consent)
        {
            AcceptOptIn();
        }
        else
        {
            PlayerPrefsExtension.SetBool(OptInKey, false);
        }
    }
    
    private void StartDataCollection()
    {
        AnalyticsService.Instance.StartDataCollection();
    }

    public void AcceptOptIn()
    {
        if (!_unityAnalyticsInitialized)
        {
            return;
        }

        StartDataCollection();
        PlayerPrefsExtension.SetBool(OptInKey, true);
    }

    /// <summary>
    /// Acts only when the stored choice is true and Unity Services are ready; then it stops
    /// collection and saves false.
    /// </summary>
    public void DeclineOptIn()
    {
        var opt = PlayerPrefsExtension.GetBool(OptInKey);
        
        if (!opt)
        {
            return;
        }

        if (!_unityAnalyticsInitialized)
        {
            return; 
        }
        
        AnalyticsService.Instance.StopDataCollection();
        PlayerPrefsExtension.SetBool(OptInKey, false);
    }

    #endregion

    #region Send Event


    /// <summary>
    /// Unity Analytics gets every event once initialized and enabled; Amplitude only when
    /// sendAmplitude is true, which the label overloads never pass. parameters may be null, which
    /// PrintLog handles.
    /// </summary>
    public void Send(string eventName, Dictionary<string, object> parameters = null, bool sendAmplitude = false)
    {
        if (!CanSendData)
        {
            return;
        }
        
        if (CanSendUAData)
        {
            AnalyticsService.Instance.CustomData(eventName, parameters); 
        }
        
        if (CanSendAAData & sendAmplitude)
        {
            _amplitudeAnalytics.SendEvent(eventName, parameters);
        }

        PrintLog(eventName, parameters);
    }
    
    public void Send(string eventName, string labelName)
    {
        if (!CanSendData)
        {
            return;
        }
        
        if (_unityEventParameters.Count > 0)
        {
            _unityEventParameters.Clear();
        }
        _unityEventParameters.Add("label", labelName);
        
        Send(eventName, _unityEventParameters, false);
    }
    
    public void Send(string eventID, string labelName, object value)
    {
        if (!CanSendData)
        {
            return;
        }

        if (_unityEventParameters.Count > 0)
        {
            _unityEventParameters.Clear();
        }

        // Only int and float values add a key, as "intValue" or "floatValue"; any other type, or
        // null, sends the label alone.
        switch (value)
        {
            case int intValue:
                _unityEventParameters.Add("intValue", intValue);
                break;
            case float floatValue :
                _unityEventParameters.Add("floatValue", floatValue);
                break;
        }

        _unityEventParameters.Add("label", labelName);
        

        Send(eventID, _unityEventParameters);
    }
    
    /// <summary>
    /// Builds "Key: k Value: v / " per pair into the shared builder; a null or empty dictionary
    /// falls back to the no-parameters message.
    /// </summary>
    private void PrintLog(string eventName, Dictionary<string, object> parameters)
    {
        if (_stringBuilder.Length > 0)
        {
            _stringBuilder.Clear();
        }

        if (parameters != null)
        {
            foreach (var keyValuePair in parameters)
            {
                _stringBuilder.Append($"Key: {keyValuePair.Key} Value: {keyValuePair.Value} / " );
            }
        }

        if (_stringBuilder.Length > 0)
        {
            LogPrinter.PrintLog($"Sending analytics event: {eventName} with parameters: {_stringBuilder}");
        }
        else
        {
            LogPrinter.PrintLog("Sending analytics event: " + eventName +  " with no parameters");
        }
        
    }
    
    #endregion
    
}

/// <summary>
/// Holds the string constants used as analytics event names and parameter keys, so every caller
/// passes the same spellings to AnalyticsHandler.Send and its parameter dictionaries. The event
/// names each equal their own identifier text, while the parameter keys are camelCase or mixed
/// strings that often differ from the constant name. Because these are const fields, C# copies
/// their values into each compiled caller, so a changed value only reaches code that is rebuilt.
/// Changing any value also changes the name the analytics backends receive, which splits one event
/// or key into two series.
/// </summary>
public class AnalyticsConsts
{
    /// <summary>
    /// Event names: each value is the identifier spelled as a string, so renaming the identifier
    /// alone keeps the sent name, while editing the value changes it.
    /// </summary>
    public const string RESOURCE_STATE         = "RESOURCE_STATE";
    public const string WORKERS_COUNT          = "WORKERS_COUNT";
    public const string SQUAD_COUNT            = "SQUAD_COUNT";
    public const string SQUAD_CREATED          = "SQUAD_CREATED";
    public const string SQUAD_DIES             = "SQUAD_DIES";
    public const string SQUAD_GETS_IN          = "SQUAD_GETS_IN";
    public const string INF_SPAWNED            = "INF_SPAWNED";
    public const string INF_KILLED             = "INF_KILLED";
    public const string IMMIGRANTS_COUNT       = "IMMIGRANTS_COUNT";
    public const string BANDITS_COUNT          = "BANDITS_COUNT";
    public const string EVENT_STARTED          = "EVENT_STARTED";
    public const string EVENT_ENDED            = "EVENT_ENDED";
    public const string MISSION_STARTED        = "MISSION_STARTED";
    public const string MISSION_SUCCESS        = "MISSION_SUCCESS";
    public const string MISSION_FAILED         = "MISSION_FAILED";
    public const string TRANSMISSION_STARTED   = "TRANSMISSION_STARTED";
    public const string DIALOG_OPTION_CHOSEN   = "DIALOG_OPTION_CHOSEN";
    public const string MAP_QUERY              = "MAP_QUERY";
    public const string MAP_CHOSEN             = "MAP_CHOSEN";
    public const string MAP_STARTED            = "MAP_STARTED";
    public const string MAP_ERROR              = "MAP_ERROR";
    public const string MAP_ISSUE              = "MAP_ISSUE";
    public const string MAP_DOWNLOAD           = "MAP_DOWNLOAD";
    public const string FOLLOW_SKIP            = "FOLLOW_SKIP";
    public const string FOLLOW_OK              = "FOLLOW_OK";
    public const string FPS_DAILY_AVERAGE      = "FPS_DAILY_AVERAGE";
    public const string BUILD_COMPLETE         = "BUILD_COMPLETE";
    public const string RESEARCH_COMPLETE      = "RESEARCH_COMPLETE";
    public const string GAME_FAILED            = "GAME_FAILED";
    public const string SEND_FEEDBACK_CLICKED  = "SEND_FEEDBACK_CLICKED";
    public const string AUTO_SET_QUALITY_LVL   = "AUTO_SET_QUALITY_LVL";
    public const string HIGHEST_FPS_ON_SPLASH   = "HIGHEST_FPS_ON_SPLASH";
    public const string VISUAL_QUALITY_SETTING   = "VISUAL_QUALITY_SETTING";
    public const string VISUAL_RESOLUTION_SETTING   = "VISUAL_RESOLUTION_SETTING";
    public const string VISUAL_SHADOW_SETTING  = "VISUAL_SHADOW_SETTING";
    public const string AUDIO_SETTING          = "AUDIO_SETTING";
    public const string GRASS_LEVEL            = "GRASS_LEVEL";
    public const string MENU_ACTION            = "MENU_ACTION";
    public const string WEATHER_DAILY          = "WEATHER_DAILY";
    public const string ACHIV_CITY_COMPLETE    = "ACHIV_CITY_COMPLETE";
    
    /// <summary>
    /// Parameter keys start here; the value, not the constant name, is what lands in the event
    /// payload, e.g. param_PLACE sends "placeName" and param_ID sends "objectID".
    /// </summary>
    public const string param_PLACE                         = "placeName";
    public const string param_CITYNAME                      = "cityName";
    public const string param_CATEGORY                      = "category";
    /// <summary>
    /// "label" is the same key that both AnalyticsHandler.Send(string, string) and Send(string,
    /// string, object) write as a literal, so a payload built with this constant lines up with
    /// those overloads.
    /// </summary>
    public const string param_LABEL                         = "label";
    public const string param_ERROR                         = "error";
    public const string param_ACTION                        = "action";
    public const string param_ID                            = "objectID";
    /// <summary>
    /// "intValue" also matches the literal key the three-argument Send writes for an int value;
    /// there is no constant here for the "floatValue" key that Send writes for a float.
    /// </summary>
    public const string param_VALUE_INT                     = "intValue";
    public const string param_TIME                          = "time";
    public const string param_RESPONSE_CODE                 = "responseCode";
    public const string param_DOWNLOAD_TOTAL                = "downloadedCount";
    public const string param_LOAD_CACHE                    = "loadedCacheCount";
    public const string param_WEATHER_TEMP_DAY              = "temperatureDay";
    public const string param_WEATHER_TEMP_NIGHT            = "temperatureNight";
    public const string param_WEATHER_PRECIPITATIONS        = "precipitations";
    public const string param_DIFF_HORDES                   = "difficulty_hordes";
    public const string param_DIFF_PEOPLE                   = "difficulty_peopleMultiplier";
    public const string param_DIFF_RES                      = "difficulty_res";
    public const string param_GAMEPLAY_DAY                  = "gameplayDay";
    public const string param_GAMEPLAY_EVENT_ID             = "gameplayEventID";
    public const string param_DIALOGUE_OPT_ID               = "gameplayOptionID";
    public const string param_TRANSMISSION_ID               = "transmissionID";
    public const string param_MISSION_ID                    = "missionID";
    public const string param_RESEARCH_ID                   = "researchID";
    public const string param_RESOURCE_ID                   = "resourceID";
    public const string param_RESOURCE_AMOUNT               = "resourceAmount";
    public const string param_GROUPS_COUNT                  = "groupsCount";
    public const string param_CITIZENS_AMOUNT               = "citizensCount";
    public const string param_WORKERS_AMOUNT                = "workersCount";
    /// <summary>
    /// This value and param_SQUAD_MEMBERS_AMOUNT below are the same string, so putting both into
    /// one dictionary with Add throws on the duplicate key; only one of them can appear per
    /// payload.
    /// </summary>
    public const string param_SQUADS_MEMBERS_AMOUNT         = "squadMembersCount";
    public const string param_SQUADS_AMOUNT                 = "squadsCount";
    public const string param_SQUAD_MEMBERS_AMOUNT          = "squadMembersCount";
    public const string param_INFECTED_AMOUNT               = "infectedAmount";
    public const string param_INFECTED_AMOUNT_DAY           = "infectedAmountDay";
    public const string param_BLD_NAME                      = "buildingName";
    public const string param_BLD_SURFACE                   = "buildingSurface";
    public const string param_BLDS_ADAPTED_AMOUNT           = "adaptedBuildings";
    /// <summary>
    /// The x and y keys include "15" in the sent string and the z key does not, so all three must
    /// be looked up by their exact values.
    /// </summary>
    public const string param_TILE15_X                      = "tile15_x";
    public const string param_TILE15_Y                      = "tile15_y";
    public const string param_TILE_Z                        = "tile_z";
    public const string param_COUNTRY                       = "country";
    public const string param_BLD_NO                        = "buildingsNO";
    public const string param_WATER_PERC                    = "waterPercentage";
    public const string param_ISSUE_MISSING_BLD             = "mapMissingBuildings";
    public const string param_ISSUE_WRONG_BLD               = "mapWrongBuildings";
    public const string param_ISSUE_MISSING_DETAILS         = "mapMissingDetails";
    public const string param_ISSUE_IMPASABLE_AREAS         = "mapImpassableAreas";
    public const string param_ISSUE_OTHER                   = "mapIssueOther";
    public const string param_SETTINGS_GRAPHICS_AUTO        = "settingsGraphicsAutoSet";
    public const string param_SETTINGS_GRAPHICS_QUALITY     = "settingsGraphicsQuality";
    /// <summary>
    /// Graphics settings come as pairs of keys, quality with its level value and shadows with its
    /// level value; the level strings start with "settings" but do not follow the constant names
    /// word for word.
    /// </summary>
    public const string param_SETTINGS_GRAPHICS_QUALITY_LEVEL = "settingsQualityLevelValue";
    public const string param_SETTINGS_GRAPHICS_SHADOWS = "settingsGraphicsShadows";
    public const string param_SETTINGS_GRAPHICS_SHADOWS_LEVEL = "settingsQualityShadowsLevelValue";
    public const string param_SETTINGS_GRAPHICS_SCREEN_WIDTH     = "screenWidth";
    public const string param_SETTINGS_GRAPHICS_SCREEN_HEIGHT    = "screenHeight";
    public const string param_SETTINGS_GRASS_LEVEL         = "settingsGrassLevelValue";
    /// <summary>
    /// Sent as "SplashHighestFps", with a capital first letter unlike the other keys, so receivers
    /// must match the case.
    /// </summary>
    public const string param_FPS_HIGHEST                  = "SplashHighestFps";
    /// <summary>
    /// Keys also cover run setup: tutorial and story event switches, save or load, and the server
    /// type, each read by receivers under these exact strings.
    /// </summary>
    public const string param_EVENTS_TUTORIAL_ENABLED      = "tutorialEvents";
    public const string param_EVENTS_STORY_ENABLED        = "storyEvents";
    public const string param_SAVE_LOAD                    = "saveLoad";
    public const string param_SERVER_TYPE                  = "serverType";
}

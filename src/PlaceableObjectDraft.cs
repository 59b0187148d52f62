/*
 * Holds the editable definition of one kind of placeable object as a ScriptableObject asset. It
 * covers costs, timings, worker limits, sprites, size, and the flags and settings of each optional
 * module, all read through expression-bodied accessors. Storage, living and worker counts come
 * from per-hundred rates scaled by a building's volume and a partial value. MyInit caches the
 * localized name and description in non-serialized fields and refreshes them on each language
 * change; MyTerminate ends that subscription. WriteToJson dumps every loaded draft to a file per
 * id and then calls ReadFromJson, which copies values from the import folder's JSON files onto
 * loaded drafts with matching ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data.Resorces;
using Gameplay.Buildings;
using Gameplay.Units.Equipment;
using JetBrains.Annotations;
using Language;
using ScriptableObjectScripts.UI;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Serialization;


/// <summary>
/// Assets of this type are created from the editor's asset menu. The Odin base class serializes the
/// dictionary fields below, which Unity's own serializer does not handle.
/// </summary>
[CreateAssetMenu(fileName = "PlaceableObjectDraft", menuName = "SELROZO/PlaceableObjectDraft")]
public class PlaceableObjectDraft : SerializedScriptableObject
{
    #region Getters

    /// <summary>
    /// Not saved with the asset. GetTranslationString fills it from the key built by GetNameKey; on
    /// a fresh instance it stays null until MyInit has run.
    /// </summary>
    [NonSerialized]  public string translationName;
    /// <summary>
    /// Follows the same lifecycle as translationName, but holds the text for the key from
    /// GetDescriptionKey.
    /// </summary>
    [NonSerialized] public string translationDescription;
    [SerializeField] public PlaceableObjectType placeableObjectType;
    /// <summary>
    /// ReadFromJson matches JSON files to loaded drafts by this value, WriteToJson names each dump
    /// file after it, and both localization keys are built from it.
    /// </summary>
    [SerializeField] public string id;
    [SerializeField] public GameObject prefabBuilding;
    [SerializeField] public bool addEmblem;
    /// <summary>
    /// Plain float with no range check here, so a value set from JSON is taken as it is.
    /// </summary>
    [SerializeField] public float soldierHitProbability = 0.2f;

    [UsedImplicitly]
    [SerializeField] public Dictionary<ResourceData, float> ConstructionCosts = new Dictionary<ResourceData, float>();

    [FormerlySerializedAs("timeToBuildGameSeconds")]
    [SerializeField] public float buildingTimeGTS = 3600;
    [SerializeField] public float maxBuildingWorkers = 5;

    [UsedImplicitly] [SerializeField]
    public Dictionary<ResourceData, float> DeadaptationProfit = new Dictionary<ResourceData, float>();

    [SerializeField] public float deadaptationTimeGTS = 100;
    /// <summary>
    /// Fractional default; stored as a float like the other worker limits except
    /// maxDeconstructionWorkers, which is an int.
    /// </summary>
    [SerializeField] public float maxDeadaptationWorkers = 0.1f;

    [UsedImplicitly]
    [SerializeField] public Dictionary<ResourceData, float> RepairCosts = new Dictionary<ResourceData, float>();

    [SerializeField] public float repairTimeGTS = 60 * 60;
    [SerializeField] public float maxRepairWorkers = 5;

    [SerializeField] public float deconstructTimeGTS = 60 * 60;
    [SerializeField] public int maxDeconstructionWorkers = 5;

    /// <summary>
    /// FormerlySerializedAs keeps sprites assigned under the earlier field name.
    /// </summary>
    [FormerlySerializedAs("poiSprit")] [SerializeField]
    public Sprite poiSprite;

    [SerializeField] public Sprite conceptSprite;

    [SerializeField] public bool showStructuralIntegrity;
    [SerializeField] public float hpForStructure = 100;
    /// <summary>
    /// Exposed as HpPerHundredCubicMeters. This class only returns it, so any scaling by volume is
    /// done by callers.
    /// </summary>
    [SerializeField] public float _hpForAdaptedPer100M3 = 50;
    [SerializeField] public bool showNextPreviousButtons;
    [SerializeField] public string nextBtnTooltipId;
    [SerializeField] public string prevBtnTooltipId;
    [SerializeField] public float height = 1;
    [SerializeField] public float surface = 100;
    [SerializeField] public bool hideSurfaceLabel;
    /// <summary>
    /// Private unlike its neighbours. ReadFromJson and WriteToJson still reach it because they are
    /// members of this class.
    /// </summary>
    [SerializeField] private bool hideHeightLabel;
    [SerializeField] public bool hasSearchModule;
    [SerializeField] public bool hasWorkersModule;
    /// <summary>
    /// Range only limits the inspector slider; ReadFromJson can assign any value.
    /// ProductionsData.GetMaxWorkers reads it as a per-100 rate for buildings and as a flat count
    /// for other structures.
    /// </summary>
    [SerializeField] [Range(0, 10)] public float maxWorkers;
    [SerializeField] public Employment _employment;

    [SerializeField] public bool hasStorageModule;
    /// <summary>
    /// GetCapacity(volume, partialData) uses this as a per-hundred rate. The parameterless overload
    /// returns it truncated to an int.
    /// </summary>
    [SerializeField] public float resourcesCapacity;

    [SerializeField] public bool isStockroom;

    [SerializeField] public bool hasLivingQuartersModule;
    /// <summary>
    /// GetLivingCapacity scales this in the same way GetCapacity scales resourcesCapacity.
    /// </summary>
    [SerializeField] public float livingCapacity;
    [SerializeField] public int housePriority = 0;
    [SerializeField] public bool hasProductionModule;

    [SerializeField] public ProductionsData productionsData;

    [SerializeField] public bool hasSquadCreationModule;
    [SerializeField] public float maximumSquadsAmountPer100M;

    [SerializeField] public bool hasDefenceModule;

    [SerializeField] public DefenseData defenceData;

    [SerializeField] public bool hasResearchModule;

    [SerializeField] public bool hasWorkersTreatmentModule;
    [SerializeField] public float _healingPerDoctorPerHour;

    [SerializeField] public bool hasSoldiersTreatmentModule;
    [SerializeField] public int _bedsPerPhysician;
    [SerializeField] public float _bedHealingSpeed;
    [SerializeField] public bool hasWeatherModule;
    /// <summary>
    /// Range limits only the inspector slider; the default is 1.
    /// </summary>
    [SerializeField, Range(0,100)] public float _meteorologistEfficiencyPerGTS = 1;

    [FormerlySerializedAs("isAdaptable")] [SerializeField]
    public bool isInteractable = true;

    /// <summary>
    /// Public and without attributes, so Unity serializes it anyway. Neither JSON method reads or
    /// writes it.
    /// </summary>
    public bool IsTargetable = true;

    [SerializeField] public bool _isHq;
    [SerializeField] public bool showTextInProduction = false;
    public PlaceableObjectType PlaceableObjectType => placeableObjectType;
    public string Id => id;
    public GameObject Prefab => prefabBuilding;
    public bool AddEmblem => addEmblem;
    public float SoldierHitProbability => soldierHitProbability;

    public float BuildingTimeGts => buildingTimeGTS;
    public float MaxBuildingWorkers => maxBuildingWorkers;

    public float DeadaptationTimeGTS => deadaptationTimeGTS;
    public float MaxDeadaptationWorkers => maxDeadaptationWorkers;

    public float RepairTimeGTS => repairTimeGTS;
    public float MaxRepairWorkers => maxRepairWorkers;

    public float DeconstructTimeGTS => deconstructTimeGTS;
    public int MaxDeconstructionWorkers => maxDeconstructionWorkers;

    public Sprite PoiSprite => poiSprite;
    public Sprite ConceptSprite => conceptSprite;
    public bool ShowStructuralIntegrity => showStructuralIntegrity;
    public float Hp => hpForStructure;
    public float HpPerHundredCubicMeters => _hpForAdaptedPer100M3;
    public bool ShowNextPreviousButtons => showNextPreviousButtons;
    public string NextBtnTooltipId => nextBtnTooltipId;
    public string PrevBtnTooltipId => prevBtnTooltipId;
    /// <summary>
    /// Serialized through the Odin base class. The JSON container has no matching field, so import
    /// and export leave it alone.
    /// </summary>
    public Dictionary<ButtonType, FooterButtonDraft> footerButtons = new Dictionary<ButtonType, FooterButtonDraft>();
    public float Height => height;
    public float Surface => surface;
    public bool HideSurfaceLabel => hideSurfaceLabel;
    public bool HideHeightLabel => hideHeightLabel;
    public bool HasSearchModule => hasSearchModule;
    public bool HasWorkersModule => hasWorkersModule;
    public float MaxWorkers => maxWorkers;

    public Employment EmploymentType => _employment;

    public bool HasStorageModule => hasStorageModule;

    public bool IsStockroom => isStockroom;

    public bool HasLivingQuartersModule => hasLivingQuartersModule;
    public bool HasProductionModule => hasProductionModule;
    public float MaximumSquadsAmountPer100M => maximumSquadsAmountPer100M;

    public bool HasDefenceModule => hasDefenceModule;
    public DefenseData DefenceData => defenceData;
    public bool HasResearchModule => hasResearchModule;

    public bool HasWorkersTreatmentModule => hasWorkersTreatmentModule;
    public float HealingPerDoctorPerHour => _healingPerDoctorPerHour;
    public bool HasSoldiersTreatmentModule => hasSoldiersTreatmentModule;
    public int BedPerPhysician => _bedsPerPhysician;
    public float BedHealingSpeed => _bedHealingSpeed;
    public bool  HasWeatherModule => hasWeatherModule;
    public float MeteorologistEfficiencyPerGTS => _meteorologistEfficiencyPerGTS;
    public bool HasSquadCreationModule => hasSquadCreationModule;

    public bool IsInteractable => isInteractable;

    public bool IsHq => _isHq;

    /// <summary>
    /// Truncates toward zero after scaling. For example, rate 200, volume 500 and partialData 0.5
    /// give 200 * 500 * 0.5 * 0.01 = 500.
    /// </summary>
    public int GetCapacity(float volume, float partialData) =>
        (int) (resourcesCapacity * volume * partialData * 0.01f);

    public int GetCapacity() => (int) resourcesCapacity;

    /// <summary>
    /// Same scaling as GetCapacity. For example, rate 4, volume 250 and partialData 1 give 4 * 250
    /// * 0.01 * 1 = 10.
    /// </summary>
    public int GetLivingCapacity(float volume, float partialData) =>
        (int) (livingCapacity * volume * 0.01f * partialData);

    /// <summary>
    /// Returns false when productionsData is null, when its list is null, or when the list is
    /// empty.
    /// </summary>
    public bool HaveProduction() => productionsData?.productions != null && productionsData.productions.Count > 0;

    public string GetNameBuilding()
    {
        return translationName;
    }

    public string GetDescriptionBuilding()
    {
        return translationDescription;
    }

    public bool ShowTextInProduction => showTextInProduction;

    /// <summary>
    /// Maps one specific id onto the shared key of another, and passes every other id through. For
    /// example, id "x" yields "Code.buildings_x_name".
    /// </summary>
    public string GetNameKey()
    {
        string name = id == "bld_abandond_non_interactable" ? "bld_abandoned" : id;
        return $"Code.buildings_{name}_name";
    }

    /// <summary>
    /// Uses the same id substitution as GetNameKey, but ends the key with "_description".
    /// </summary>
    public string GetDescriptionKey()
    {
        string name = id == "bld_abandond_non_interactable" ? "bld_abandoned" : id;
        return $"Code.buildings_{name}_description";
    }


    /// <summary>
    /// Looks up both keys through LEManager.Get and caches the results. It is also the handler
    /// attached to OnLanguageChanged, so the cached text follows the active language.
    /// </summary>
    private void GetTranslationString()
    {
        var name = GetNameKey();
        translationName = LEManager.Get(name, true);
        var desc = GetDescriptionKey();
        translationDescription = LEManager.Get(desc, true);
    }

    /// <summary>
    /// Must run before GetNameBuilding or GetDescriptionBuilding return text. Each call adds
    /// another subscription, so calling it twice without MyTerminate runs the handler twice per
    /// change.
    /// </summary>
    internal void MyInit()
    {
        GetTranslationString();
        LEManager.OnLanguageChanged += GetTranslationString;
    }

    /// <summary>
    /// Removes one subscription added by MyInit. Pair each MyInit with a call here so the event no
    /// longer holds a reference to this draft.
    /// </summary>
    internal void MyTerminate()
    {
        LEManager.OnLanguageChanged -= GetTranslationString;
    }

    #endregion

    public ProductionsData ProductionsData => productionsData;

    [Serializable]
    public class PlaceableObjectDraftContainer
    {
        public string id;
        public PlaceableObjectType placeableObjectType;
        public GameObject prefabBuilding;
        public bool addEmblem;
        public float soldierHitProbability;
        public Dictionary<ResourceData, float> ConstructionCosts;
        public float buildingTimeGTS;
        public float maxBuildingWorkers;
        public Dictionary<ResourceData, float> DeadaptationProfit;
        public float deadaptationTimeGTS;
        public float maxDeadaptationWorkers;
        public Dictionary<ResourceData, float> RepairCosts;
        public float repairTimeGTS;
        public float maxRepairWorkers;
        public float deconstructTimeGTS;
        public int maxDeconstructionWorkers;
        public Sprite poiSprite;
        public Sprite conceptSprite;
        public bool showStructuralIntegrity;
        public float hpForStructure;
        public float _hpForAdaptedPer100M3;
        public bool showNextPreviousButtons;
        public string nextBtnTooltipId;
        public string prevBtnTooltipId;
        public float height;
        public float surface;
        public bool hideSurfaceLabel;
        public bool hideHeightLabel;
        public bool hasSearchModule;
        public bool hasWorkersModule;
        public float maxWorkers;
        public Employment _employment;
        public bool hasStorageModule;
        public float resourcesCapacity;
        public bool isStockroom;
        public bool hasLivingQuartersModule;
        public float livingCapacity;
        public int housePriority;
        public bool hasProductionModule;
        public ProductionsData productionsData;
        public bool hasSquadCreationModule;
        public float maximumSquadsAmountPer100M;
        public bool hasDefenceModule;
        public DefenseData defenceData;
        public bool hasResearchModule;
        public bool hasWorkersTreatmentModule;
        public float _healingPerDoctorPerHour;
        public bool hasSoldiersTreatmentModule;
        public int _bedsPerPhysician;
        public float _bedHealingSpeed;
        public bool hasWeatherModule;
        public float _meteorologistEfficiencyPerGTS;
        public bool isInteractable;
        public bool _isHq;

        /// <summary>
        /// Gives the three dictionaries empty instances, so a container built in code never starts
        /// with null collections.
        /// </summary>
        public PlaceableObjectDraftContainer()
        {
            ConstructionCosts = new Dictionary<ResourceData, float>();
            DeadaptationProfit = new Dictionary<ResourceData, float>();
            RepairCosts = new Dictionary<ResourceData, float>();
        }
        public bool showTextInProduction = false;
    }

    /// <summary>
    /// Applies JSON files onto loaded drafts in memory. Each file that fails is logged and skipped,
    /// and any draft without a file keeps its values.
    /// </summary>
    public static void ReadFromJson()
    {
        // Import folder. WriteToJson writes to a separate PlaceableObjectsDump folder.
        string folderPath = Path.Combine(Application.streamingAssetsPath, "Json/PlaceableObjects");

        // Skipped on mobile, which reads the manifest instead of listing this folder.
        if (Application.platform != RuntimePlatform.Android &&
            Application.platform != RuntimePlatform.IPhonePlayer &&
            !Directory.Exists(folderPath))
        {
            Debug.LogError("Json folder not found in StreamingAssets directory.");
            return;
        }

        string[] jsonFiles;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The manifest lists one path per line, relative to StreamingAssets; the loop below
            // makes each line absolute.
            var JsonFilesPath = Path.Combine(Application.streamingAssetsPath, "JsonFiles.txt");
            if (!File.Exists(JsonFilesPath))
            {
                Debug.LogError("File 'JsonFiles.txt' not found in StreamingAssets.");
                return;
            }

            jsonFiles = File.ReadAllLines(JsonFilesPath);
            for (var i = 0; i < jsonFiles.Length; i++)
            {
                jsonFiles[i] = Path.Combine(Application.streamingAssetsPath, jsonFiles[i]);
            }
        }
        else
        {
            // Takes only .json files directly in the folder; subfolders are not searched.
            string[] filePaths = Directory.GetFiles(folderPath, "*.json");
            jsonFiles = filePaths;
        }


        // Reached with an empty manifest or an empty folder, in which case nothing is updated.
        if (jsonFiles.Length == 0)
        {
            Debug.LogError("No JSON files found in Json folder.");
            return;
        }

        Debug.Log("# of JSON files found in Json folder: " + jsonFiles.Length);
        Debug.Log("Started updating placeable objects");

        foreach (var filePath in jsonFiles)
        {
            try
            {
                var json = File.ReadAllText(filePath);
                // JsonUtility fills container fields whose names match keys in the file. A field
                // missing from the file keeps the container's starting value, which is then copied
                // onto the draft like any other.
                var itemData = JsonUtility.FromJson<PlaceableObjectDraftContainer>(json);

                // Searches every loaded instance, assets included, once per file. If several
                // drafts share this id, only the first found is updated.
                var item = Resources.FindObjectsOfTypeAll<PlaceableObjectDraft>()
                    .FirstOrDefault(p => p.Id == itemData.id);

                // Entered only on an id match. The copy below leaves id, the three resource
                // dictionaries, footerButtons and IsTargetable unchanged.
                if (item != null && item.id == itemData.id)
                {
                    // Update properties here with data from JSON.
                    item.placeableObjectType = itemData.placeableObjectType;
                    item.prefabBuilding = itemData.prefabBuilding;
                    item.addEmblem = itemData.addEmblem;
                    item.soldierHitProbability = itemData.soldierHitProbability;
                    item.buildingTimeGTS = itemData.buildingTimeGTS;
                    item.maxBuildingWorkers = itemData.maxBuildingWorkers;
                    item.deadaptationTimeGTS = itemData.deadaptationTimeGTS;
                    item.maxDeadaptationWorkers = itemData.maxDeadaptationWorkers;
                    item.repairTimeGTS = itemData.repairTimeGTS;
                    item.maxRepairWorkers = itemData.maxRepairWorkers;
                    item.deconstructTimeGTS = itemData.deconstructTimeGTS;
                    item.maxDeconstructionWorkers = itemData.maxDeconstructionWorkers;
                    item.poiSprite = itemData.poiSprite;
                    item.conceptSprite = itemData.conceptSprite;
                    item.showStructuralIntegrity = itemData.showStructuralIntegrity;
                    item.hpForStructure = itemData.hpForStructure;
                    item._hpForAdaptedPer100M3 = itemData._hpForAdaptedPer100M3;
                    item.showNextPreviousButtons = itemData.showNextPreviousButtons;
                    item.nextBtnTooltipId = itemData.nextBtnTooltipId;
                    item.prevBtnTooltipId = itemData.prevBtnTooltipId;
                    item.height = itemData.height;
                    item.surface = itemData.surface;
                    item.hideSurfaceLabel = itemData.hideSurfaceLabel;
                    item.hideHeightLabel = itemData.hideHeightLabel;
                    item.hasSearchModule = itemData.hasSearchModule;
                    item.hasWorkersModule = itemData.hasWorkersModule;
                    item.maxWorkers = itemData.maxWorkers;
                    item._employment = itemData._employment;
                    item.hasStorageModule = itemData.hasStorageModule;
                    item.resourcesCapacity = itemData.resourcesCapacity;
                    item.isStockroom = itemData.isStockroom;
                    item.hasLivingQuartersModule = itemData.hasLivingQuartersModule;
                    item.livingCapacity = itemData.livingCapacity;
                    item.housePriority = itemData.housePriority;
                    item.hasProductionModule = itemData.hasProductionModule;
                    item.productionsData = itemData.productionsData;
                    item.hasSquadCreationModule = itemData.hasSquadCreationModule;
                    item.maximumSquadsAmountPer100M = itemData.maximumSquadsAmountPer100M;
                    item.hasDefenceModule = itemData.hasDefenceModule;
                    item.defenceData = itemData.defenceData;
                    item.hasResearchModule = itemData.hasResearchModule;
                    item.hasWorkersTreatmentModule = itemData.hasWorkersTreatmentModule;
                    item._healingPerDoctorPerHour = itemData._healingPerDoctorPerHour;
                    item.hasSoldiersTreatmentModule = itemData.hasSoldiersTreatmentModule;
                    item._bedsPerPhysician = itemData._bedsPerPhysician;
                    item._bedHealingSpeed = itemData._bedHealingSpeed;
                    item.hasWeatherModule = itemData.hasWeatherModule;
                    item._meteorologistEfficiencyPerGTS = itemData._meteorologistEfficiencyPerGTS;
                    item.isInteractable = itemData.isInteractable;
                    item._isHq = itemData._isHq;
                    item.showTextInProduction = itemData.showTextInProduction;

                    Debug.Log("Updated " + item.name + " with data from " + Path.GetFileName(filePath));
                }
                else
                    Debug.Log("No placeable object found for JSON data in file: " + filePath);
            }
            catch (Exception e)
            {
                // Catching per file lets the rest of the files still be processed after one bad
                // read or parse.
                Debug.LogError($"Error reading or parsing JSON from file {filePath}: {e.Message}");
            }
        }

        Debug.Log("Finished updating placeable objects");
    }

    /// <summary>
    /// Exports every loaded draft, one file each, then re-runs the import.
    /// </summary>
    public static void WriteToJson()
    {
        string folderPath = Path.Combine(Application.streamingAssetsPath, "Json/PlaceableObjectsDump");

        // Create the directory if it doesn't exist
        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        Debug.Log("Started writing JSON files for placeable objects");

        // Includes drafts loaded as assets, not only those referenced by a scene.
        var items = Resources.FindObjectsOfTypeAll<PlaceableObjectDraft>();

        foreach (var item in items)
        {
            // Accessors and direct fields return the same storage, so mixing them does not change
            // the values copied. ToDictionary gives the container its own dictionary instances
            // instead of the draft's.
            var itemData = new PlaceableObjectDraftContainer
            {
                id = item.Id,
                placeableObjectType = item.placeableObjectType,
                prefabBuilding = item.prefabBuilding,
                addEmblem = item.addEmblem,
                soldierHitProbability = item.soldierHitProbability,
                buildingTimeGTS = item.buildingTimeGTS,
                maxBuildingWorkers = item.maxBuildingWorkers,
                deadaptationTimeGTS = item.deadaptationTimeGTS,
                maxDeadaptationWorkers = item.maxDeadaptationWorkers,
                repairTimeGTS = item.repairTimeGTS,
                maxRepairWorkers = item.maxRepairWorkers,
                deconstructTimeGTS = item.deconstructTimeGTS,
                maxDeconstructionWorkers = item.maxDeconstructionWorkers,
                poiSprite = item.poiSprite,
                conceptSprite = item.conceptSprite,
                showStructuralIntegrity = item.showStructuralIntegrity,
                hpForStructure = item.hpForStructure,
                _hpForAdaptedPer100M3 = item._hpForAdaptedPer100M3,
                showNextPreviousButtons = item.showNextPreviousButtons,
                nextBtnTooltipId = item.nextBtnTooltipId,
                prevBtnTooltipId = item.prevBtnTooltipId,
                height = item.height,
                surface = item.surface,
                hideSurfaceLabel = item.hideSurfaceLabel,
                hideHeightLabel = item.hideHeightLabel,
                hasSearchModule = item.hasSearchModule,
                hasWorkersModule = item.hasWorkersModule,
                maxWorkers = item.maxWorkers,
                _employment = item.EmploymentType,
                hasStorageModule = item.hasStorageModule,
                resourcesCapacity = item.resourcesCapacity,
                isStockroom = item.isStockroom,
                hasLivingQuartersModule = item.hasLivingQuartersModule,
                livingCapacity = item.livingCapacity,
                housePriority = item.housePriority,
                hasProductionModule = item.hasProductionModule,
                productionsData = item.ProductionsData,
                hasSquadCreationModule = item.hasSquadCreationModule,
                maximumSquadsAmountPer100M = item.maximumSquadsAmountPer100M,
                hasDefenceModule = item.hasDefenceModule,
                defenceData = item.DefenceData,
                hasResearchModule = item.hasResearchModule,
                hasWorkersTreatmentModule = item.hasWorkersTreatmentModule,
                _healingPerDoctorPerHour = item.HealingPerDoctorPerHour,
                hasSoldiersTreatmentModule = item.hasSoldiersTreatmentModule,
                _bedsPerPhysician = item.BedPerPhysician,
                _bedHealingSpeed = item.BedHealingSpeed,
                hasWeatherModule = item.hasWeatherModule,
                _meteorologistEfficiencyPerGTS = item.MeteorologistEfficiencyPerGTS,
                isInteractable = item.IsInteractable,
                _isHq = item.IsHq,
                showTextInProduction =   item.ShowTextInProduction,

                ConstructionCosts = item.ConstructionCosts.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
                DeadaptationProfit = item.DeadaptationProfit.ToDictionary(kvp => kvp.Key, kvp => kvp.Value),
                RepairCosts = item.RepairCosts.ToDictionary(kvp => kvp.Key, kvp => kvp.Value)
            };

            try
            {
                // Named by Id, so two drafts with the same id write the same path and the later
                // one overwrites the earlier.
                string filePath = Path.Combine(folderPath, item.Id + ".json");
                var json = JsonUtility.ToJson(itemData, true); // pretty print

                File.WriteAllText(filePath, json);
                Debug.Log($"JSON file written for {item.name} to {filePath}");
            }
            catch (Exception e)
            {
                Debug.LogError($"Error writing JSON file for {item.name}: {e.Message}");
            }
        }

        Debug.Log("Finished writing JSON files for placeable objects");
        // Reads Json/PlaceableObjects, not the dump folder just written, so drafts change only
        // where files in the import folder differ from them.
        ReadFromJson();
    }

    /// <summary>
    /// True for every type except Building and AdoptBuilding.
    /// </summary>
    public bool IsPlaceableStructure()
    {
        return PlaceableObjectType != PlaceableObjectType.Building &&
               PlaceableObjectType != PlaceableObjectType.AdoptBuilding;
    }

    public int HousePriority => housePriority;
}


/// <summary>
/// Serialized weapon and ammo settings for a draft's defence module, exposed read-only.
/// </summary>
[Serializable]
public class DefenseData
{
    /// <summary>
    /// Range 0 to 10 applies to the inspector only.
    /// </summary>
    [SerializeField, Range(0, 10)] private int maxAmmo;
    [SerializeField] private Weapon defaultWeapon;
    [SerializeField] private Weapon startSelectWeapon;
    [SerializeField] private Weapon[] weaponsUsable;

    [SerializeField] private float additionalRatioCooldown;

    public int MaxAmmo => maxAmmo;
    public Weapon DefaultWeapon => defaultWeapon;
    public Weapon StartSelectWeapon => startSelectWeapon;
    public Weapon[] WeaponsUsable => weaponsUsable;
    public float AdditionalRatioCooldown => additionalRatioCooldown;
}

[Serializable]
public class ProductionsData
{
    /// <summary>
    /// GetTemperatureEfficiency samples this curve only at inputs from 0 to 1.
    /// </summary>
    [SerializeField] private AnimationCurve _temperatureEfficiencyCurve;
    public List<ProductionData> productions;
    /// <summary>
    /// Temperatures at or above this value sample the curve at its end point 1.
    /// </summary>
    public float minTemperatureWithMaxEfficiency = 15;
    public bool damageRedirectedToProductionProgress;


    /// <summary>
    /// Concatenates the profit pairs of every production in list order, so a resource can appear
    /// more than once. Returns null, not an empty list, when there are no pairs. A null productions
    /// list throws in the foreach.
    /// </summary>
    public List<KeyValuePair<ResourceData, float>> GetProfit()
    {
        var result = new List<KeyValuePair<ResourceData, float>>();
        foreach (var prod in productions)
        {
            result.AddRange(prod.GetProfitPairs());
        }

        if (result.Count > 0)
            return result;
        return null;
    }

    /// <summary>
    /// Maps temperature onto the curve input. For example, with the default 15, a temperature of
    /// 7.5 samples 7.5 / 15 = 0.5, 20 samples 1, and -3 samples 0.
    /// </summary>
    public float GetTemperatureEfficiency(float temperature)
    {
        if (temperature >= minTemperatureWithMaxEfficiency)
            return _temperatureEfficiencyCurve.Evaluate(1);
        return temperature < 0
            ? _temperatureEfficiencyCurve.Evaluate(0)
            : minTemperatureWithMaxEfficiency == 0
                ? 1
                : _temperatureEfficiencyCurve.Evaluate(temperature / minTemperatureWithMaxEfficiency);
    }

    /// <summary>
    /// For a Building, MaxWorkers counts as a per-100 rate only when the workers module is on,
    /// otherwise as 0. For example, rate 2, Volume 750 and partial value 0.8 give floor(2 * 7.5 *
    /// 0.8) = 12; with the module off the result is 1.
    /// </summary>
    public static int GetMaxWorkers(Gameplay.Rebuilding.Structure structure)
    {
        if (structure is Building building)
            return GetMaxWorkers(structure.Draft.HasWorkersModule ? structure.Draft.MaxWorkers : 0,
                building.Volume * 0.01f,
                building.PartialBuildingHandler.CurrentPartialValue);

        // For other structures, MaxWorkers is a flat count; for example, 0.5 floors to 0 and is
        // raised to 1.
        return Mathf.Max(1, Mathf.FloorToInt(structure.Draft.MaxWorkers));
    }

    /// <summary>
    /// At least 1 worker. For example, rate 3 over 2.5 hundred gives floor(7.5) = 7.
    /// </summary>
    public static int GetMaxWorkers(float maxWorkersPer100, float volumePerHundredMeter)
        => Mathf.Max(1, Mathf.FloorToInt(maxWorkersPer100 * volumePerHundredMeter));

    /// <summary>
    /// Same floor and minimum of 1, also scaled by partialValue. For example, 3 * 2.5 * 0.5 = 3.75
    /// gives 3.
    /// </summary>
    public static int GetMaxWorkers(float maxWorkersPer100, float volumePerHundredMeter, float partialValue)
        => Mathf.Max(1, Mathf.FloorToInt(maxWorkersPer100 * volumePerHundredMeter * partialValue));
}

/*
 * Per-vehicle-type tuning asset whose getters turn stored metric values into world units.
 * UpdateData copies one asset's tuning into another. The static ReadFromJson overwrites every
 * loaded VehicleData whose type name matches a JSON record in StreamingAssets. WriteToJson dumps
 * each loaded asset to its own file and then runs ReadFromJson. Both static methods operate on
 * whatever VehicleData objects are in memory when they are called.
 */
using System.IO;
using Gameplay.GameResources;
using MapOperator.Runtime.Drafts.Vehicles;
using Newtonsoft.Json;
using ScriptableObjectScripts.Containers;
using UnityEngine;

namespace Gameplay.Vehicles
{
    [CreateAssetMenu(fileName = "VehicleData", menuName = "SELROZO/Vehicles/Data", order = 0)]
    public class VehicleData : VehicleDraft
    {
        /// <summary>
        /// Its enum name serves as the asset's id in GetId and as the key matched against the
        /// vehicleType of JSON records.
        /// </summary>
        [SerializeField] private VehicleType vehicleType;
        public GroupIcons GroupIcons;
        [SerializeField] private float maxSpeedInKmh;
        /// <summary>
        /// Multiplies by 0.277778 (one over 3.6) to turn km/h into m/s before mapping metres to
        /// world units: 72 km/h becomes 20 m/s first.
        /// </summary>
        public float MAXSpeed => MapEssentials.Map.MetricUnits.MeterToWorldUnits(maxSpeedInKmh * 0.277778f);

        [SerializeField] private float accelerationInMps;
        /// <summary>
        /// Acceleration is stored in metres per second and mapped to world units the same way as
        /// speed.
        /// </summary>
        public float Acceleration => MapEssentials.Map.MetricUnits.MeterToWorldUnits(accelerationInMps);

        [SerializeField] private float mass;
        public float Mass => mass;
        [SerializeField] private float hp;
        public float Hp => hp;
        [SerializeField] private int fuelTankCapacity;
        public int FuelTankCapacity => fuelTankCapacity;
        [SerializeField] private float ammoCapacity;
        [SerializeField] private int resourcesCapacity;
        public int ResourcesCapacity => resourcesCapacity;
        public float AmmoCapacity => ammoCapacity;
        
        /// <summary>
        /// True only for a positive capacity; zero or negative means the vehicle carries no ammo.
        /// </summary>
        public bool HasAmmoToUse => ammoCapacity > 0;
        
        [SerializeField] private float fuelPer100Meters = 0.05f;
        /// <summary>
        /// Scales the per-100-metre rate by the world-unit length of 100 metres: if
        /// MeterToWorldUnits(100f) returns 50, the result is 50 × 0.05 / 100 = 0.025.
        /// </summary>
        public float FuelPer100WorldUnits => MapEssentials.Map.MetricUnits.MeterToWorldUnits(100f) * fuelPer100Meters /
                                             100f;

        [SerializeField] private float takeVehicleTime;
        public float TakeVehicleTime => takeVehicleTime;
        [SerializeField] private float repairVehicleTime;
        public float RepairVehicleTime => repairVehicleTime;
        [SerializeField] private float maxPushDistance;
        public float MaxPushDistance => maxPushDistance;
        [SerializeField] private float maxCollisionDamage;
        public float MaxCollisionDamage => maxCollisionDamage;
        [SerializeField] private float maxVelocityLostAfterCollision;
        public float MaxVelocityLostAfterCollision => maxVelocityLostAfterCollision;
        [SerializeField] private int maxRepairWorkers;
        public int MaxRepairWorkers => maxRepairWorkers;
        [SerializeField] private RepairResource[] maxRepairResources;
        public RepairResource[] MaxRepairResources => maxRepairResources;
        [SerializeField] private float fullRepairTime;
        public float FullRepairTime => fullRepairTime;
        [SerializeField, Range(0, 1)] private float passengerHitProbability = 0.15f;
        public float PassengerHitProbability => passengerHitProbability;
        /// <summary>
        /// The enum name, which VehiclesStats.GetById compares against.
        /// </summary>
        public string GetId() => vehicleType.ToString();

        public VehicleType GetVehicleType() => vehicleType;

        [System.Serializable]
        public class RepairResource
        {
            public ResourceID resourceId;
            public float amount;
        }

        /// <summary>
        /// Copies every tuning field from the given asset but leaves vehicleType and GroupIcons
        /// untouched.
        /// </summary>
        public void UpdateData(VehicleData data)
        {
            maxSpeedInKmh = data.maxSpeedInKmh;
            accelerationInMps = data.accelerationInMps;
            mass = data.mass;
            hp = data.hp;
            fuelTankCapacity = data.fuelTankCapacity;
            ammoCapacity = data.ammoCapacity;
            resourcesCapacity = data.resourcesCapacity;
            fuelPer100Meters = data.fuelPer100Meters;
            takeVehicleTime = data.takeVehicleTime;
            repairVehicleTime = data.repairVehicleTime;
            maxPushDistance = data.maxPushDistance;
            maxCollisionDamage = data.maxCollisionDamage;
            maxVelocityLostAfterCollision = data.maxVelocityLostAfterCollision;
            maxRepairWorkers = data.maxRepairWorkers;
            // Arrays are reference types, so both assets then share the same RepairResource array
            // and edits to one show in the other.
            maxRepairResources = data.maxRepairResources;
            fullRepairTime = data.fullRepairTime;
            passengerHitProbability = data.passengerHitProbability;
        }
        
        /// <summary>
        /// Loads JSON records and writes their values into matching in-memory VehicleData assets;
        /// any problem with the folder, the list file or the file set is logged and ends the method
        /// without changes.
        /// </summary>
        public static void ReadFromJson()
        {
            string folderPath = Path.Combine(Application.streamingAssetsPath, "Json/Vehicles");

            // On WebGL and Android the folder isn't checked here; those platforms rely on the list
            // file instead.
            if (Application.platform != RuntimePlatform.WebGLPlayer && Application.platform != RuntimePlatform.Android && !Directory.Exists(folderPath))
            {
                Debug.LogError($"Json folder not found in StreamingAssets directory.");
                return;
            }

            string[] jsonFiles;
            // Читання списку файлів
            if (Application.platform == RuntimePlatform.WebGLPlayer || Application.platform == RuntimePlatform.Android)
            {
                // On these platforms a text file at the StreamingAssets root supplies one path per
                // line.
                string fileListPath = Path.Combine(Application.streamingAssetsPath, "JsonFiles.txt");
                if (!File.Exists(fileListPath))
                {
                    Debug.LogError("File 'JsonFiles.txt' not found in StreamingAssets.");
                    return;
                }
                jsonFiles = File.ReadAllLines(fileListPath);
                for (int i = 0; i < jsonFiles.Length; i++)  // Generate full path for each name
                {
                    // Each listed path is joined to the StreamingAssets root, not to the
                    // Json/Vehicles folder, so the list must hold paths relative to the root.
                    jsonFiles[i] = Path.Combine(Application.streamingAssetsPath, jsonFiles[i]);
                }
            }
            else
            {
                // Standard reading for other platforms
                jsonFiles = Directory.GetFiles(folderPath, "*.json");
            }

            // Reached with an empty list from either branch, including an empty JsonFiles.txt.
            if (jsonFiles.Length == 0)
            {
                Debug.LogError($"No JSON files found in Json folder.");
                return;
            }

            Debug.Log("Started updating objects");

            foreach (var jsonFilePath in jsonFiles)
            {
                try
                {
                    string jsonContent = File.ReadAllText(jsonFilePath);
                    // JsonUtility fills only the public fields of the container; fields absent
                    // from the file keep their defaults.
                    VehicleDataContainer dataContainer = JsonUtility.FromJson<VehicleDataContainer>(jsonContent);

                    string jsonVehicleType = dataContainer.vehicleType.ToString();
                    // Searches all loaded VehicleData objects, not only those listed in
                    // VehiclesStats.
                    VehicleData[] vehicleDataArray = Resources.FindObjectsOfTypeAll<VehicleData>();
                    
                    foreach (VehicleData scriptableVehicleData in vehicleDataArray)
                    {
                        string scriptableVehicleType = scriptableVehicleData.GetVehicleType().ToString();
                        // update if matches
                        if (scriptableVehicleType ==  jsonVehicleType)
                        {
                            // Writes straight into the asset's private fields, so the getters
                            // above reflect the new values at once.
                            scriptableVehicleData.maxSpeedInKmh = dataContainer.maxSpeedInKmh;
                            scriptableVehicleData.accelerationInMps = dataContainer.accelerationInMps;
                            scriptableVehicleData.mass = dataContainer.mass;
                            scriptableVehicleData.hp = dataContainer.hp;
                            scriptableVehicleData.fuelTankCapacity = dataContainer.fuelTankCapacity;
                            scriptableVehicleData.ammoCapacity = dataContainer.ammoCapacity;
                            scriptableVehicleData.resourcesCapacity = dataContainer.resourcesCapacity;
                            scriptableVehicleData.fuelPer100Meters = dataContainer.fuelPer100Meters;
                            scriptableVehicleData.takeVehicleTime = dataContainer.takeVehicleTime;
                            scriptableVehicleData.repairVehicleTime = dataContainer.repairVehicleTime;
                            scriptableVehicleData.maxPushDistance = dataContainer.maxPushDistance;
                            scriptableVehicleData.maxCollisionDamage = dataContainer.maxCollisionDamage;
                            scriptableVehicleData.maxVelocityLostAfterCollision = dataContainer.maxVelocityLostAfterCollision;
                            scriptableVehicleData.maxRepairWorkers = dataContainer.maxRepairWorkers;
                            scriptableVehicleData.maxRepairResources = dataContainer.maxRepairResources;
                            scriptableVehicleData.fullRepairTime = dataContainer.fullRepairTime;
                            scriptableVehicleData.passengerHitProbability = dataContainer.passengerHitProbability;

                            Debug.Log($"Updated {scriptableVehicleData.name} with data from {Path.GetFileName(jsonFilePath)}");
                        }
                        else
                        {
                            Debug.Log($"Skipped {scriptableVehicleData.name}. VehicleType in JSON: {jsonVehicleType}, VehicleType in Unity: {scriptableVehicleType}");
                        }
                    }

                }
                catch (System.Exception e)
                {
                    Debug.LogError($"Error reading or parsing JSON from file {jsonFilePath}: {e.Message}");
                }
            }

            Debug.Log("Finished updating objects");
        }
        
        /// <summary>
        /// Serializes each loaded VehicleData into its own pretty-printed file under
        /// Json/VehiclesDump, creating the folder if needed, then calls ReadFromJson.
        /// </summary>
        public static void WriteToJson()
        {

            // Шлях до папки в середині папки StreamingAssets
            string folderPath = Path.Combine(Application.streamingAssetsPath, "Json/VehiclesDump");

            // Перевірка чи існує папка, і якщо ні, створити її
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            Debug.Log("Started writing JSON files");

            VehicleData[] vehicleDataArray = Resources.FindObjectsOfTypeAll<VehicleData>();

            foreach (VehicleData data in vehicleDataArray)
            {
                // vehicleType is stored as the enum name, which is the same form ReadFromJson
                // matches on.
                VehicleDataContainer dataContainer = new VehicleDataContainer
                {
                    vehicleType = data.vehicleType.ToString(),
                    maxSpeedInKmh = data.maxSpeedInKmh,
                    accelerationInMps = data.accelerationInMps,
                    mass = data.mass,
                    hp = data.hp,
                    fuelTankCapacity = data.fuelTankCapacity,
                    ammoCapacity = data.ammoCapacity,
                    resourcesCapacity = data.resourcesCapacity,
                    fuelPer100Meters = data.fuelPer100Meters,
                    takeVehicleTime = data.takeVehicleTime,
                    repairVehicleTime = data.repairVehicleTime,
                    maxPushDistance = data.maxPushDistance,
                    maxCollisionDamage = data.maxCollisionDamage,
                    maxVelocityLostAfterCollision = data.maxVelocityLostAfterCollision,
                    maxRepairWorkers = data.maxRepairWorkers,
                    maxRepairResources = data.maxRepairResources,
                    fullRepairTime = data.fullRepairTime,
                    passengerHitProbability = data.passengerHitProbability
                };

                string jsonContent = JsonUtility.ToJson(dataContainer, true);

                // Шлях до файлу JSON
                string filePath = Path.Combine(folderPath, data.name + ".json");

                try
                {
                    File.WriteAllText(filePath, jsonContent);
                    Debug.Log($"Written JSON for {data.name} to {filePath}");
                }
                catch (System.Exception e)
                {
                    Debug.LogError($"Error writing JSON for {data.name} to {filePath}: {e.Message}");
                }
            }
            
            Debug.Log("Finished writing JSON files");

            // The read that follows takes its files from Json/Vehicles or the list file, not from
            // the dump folder just written.
            ReadFromJson();
        }
    
        /// <summary>
        /// Flat, JsonUtility-serializable mirror of the asset's tuning fields; RepairResource is
        /// marked Serializable so its array is included.
        /// </summary>
        [System.Serializable]
        public class VehicleDataContainer
        {
            public string vehicleType;
            public float maxSpeedInKmh;
            public float accelerationInMps;
            public float mass;
            public float hp;
            public int fuelTankCapacity;
            public float ammoCapacity;
            public int resourcesCapacity;
            public float fuelPer100Meters;
            public float takeVehicleTime;
            public float repairVehicleTime;
            public float maxPushDistance;
            public float maxCollisionDamage;
            public float maxVelocityLostAfterCollision;
            public int maxRepairWorkers;
            public RepairResource[] maxRepairResources;
            public float fullRepairTime;
            [Range(0, 1)] public float passengerHitProbability;
        }
    }
}

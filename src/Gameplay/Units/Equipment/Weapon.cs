/*
 * Weapon resource asset holding combat stats, ammo use, magazine size and whether the weapon can
 * hit fortified targets. Its values can be exported to JSON under StreamingAssets and refreshed
 * from it. WriteToJson dumps every loaded Weapon to a file of its own, and ReadFromJson overwrites
 * each loaded Weapon whose id matches a file's id. UpdateData copies the same set of fields from
 * another Weapon.
 */
using System;
using System.IO;
using System.Linq;
using Data.Resorces;
using Gameplay.GameResources;
using Gameplay.Units.Combat;
using Language;
using UnityEngine;

namespace Gameplay.Units.Equipment
{
    [CreateAssetMenu(fileName = "Weapon", menuName = "SELROZO/Weapon")]
    public class Weapon : ResourceData
    {
        [field : SerializeField]
        public CombatStats stats;
        [SerializeField] public int ammoAmountUsed = 1;
        [SerializeField] public int magazineCapacity;
       [SerializeField] public bool canHitFortifiedTarget = true;

        public CombatStats Stats => stats;
        public override string GetTranslationKey() { return idTranslation; }
        /// <summary>
        /// Any nonzero ammoAmountUsed, negative values included, counts as using ammunition.
        /// </summary>
        public bool UsesAmmunition() { return ammoAmountUsed != 0; }

        /// <summary>
        /// A weapon counts as melee when it is the basic melee resource or uses no ammunition, so a
        /// weapon with ammoAmountUsed of 0 is melee whatever its type.
        /// </summary>
        public bool IsMeleeWeapon() 
        {
            return ResourceType == ResourceID.eq_basic_melee_weapon || !UsesAmmunition();
        }

        public void UpdateData(Weapon data)
        {
            stats = data.stats;
            ammoAmountUsed = data.ammoAmountUsed;
            magazineCapacity = data.magazineCapacity;
            canHitFortifiedTarget = data.canHitFortifiedTarget;
            id = data.id;
            idTranslation = data.idTranslation;
        }
        
        public static void ReadFromJson()
        {
            string folderPath = Path.Combine(Application.streamingAssetsPath, "Json/Weapon");
            
            // The folder check runs only on platforms other than Android and iOS, since those two
            // take their file list from JsonFiles.txt instead.
            if (!Directory.Exists(folderPath) && Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
            {
                Debug.LogError("Json folder not found in StreamingAssets directory.");
                return;
            }
            
            string[] jsonFilePaths;

            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                string filePathsFilePath = Path.Combine(Application.streamingAssetsPath, "JsonFiles.txt");
                if (!File.Exists(filePathsFilePath))
                {
                    Debug.LogError("File 'JsonFiles.txt' not found in StreamingAssets.");
                    return;
                }

                // Each line of JsonFiles.txt is a path relative to StreamingAssets and is joined
                // onto that folder below.
                jsonFilePaths = File.ReadAllLines(filePathsFilePath);
                for (int i = 0; i < jsonFilePaths.Length; i++)
                {
                    jsonFilePaths[i] = Path.Combine(Application.streamingAssetsPath, jsonFilePaths[i]);
                }
            }
            else
            {
                // On other platforms, every .json file directly inside Json/Weapon is read,
                // without subfolders.
                jsonFilePaths = Directory.GetFiles(folderPath, "*.json");
            }
            
            if (jsonFilePaths.Length == 0)
            {
                Debug.LogError("No JSON files found in Json folder.");
                return;
            }
            
            Debug.Log("Started updating objects");

            // Files are processed one at a time, and a file that fails to read or parse is logged
            // while the remaining files still run.
            foreach (string jsonFilePath in jsonFilePaths)
            {
                try
                {
                    string jsonString = File.ReadAllText(jsonFilePath);
                    WeaponDataContainer data = JsonUtility.FromJson<WeaponDataContainer>(jsonString);

                    string dataID = data.id;
                    
                    // FindObjectsOfTypeAll returns every loaded Weapon, assets included. Each file
                    // is checked against all of them, and every weapon with the file's id is
                    // updated, not just the first.
                    Weapon[] weapons = Resources.FindObjectsOfTypeAll<Weapon>();
                    foreach (Weapon weapon in weapons)
                    {
                        string weaponID = weapon.id;
                        
                        if (weaponID == dataID)
                        {
                            weapon.id = data.id;
                            weapon.idTranslation = data.idTranslation;
                            weapon.canHitFortifiedTarget = data.canHitFortifiedTarget;
                            weapon.magazineCapacity = data.magazineCapacity;
                            weapon.ammoAmountUsed = data.ammoAmountUsed;
                            weapon.stats = data.combatStats;

                            Debug.Log($"Updated {weapon.name} with data from {Path.GetFileName(jsonFilePath)}");
                        }
                        else
                        {
                            // A skip line is logged for each weapon that doesn't match, so one
                            // file produces a line for every loaded weapon.
                            Debug.Log($"Skipped {weapon.name}. Weapon in JSON: {dataID}, Weapon in Unity: {weaponID}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Error reading or parsing JSON from file {jsonFilePath}: {ex.Message}");
                }
            }
            
            Debug.Log("Finished updating objects");
        }

        
        public static void WriteToJson()
        {
            // Dumps go to Json/WeaponDump, which is separate from the Json/Weapon folder that
            // ReadFromJson reads on desktop.
            string folderPath = Path.Combine(Application.streamingAssetsPath, "Json/WeaponDump");
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            Debug.Log("Started writing JSON files");
            foreach (Weapon weapon in Resources.FindObjectsOfTypeAll<Weapon>())
            {
                // Passing true makes JsonUtility pretty-print the output.
                string jsonData = JsonUtility.ToJson(
                    new WeaponDataContainer
                    {
                        id = weapon.id,
                        canHitFortifiedTarget = weapon.canHitFortifiedTarget,
                        magazineCapacity = weapon.magazineCapacity,
                        ammoAmountUsed = weapon.ammoAmountUsed,
                        combatStats = weapon.stats,
                        idTranslation = weapon.idTranslation
                     }, true);
                // File names come from the asset name, not from the id.
                string filePath = Path.Combine(folderPath, weapon.name + ".json");

                try
                {
                    File.WriteAllText(filePath, jsonData);
                    Debug.Log($"Written JSON for {weapon.name} to {filePath}");
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Error writing JSON for {weapon.name} to {filePath}: {ex.Message}");
                }
            }
                
            Debug.Log("Finished writing JSON files");
            // The reload that follows reads Json/Weapon or the JsonFiles.txt list, not the files
            // just written.
            ReadFromJson();
        }
        
        /// <summary>
        /// Plain serializable mirror of the weapon's saved fields, shaped for JsonUtility, with the
        /// stats stored as combatStats.
        /// </summary>
        [Serializable]
        public class WeaponDataContainer
        {
            public string id;
            public bool canHitFortifiedTarget;
            public int magazineCapacity;
            public int ammoAmountUsed;
            public string idTranslation;
            public CombatStats combatStats;
        }
    }
}

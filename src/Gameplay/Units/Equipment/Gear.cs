/*
 * Gear is a resource asset holding two hit-stopping chances and the hp one crate absorbs, with a
 * JSON round trip for tuning them outside the editor. ReadFromJson loads every file in Json/Gear
 * into a GearDataContainer and copies it into each loaded Gear whose id matches. WriteToJson
 * writes the dump to a different folder, Json/GearDump, so dumped values only come back in once
 * those files are moved into Json/Gear.
 */
using System;
using System.IO;
using Data.Resorces;
using Gameplay.GameResources;
using UnityEngine;

namespace Gameplay.Units.Equipment
{
    /// <summary>
    /// Wearable protection: the chance to stop a melee or a ranged hit, and the hp one crate of it
    /// absorbs. Its stats can be dumped to JSON and reloaded by matching on id, like weapons.
    /// </summary>
    [CreateAssetMenu(fileName = "Gear", menuName = "SELROZO/Gear")]
    public class Gear : ResourceData
    {
        /// <summary>
        /// Range bounds only the inspector slider; UpdateData keeps whatever values the JSON holds.
        /// </summary>
        [SerializeField, Range(0f, 1f)] public float meleeProtectionProbability;
        [SerializeField, Range(0f, 1f)] public float distanceProtectionProbability;
        [SerializeField] public float hpInOneCrate = 100f;

        public float MeleeProtectionProbability => meleeProtectionProbability;
        public float DistanceProtectionProbability => distanceProtectionProbability;
        public float HpInOneCrate => hpInOneCrate;

        public bool IsDefaultGear()
        {
            return ResourceType == ResourceID.eq_wear_default;
        }

        /// <summary>
        /// Both protection chances together, for ranking gear.
        /// </summary>
        public float GetCombineProtectionValue()
        {
            // With both chances between 0 and 1 the sum runs from 0 to 2; for example, 0.3 melee
            // and 0.5 ranged give 0.8.
            return meleeProtectionProbability + distanceProtectionProbability;
        }

        public void UpdateData(GearDataContainer data)
        {
            // The id is copied too, but ReadFromJson only calls this when the ids already match,
            // so it stays the same.
            id = data.id;
            idTranslation = data.idTranslation;
            meleeProtectionProbability = data.meleeProtectionProbability;
            distanceProtectionProbability = data.distanceProtectionProbability;
            hpInOneCrate = data.hpInOneCrate;
        }

        /// <summary>
        /// Overwrites every loaded gear whose id matches a file in Json/Gear.
        /// </summary>
        public static void ReadFromJson()
        {
            string folderPath = Path.Combine(Application.streamingAssetsPath, "Json/Gear");
            // Without the folder there are no overrides, and every gear keeps its asset values.
            if (!Directory.Exists(folderPath))
            {
                return;
            }

            // The gear list is fetched once, so every file is matched against the same set of
            // loaded assets.
            Gear[] gears = Resources.FindObjectsOfTypeAll<Gear>();
            foreach (string filePath in Directory.GetFiles(folderPath, "*.json"))
            {
                try
                {
                    // A file that fails to read or parse is logged and skipped, and later files
                    // still apply. Keys missing from a file leave the container defaults, so a
                    // missing hpInOneCrate gives 0, not 100.
                    GearDataContainer data = JsonUtility.FromJson<GearDataContainer>(File.ReadAllText(filePath));
                    foreach (Gear gear in gears)
                    {
                        // Every gear sharing the id is updated. If two files hold the same id, the
                        // one enumerated later wins.
                        if (gear.id == data.id)
                        {
                            gear.UpdateData(data);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Error reading or parsing JSON from file {filePath}: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Dumps each loaded gear to Json/GearDump, then reloads from Json/Gear.
        /// </summary>
        public static void WriteToJson()
        {
            string folderPath = Path.Combine(Application.streamingAssetsPath, "Json/GearDump");
            Directory.CreateDirectory(folderPath);
            foreach (Gear gear in Resources.FindObjectsOfTypeAll<Gear>())
            {
                string json = JsonUtility.ToJson(new GearDataContainer
                {
                    id = gear.id,
                    idTranslation = gear.idTranslation,
                    meleeProtectionProbability = gear.meleeProtectionProbability,
                    distanceProtectionProbability = gear.distanceProtectionProbability,
                    hpInOneCrate = gear.hpInOneCrate
                }, true);
                // Dump files are named after the asset, not the id, so two assets with the same
                // name write to one file.
                string filePath = Path.Combine(folderPath, gear.name + ".json");
                try
                {
                    File.WriteAllText(filePath, json);
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Error writing JSON for {gear.name} to {filePath}: {ex.Message}");
                }
            }

            ReadFromJson();
        }

        /// <summary>
        /// Field names are the JSON keys.
        /// </summary>
        [Serializable]
        public class GearDataContainer
        {
            public string id;
            public string idTranslation;
            public float meleeProtectionProbability;
            public float distanceProtectionProbability;
            public float hpInOneCrate;
        }
    }
}

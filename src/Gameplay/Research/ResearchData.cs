/*
 * Defines one research node as a Unity asset: its ID, translation keys, sprites, time, material
 * cost, initial state, completion actions and the child nodes that make up its tree.
 * GetSubTreeDepth and CheckIfResearchOwner recurse through childrenResearches. The static methods
 * move asset values to and from JSON under StreamingAssets. WriteToJson dumps every loaded
 * ResearchData and then calls ReadFromJson, which parses each file into the nested container and
 * copies its values onto the asset whose ID name matches.
 */
using EventsSystem.Actions;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System;

namespace Gameplay.Research
{
    [CreateAssetMenu(fileName = "Research", menuName = "SELROZO/ResearchData")]
    public class ResearchData : ScriptableObject
    {
        public ResearchID Research => research;
        public Sprite IconSprite => iconSprite;
        public Sprite PictureSprite => pictureSprite;
        /// <summary>
        /// Divisor for every progress fraction computed in ResearchController.
        /// </summary>
        public float TotalResearchTime => totalResearchTime;
        public int NeededScientificMaterials => neededScientificMaterials;
        public ResearchStates InitialState => initialState;
        public string IdEventOnComplete => idEventOnComplete;
        public List<ActionDraft> ActionsOnComplete => actionsOnComplete;
        /// <summary>
        /// ResearchController unlocks these direct children when this research completes.
        /// </summary>
        public List<ResearchData> ChildrenResearches => childrenResearches;

        [SerializeField]
        private ResearchID research;
        [SerializeField]
        private string nameTranslationKey;
        [SerializeField]
        private string descriptionTranslationKey;
        [SerializeField]
        private Sprite iconSprite;
        [SerializeField]
        private Sprite pictureSprite;
        [SerializeField]
        private float totalResearchTime;
        [SerializeField]
        private int neededScientificMaterials;
        [SerializeField]
        private ResearchStates initialState;
        [SerializeField]
        private string idEventOnComplete;
        [SerializeField]
        private List<ActionDraft> actionsOnComplete = new List<ActionDraft>();

        [SerializeField]
        private List<ResearchData> childrenResearches = new List<ResearchData>();

        public string GetName()
        {
            return Language.LEManager.Get(nameTranslationKey);
        }

        public string GetDescription()
        {
            return Language.LEManager.Get(descriptionTranslationKey);
        }

        /// <summary>
        /// Returns the depth of the deepest node at or below this one, counting this node as
        /// myDepth. A leaf returns myDepth. A root whose child has one child gives 3 for
        /// GetSubTreeDepth(1).
        /// </summary>
        public int GetSubTreeDepth(int myDepth)
        {
            if (childrenResearches.Count == 0)
            {
                return myDepth;
            }

            int maxDepth = myDepth;

            foreach (ResearchData child in childrenResearches)
            {
                int depth = child.GetSubTreeDepth(myDepth + 1);

                if (depth > maxDepth)
                {
                    maxDepth = depth;
                }
            }

            return maxDepth;
        }

        /// <summary>
        /// Depth-first check of this node and all its descendants; it stops at the first hit.
        /// </summary>
        public bool CheckIfResearchOwner(ResearchID checkingResearch)
        {
            if (research == checkingResearch)
            {
                return true;
            }

            foreach (ResearchData researchData in childrenResearches)
            {
                bool isOwner = researchData.CheckIfResearchOwner(checkingResearch);

                if (isOwner)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Serializable mirror of the asset fields for JsonUtility, with the ID stored as the enum
        /// name. Inside ResearchData, this nested name hides the namespace-level
        /// ResearchDataContainer asset class.
        /// </summary>
        [Serializable]
        public class ResearchDataContainer
        {
            public string research;
            public string nameTranslationKey;
            public string descriptionTranslationKey;
            public float totalResearchTime;
            public int neededScientificMaterials;
            public ResearchStates initialState;
            public string idEventOnComplete;

            public List<ResearchData> childrenResearches = new List<ResearchData>();
            public List<ActionDraft> actionsOnComplete = new List<ActionDraft>();

        }

        /// <summary>
        /// Each file is read and applied separately, so a file that fails to read or parse is
        /// logged and skipped without stopping the rest. On desktop a missing folder aborts the
        /// whole read. On Android and iOS the folder check is skipped and GetJsonFiles supplies the
        /// list.
        /// </summary>
        public static void ReadFromJson()
        {
            string jsonFolderPath = Path.Combine(Application.streamingAssetsPath, "Json/Research");

            bool isMobile = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;

            if (!isMobile && !Directory.Exists(jsonFolderPath))
            {
                Debug.LogError("Json folder not found in StreamingAssets directory.");
                return;
            }

            string[] jsonFilePaths = GetJsonFiles(jsonFolderPath);

            if (jsonFilePaths.Length == 0)
            {
                Debug.LogError("No JSON files found in Json folder.");
                return;
            }

            Debug.Log("Started updating objects");

            foreach (string jsonFilePath in jsonFilePaths)
            {
                try
                {
                    string jsonData = File.ReadAllText(jsonFilePath);
                    var item = JsonUtility.FromJson<ResearchDataContainer>(jsonData);
                    UpdateResearchData(item, jsonFilePath);
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Error reading or parsing JSON from file {jsonFilePath}: {ex.Message}");
                }
            }

            Debug.Log("Finished updating objects");
        }

        /// <summary>
        /// Writes one file per loaded ResearchData, named after its ID, into Json/ResearchDump. It
        /// then calls ReadFromJson, which reads from Json/Research, not from the folder just
        /// written.
        /// </summary>
        public static void WriteToJson()
        {
            string jsonFolderPath = Path.Combine(Application.streamingAssetsPath, "Json/ResearchDump");

            if (!Directory.Exists(jsonFolderPath))
            {
                Directory.CreateDirectory(jsonFolderPath);
            }

            Debug.Log("Started writing JSON files");

            foreach (var item in Resources.FindObjectsOfTypeAll<ResearchData>())
            {
                try
                {
                    var itemData = new ResearchDataContainer
                    {
                        research = item.research.ToString(),
                        nameTranslationKey = item.nameTranslationKey,
                        descriptionTranslationKey = item.descriptionTranslationKey,
                        totalResearchTime = item.totalResearchTime,
                        neededScientificMaterials = item.neededScientificMaterials,
                        initialState = item.initialState,
                        idEventOnComplete = item.idEventOnComplete,
                        childrenResearches = item.childrenResearches,
                        actionsOnComplete = item.actionsOnComplete
                    };

                    string jsonData = JsonUtility.ToJson(itemData);
                    File.WriteAllText(Path.Combine(jsonFolderPath, $"{item.research}.json"), jsonData);
                    Debug.Log($"Wrote JSON file for {item.research}");
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Error writing JSON for {item.research}: {ex.Message}");
                }
            }

            Debug.Log("Finished writing JSON files");

            ReadFromJson();
        }


        /// <summary>
        /// On Android and iOS the names come line by line from JsonFiles.txt and are resolved
        /// against streamingAssetsPath; a missing list gives an empty array, which ReadFromJson
        /// reports. On other platforms every .json file in the folder is returned.
        /// </summary>
        private static string[] GetJsonFiles(string jsonFolderPath)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                string fileListPath = Path.Combine(Application.streamingAssetsPath, "JsonFiles.txt");

                if (!File.Exists(fileListPath))
                {
                    Debug.LogError("File 'JsonFiles.txt' not found in StreamingAssets.");
                    return Array.Empty<string>();
                }

                string[] fileNames = File.ReadAllLines(fileListPath);

                for (int i = 0; i < fileNames.Length; i++)
                {
                    fileNames[i] = Path.Combine(Application.streamingAssetsPath, fileNames[i]);
                }

                return fileNames;
            }
            else
            {
                return Directory.GetFiles(jsonFolderPath, "*.json");
            }
        }

        /// <summary>
        /// Compares the JSON ID with each loaded asset's enum name and copies the values onto every
        /// match. Children are kept from the asset, not the JSON, so the tree shape is not changed
        /// by this path. Each non-matching asset logs a skip line, so every file produces one line
        /// per loaded ResearchData.
        /// </summary>
        private static void UpdateResearchData(ResearchDataContainer itemData, string jsonFilePath)
        {
            var itemsToUpdate = Resources.FindObjectsOfTypeAll<ResearchData>();

            foreach (var item in itemsToUpdate)
            {
                if (item.research.ToString() == itemData.research)
                {
                    item.UpdateData(new ResearchData
                    {
                        research = (ResearchID)Enum.Parse(typeof(ResearchID), itemData.research),
                        nameTranslationKey = itemData.nameTranslationKey,
                        descriptionTranslationKey = itemData.descriptionTranslationKey,
                        totalResearchTime = itemData.totalResearchTime,
                        neededScientificMaterials = itemData.neededScientificMaterials,
                        initialState = itemData.initialState,
                        idEventOnComplete = itemData.idEventOnComplete,
                        childrenResearches = item.childrenResearches,
                        actionsOnComplete = itemData.actionsOnComplete
                    });

                    Debug.Log($"Updated {item.name} with data from {Path.GetFileName(jsonFilePath)}");
                }
                else
                {
                    Debug.Log($"Skipped {item.name}. ResearchID in JSON: {itemData.research}, ResearchID in Unity: {item.research}");
                }
            }
        }

        /// <summary>
        /// Copies every field. The lists are assigned by reference, so this asset then shares the
        /// list objects of the given data.
        /// </summary>
        public void UpdateData(ResearchData data)
        {
            research = data.research;
            nameTranslationKey = data.nameTranslationKey;
            descriptionTranslationKey = data.descriptionTranslationKey;
            totalResearchTime = data.totalResearchTime;
            neededScientificMaterials = data.neededScientificMaterials;
            initialState = data.initialState;
            idEventOnComplete = data.idEventOnComplete;
            childrenResearches = data.childrenResearches;
            actionsOnComplete = data.actionsOnComplete;
        }
    }
}

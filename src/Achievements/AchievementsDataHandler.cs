using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Achievements
{
    /// <summary>
    /// Reads and writes the signed-in user's achievement progress as a JSON file.
    /// </summary>
    public class AchievementsDataHandler
    {
        private readonly string _filePath;

        public AchievementsDataHandler(string userId)
        {
            _filePath = Path.Combine(Application.persistentDataPath, $"Achievements_{userId}.json");
        }

        /// <summary>
        /// The stored data, or null when there is none or it cannot be read.
        /// </summary>
        public AchievementsData Load()
        {
            if (!File.Exists(_filePath))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<AchievementsData>(File.ReadAllText(_filePath));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        public void Save(AchievementsData data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(data, Formatting.Indented));
        }
    }
}

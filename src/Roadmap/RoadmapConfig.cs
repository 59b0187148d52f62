/*
 * A ScriptableObject that holds the roadmap's feature list, its row limit and its default-features
 * flag, all of which RoadmapController reads. UpdateFeatures scans the English translation CSV for
 * lines that contain RoadmapController.FeaturePrefix and appends a FeatureData for each key not
 * already present. EvaluateHashCode combines every key and done flag, weighted by list position,
 * into one integer that the controller stores to detect a changed roadmap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Roadmap
{
    [CreateAssetMenu(menuName = "Configs/UI/RoadmapConfig", fileName = "RoadmapConfig")]
    public class RoadmapConfig : Config
    {
        [SerializeField] private int maxRowsToSpawn = 10;
        [SerializeField] private bool addDefaultFeatures;
        [SerializeField] private List<FeatureData> features = new();
        
        public IReadOnlyList<FeatureData> Features => features;
        public int MaxRowsToSpawn => maxRowsToSpawn;
        public bool AddDefaultFeatures => addDefaultFeatures;

        /// <summary>
        /// This is a linear search that relies on FeatureData.Equals, which compares translation
        /// keys only, so a matching key counts as present even if its icon or done flag differs.
        /// </summary>
        private bool ContainsFeature(FeatureData feature)
        {
            for (int i = 0; i < features.Count; i++)
            {
                if (features[i].Equals(feature))
                {
                    return true;
                }
            }

            return false; 
        }
        
        private void UpdateFeatures()
        {
            const string englishTranslationPath = "Assets/StreamingAssets/Languages/en-US.csv";
            List<string> featureStrings = new List<string>();
            
            foreach (var line in File.ReadLines(englishTranslationPath))
            {
                if (line.Contains(RoadmapController.FeaturePrefix))
                {
                    featureStrings.Add(line);
                }
            }
            
            for (int i = 0; i < featureStrings.Count; i++)
            {
                // The key is the text before the first comma; a line with no comma yields the
                // whole line as its key.
                var items = featureStrings[i].Split(',');
                var feature = new FeatureData {translationKey = items[0]};
                if (!ContainsFeature(feature))
                {
                    features.Add(feature);
                }
            }
        }

        public int EvaluateHashCode()
        {
            var result = 0;
            for (int i = 0; i < features.Count; i++)
            {
                // Each term is multiplied by its index, so the first feature (i = 0) never
                // contributes. With two features, only the second adds 1 * (key hash + done hash),
                // and reordering the list changes the result.
                result += (i * features[i].translationKey.GetHashCode()) + (i * features[i].isDone.GetHashCode());
            }

            return result;
        }
        
        [Serializable]
        public struct FeatureData : IEquatable<FeatureData>
        {
            public string translationKey;
            public Sprite iconSprite;
            public bool isDone;
            
            /// <summary>
            /// Only translationKey takes part in equality, which is what lets ContainsFeature skip
            /// keys already in the list.
            /// </summary>
            public readonly bool Equals(FeatureData other)
            {
                return translationKey == other.translationKey;
            }
        }
    }
}

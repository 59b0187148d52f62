/*
 * Holds the list of portrait entries and a default face, and answers queries that filter the list
 * by a predicate or pick random matches. The static Instance is set only when MarkAsInstance is
 * called on an asset, so it stays null until then.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ScritableObjectData.Face
{
    [CreateAssetMenu(fileName = "FacesData", menuName = "ScriptableObject/FacesData")]
    public class FacesData : SerializedScriptableObject
    {
        private static FacesData _instance;

        [SerializeField]
        private FaceData defaultIcon;

        [SerializeField]
        private List<FaceData> _listFace;

        
        private readonly List<FaceData> _candidates = new List<FaceData>();

        public static FacesData Instance => _instance;

        /// <summary>
        /// Falls back to the default face, with a warning, when no entry has both the given age and
        /// the given gender.
        /// </summary>
        [CanBeNull]
        public FaceData GetRandomFace(Age age, bool male)
        {
            bool Condition(FaceData data)
            {
                return data.Age == age && data.Male == male;
            }

            var candidates = GetFaces(Condition);
                
            if (candidates.Count != 0)
                return candidates.GetRandom();
                
            Debug.LogWarning($"Didn't found a face with age = {age}, gender = {male}");

            return defaultIcon;
        }

        /// <summary>
        /// Runs lazily: the filter executes on first enumeration, and each pick is made with
        /// replacement, so the same face can appear more than once among the results.
        /// </summary>
        public IEnumerable<FaceData> GetRandomFaces(int amount, System.Func<FaceData, bool> condition)
        {
            var faces = GetFaces(condition);

            for (var i = 0; i < amount; i++)
            {
                var id = Random.Range(0, faces.Count);
                yield return faces[id];
            }
        }

        /// <summary>
        /// A null condition returns the stored list itself. Otherwise the result is the one shared
        /// candidates list, which the next GetFaces call clears and refills, so callers that keep
        /// it across calls will see it change.
        /// </summary>
        public List<FaceData> GetFaces(System.Func<FaceData, bool> condition)
        {
            if (condition == null)
                return _listFace;
            
            _candidates.Clear();

            foreach (var faceData in _listFace)
            {
                if (condition.Invoke(faceData))
                    _candidates.Add(faceData);
            }

            return _candidates;
        }

        public FaceData GetDefaultFace()
        {
            return defaultIcon;
        }

        private void UpdateFaces()
        {
        }

        private void Clear()
        {
            _listFace.Clear();
        }

        public void MarkAsInstance()
        {
            _instance = this;
        }

        public FaceData GetFaceById(string faceId)
        {
            return _listFace.Find(x=>x.Id == faceId);
        }
    }
}

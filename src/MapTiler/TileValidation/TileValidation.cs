/*
 * Asset holding a list of requirements and a ValidationResult. A zone tile passes against a center
 * tile only if every requirement passes, so an empty list always passes.
 */
using System.Collections.Generic;
using System.Linq;
using MapOperator.Runtime.Data.Dto;
using MapTiler.TileValidation.Requirement;
using Sirenix.OdinInspector;
using UnityEngine;

namespace MapTiler.TileValidation
{
    [CreateAssetMenu(menuName = "ScriptableObject/TileValidation", fileName = "TileValidation", order = 0)]
    public class TileValidation : SerializedScriptableObject
    {
        public List<Requirement.Requirement> Requirements;

        public TileValidator.ValidationResult result;

        public bool Validate(TileStats zone, TileStats center) => Requirements.All(requirement => requirement.Validate(zone, center));
    }
}

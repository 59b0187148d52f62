/*
 * Maps generator types to loading text. GetGeneratorText returns the text of the first entry whose
 * type matches; with no match, Find yields a default struct whose text is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ScriptableObjectScripts.UI
{
    public class LoadingProgressInfoData : ScriptableObject
    {
        public List<GeneratorData> generatorInfoData;

        public string GetGeneratorText(Type generatorType)
        {
            return generatorInfoData.Find(p => p.type == generatorType).text;
        }

        [Serializable]
        public struct GeneratorData
        {
            public string text;
            public Type type;
        }
    }
}

// Stand-in for Behavior Designer's GlobalVariables: the named values every tree can read.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public class GlobalVariables : ScriptableObject
    {
        private static GlobalVariables _instance;

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static GlobalVariables Instance => _instance ??= CreateInstance<GlobalVariables>();

        public void SetVariableValue(string name, object value)
        {
            _values[name] = value;
        }
    }
}

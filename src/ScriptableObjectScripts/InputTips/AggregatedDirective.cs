/*
 * Plain data holder that pairs a directive name with fixed keys and Rewired actions.
 */
using UnityEngine;

namespace ScriptableObjectScripts.InputTips
{
    public class AggregatedDirective
    {
        public string Name;
        public KeyCode[] ConstantKeys;
        public AggregatedRewiredInfo[] RewiredActions;
    }
}

/*
 * Asset holding one input tip: its ID, its display name and its list of directives. The list is
 * exposed by reference, so callers share the serialized list.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;

namespace ScriptableObjectScripts.InputTips
{
    [CreateAssetMenu(fileName = "InputTipData", menuName = "ScriptableObject/InputTip/InputTipData")]
    public class InputTipData : ScriptableObject
    {
        [SerializeField]
        private InputTipDataId id;

        [SerializeField]
        private string name;

        [SerializeField]
        private List<InputTipDirective> directives;

        public InputTipDataId Id => id;
        
        public string Name => name;

        public List<InputTipDirective> Directives => directives;
    }
}

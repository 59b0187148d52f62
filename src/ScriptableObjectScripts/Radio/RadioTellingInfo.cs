/*
 * Carries one radio message with a text override, centering and selection flags, a position, a
 * research ID (none by default) and an optional action.
 */
using System;
using Gameplay.Research;
using Radio;
using UnityEngine;

namespace ScriptableObjectScripts.Radio
{
    public class RadioTellingInfo
    {
        public RadioMessage RadioMessage;
        public string ModifiedMessage;
        public bool CenterOnPosition;
        public bool SelectAfterCentering;
        public Vector3 PositionToShow;
        public ResearchID ResearchID = ResearchID.none;
        public Action RadioAction;
    }
}

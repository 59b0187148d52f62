/*
 * Holds shared color and material settings in one asset: single colors, a building material, and
 * lookup tables keyed by radio message type, line type and player group status. Odin's serialized
 * base class allows the dictionaries to be stored and edited.
 */
using System.Collections.Generic;
using Gameplay.Units.Movements.Paths;
using Gameplay.Units.Player;
using Radio;
using UnityEngine;

namespace Data
{
    public class DictionaryColors:Sirenix.OdinInspector.SerializedScriptableObject
    {
        public Color colorGreen; 
        public Color colorRed;
        public Color colorDarkRed;
        public Color colorWhite = Color.white;
        public Material ruinsBuildingMaterial;
        public Color buttonIconOnClickColor;
        public Dictionary<MessageType, Color> radioMessageTypeColors = new Dictionary<MessageType, Color>();
        public Dictionary<LineType, Color> typeOffLineColors = new Dictionary<LineType, Color>();
        public Dictionary<PlayerGroupStatus, SquadStatus> SquadStatus = new Dictionary<PlayerGroupStatus, SquadStatus>();
    }
}

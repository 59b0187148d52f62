/*
 * Pairs a sprite with a color to display a squad status.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public struct SquadStatus
    {
        public Sprite statusSprite;
        public Color statusColor;
    }
}

/*
 * Serializable pair of colors, one for the icon and one for its background, exposed read-only.
 */
using System;
using UnityEngine;

namespace UI.MapIcons
{
    [Serializable]
    public class StructureIconColor
    {
        [SerializeField] private Color _iconColor;
        [SerializeField] private Color _backgroundColor;

        public Color IconColor => _iconColor;
        public Color BackgroundColor => _backgroundColor;

    }
}

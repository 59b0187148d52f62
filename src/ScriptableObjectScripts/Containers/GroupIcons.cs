/*
 * Serializable set of three sprites for a group: the icon, a small icon and a concept sprite.
 */
using System;
using UnityEngine;

namespace ScriptableObjectScripts.Containers
{
    [Serializable]
    public struct GroupIcons
    {
        public Sprite iconSprite;
        public Sprite smallIconSprite;
        public Sprite conceptSprite;
    }
}

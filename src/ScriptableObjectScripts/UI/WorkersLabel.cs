/*
 * Serializable label entry that ties an Employment to a translation key and an icon, each under
 * its own inspector header.
 */
using System;
using UnityEngine;

namespace ScriptableObjectScripts.UI
{
    [Serializable]
    public struct WorkersLabel
    {
        [Header("Employment:")]
        public Employment id;

        [Header("Translation Key:")]
        public string name;

        [Header("Icon:")]
        public Sprite icon;
    }
}

/*
 * Holds workers panel settings set in the editor: the label prefab, colours for normal labels,
 * selected labels and the selected header, and materials for inactive and pressed buttons. Each is
 * exposed through a read-only property.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ScriptableObjectScripts.UI
{
    [CreateAssetMenu(fileName = "WorkersPanelData",
        menuName = "Game Settings Containers/General/UI/WorkersPanelData")]
    public class WorkersPanelData : ScriptableObject
    {
        /// <summary>
        /// global:: makes the compiler resolve WorkersLabel from the global namespace rather than
        /// from any enclosing namespace.
        /// </summary>
        [SerializeField] private global::WorkersLabel labelPrefab;
        [SerializeField] private Color normalLabelColor;
        [SerializeField] private Color selectedLabelColor;
        [SerializeField] private Color selectedLabelHeaderColor;
        [SerializeField] private Material buttonInactiveMaterial;
        [SerializeField] private Material buttonPressedMaterial;
        public Material ButtonButtonInactiveMaterial => buttonInactiveMaterial;
        public Material ButtonPressedMaterial => buttonPressedMaterial;
        public global::WorkersLabel LabelPrefab => labelPrefab;
        public Color NormalLabelColor => normalLabelColor;
        public Color SelectedLabelColor => selectedLabelColor;
        public Color SelectedLabelHeaderColor => selectedLabelHeaderColor;
        /// <summary>
        /// Unlike the other fields, labels is a public list that callers can change directly.
        /// </summary>
        [SerializeField]
        public List<WorkersLabel> labels;
    }
}

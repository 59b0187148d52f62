/*
 * A text-labelled window that exposes its inspector-assigned button container transform as
 * read-only.
 */
using UnityEngine;

namespace UI
{
    public class ExpandingBuildingWindow : WindowWithTextMeshLabel
    {
        [SerializeField] private Transform buttonContainer;
        public Transform ButtonContainer => buttonContainer;
    }
}

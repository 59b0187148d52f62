/*
 * Keeps at most one warning panel per id as children of this object, instantiating one from a
 * prefab on add and destroying it on remove or Clear.
 */
using Gameplay.Rebuilding;
using System.Collections.Generic;
using UnityEngine;

namespace UI.InfoPanels
{
    /// <summary>
    /// Container holding warning panels by id.
    /// </summary>
    public class WarningsContainer : MonoBehaviour
    {
        [Header("Warnings")]
        [SerializeField]
        private WarningPanel _warningPanelPrefab;
        
        private readonly Dictionary<string, WarningPanel> _warnings = new Dictionary<string, WarningPanel>();

        public void AddWarning(string id, string text, Sprite icon = null)
        {
            // A duplicate id is ignored, so the first text stays.
            if (_warnings.ContainsKey(id)) return;

            WarningPanel w = Instantiate(_warningPanelPrefab, transform);
            _warnings.Add(id, w);
            // The newest warning is placed first among its siblings.
            w.transform.SetAsFirstSibling();
            w.SetWarningText(text);

            // Without an icon, the prefab's own sprite stays.
            if (icon != null)
            {
                w.SetWarningIcon(icon);
            }
        }

        public void RemoveWarning(string id)
        {
            if (!_warnings.TryGetValue(id, out var wp)) return;
            _warnings.Remove(id);
            Destroy(wp.gameObject);
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public WarningPanel GetWarning(string id)
        {
            if (!_warnings.TryGetValue(id, out var wp)) return null;
            return wp;
            
        }

        public void Clear()
        {
            foreach (var warning in _warnings.Values)
            {
                Destroy(warning.gameObject);
            }

            _warnings.Clear();
        }

    }
}

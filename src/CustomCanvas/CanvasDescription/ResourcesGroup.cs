/*
 * Lists a set of resource amounts as a row of ResorcesLabel instances, with an optional localized
 * caption above them. SetData scales and rounds each amount, then hands it to AddResourceType.
 * AddResourceType reuses a label already made for that resource or creates a new one under
 * content. Between calls the labels stay alive: SetData only hides them, while ReturnToDefault
 * destroys them and clears the caption.
 */
using System.Collections.Generic;
using Data.Resorces;
using JetBrains.Annotations;
using Language;
using UnityEngine;
using UnityEngine.Serialization;

namespace CustomCanvas.CanvasDescription
{
    public class ResourcesGroup : MonoBehaviour
    {
        [SerializeField]
        private bool roundValue = true;
        [SerializeField]
        [CanBeNull]
        private TMPro.TextMeshProUGUI text;
        [SerializeField]
        private RectTransform content;
        /// <summary>
        /// Keeps prefab references saved under the old field name.
        /// </summary>
        [FormerlySerializedAs("prefabResorcesLabel")]
        [SerializeField]
        private ResorcesLabel prefabResourcesLabel;

        /// <summary>
        /// Labels made so far, one for each distinct resource seen since the last ReturnToDefault,
        /// kept for reuse.
        /// </summary>
        private readonly List<ResorcesLabel> _resourcesLabels = new List<ResorcesLabel>();

        public void ReturnToDefault()
        {
            foreach (var item in _resourcesLabels)
            {
                Destroy(item.gameObject);
            }
            _resourcesLabels.Clear();
            if(text != null)
            {
                text.text = "";
            }
        }

        private void SetETypeResorcesShow(TypeResourcesShow resourcesShow)
        {
            if (text == null)
                return;
            if (resourcesShow == TypeResourcesShow.None)
            {
                text.text = "";
                return;
            }
            // The caption text is looked up under "Code.ETypeResorcesShow." followed by the enum
            // member name; None clears it.
            text.text = LEManager.Get("Code.ETypeResorcesShow." + resourcesShow.ToString());
        }
        /// <summary>
        /// Matches labels to resources with ==, so the same ResourceData passed twice in one call
        /// updates one label and the later value wins.
        /// </summary>
        private void AddResourceType(ResourceData resourceData, float count)
        {
            ResorcesLabel resorcesLabel = null;
            foreach (var item in _resourcesLabels)
            {
                if (item.ResourceData == resourceData)
                {
                    resorcesLabel = item;
                    item.gameObject.SetActive(true);
                    break;
                }
            }

            if (resorcesLabel == null)
            {
                resorcesLabel = Instantiate(prefabResourcesLabel, content);
                _resourcesLabels.Add(resorcesLabel);
            }

            // The group's rounding choice is copied onto the label before SetData, because SetData
            // reads it.
            resorcesLabel.roundValue = roundValue;
            
            resorcesLabel.SetData(resourceData, count);
        }
        /// <summary>
        /// A null collection hides the whole group. Otherwise every existing label is hidden first,
        /// and only the resources in this call are shown again.
        /// </summary>
        public void SetData(TypeResourcesShow resourcesShow, IEnumerable<KeyValuePair<ResourceData, float>> resources, float count = 1, bool roundToCeil = false)
        {
            if (resources == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            SetETypeResorcesShow(resourcesShow);
            foreach (var item in _resourcesLabels)
            {
                item.gameObject.SetActive(false);
            }
            foreach (var item in resources)
            {
                float value;

                // Each amount is scaled by count. For 2.34 with count 3 the product is 7.02: the
                // ceiling branch gives 8, and the other branch rounds to one decimal,
                // Mathf.Round(70.2) / 10 = 7.0.
                if (roundToCeil)
                {
                    value = Mathf.CeilToInt(item.Value * count);
                }
                else
                {
                    value = Mathf.Round(item.Value * count * 10) / 10;
                }

                AddResourceType(item.Key, value);
            }
        }
    }
}

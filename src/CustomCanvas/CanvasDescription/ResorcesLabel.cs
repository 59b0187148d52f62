/*
 * Displays one resource as an optional icon plus an amount. The icon comes from the shared
 * resources data container, and the amount is shown either as a whole number or with one decimal.
 */
using Data.Resorces;
using UnityEngine;

namespace CustomCanvas.CanvasDescription
{
    public class ResorcesLabel : MonoBehaviour
    {
        [SerializeField]
        public bool roundValue = true;
        [SerializeField]
        private UnityEngine.UI.Image resorcesImage;
        [SerializeField]
        private TMPro.TextMeshProUGUI text;

        /// <summary>
        /// The resource last passed to SetData; a group compares it to find and reuse this label.
        /// </summary>
        public ResourceData ResourceData => _resourceData;

        private ResourceData _resourceData;

        public void SetData(ResourceData resourceData, float count)
        {
            _resourceData = resourceData;
            
            if (resorcesImage)
            {
                // The icon is optional, so a label without an image only updates its text.
                resorcesImage.sprite = ResourcesDataContainer.Instance.GetResourcesSprite(_resourceData);
            }
            
            if (roundValue)
            {
                // Mathf.RoundToInt gives a whole number, so 7.6 shows as "8"; the other branch
                // shows one decimal, so 7 shows as "7.0".
                text.text = Mathf.RoundToInt(count).ToString();
            }
            else
            {
                text.text = count.ToString("F1");
            }
        }
    }
}

/*
 * Shows or hides a resource canvas. Show activates the canvas and fills its resources group under
 * the current-resources caption, using the default count of 1 and one-decimal rounding.
 */
using Data.Resorces;
using System.Collections.Generic;
using UnityEngine;
using CustomCanvas.CanvasDescription;

namespace CustomCanvas.CanvasResorces
{
    public class CanvasResorces : MonoBehaviour
    {
        [SerializeField]
        private Canvas canvasResorces;
        [SerializeField]
        private ResourcesGroup _resourcesGroup;
        public void Show(Dictionary<ResourceData, float> resorces)
        {
            canvasResorces.gameObject.SetActive(true);
            _resourcesGroup.SetData(TypeResourcesShow.CurentResorces, resorces);
        }
        public void Hide()
        {
            canvasResorces.gameObject.SetActive(false);
        }
    }
}

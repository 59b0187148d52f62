/*
 * Fades the tiler view in or out over 0.75 seconds. A coroutine running on the grid controller
 * lerps a value and passes it both to the controller's SetAlpha and to a global shader float. Only
 * one fade runs at a time, because starting a new fade stops the previous coroutine.
 */
using System.Collections;
using UnityEngine;

namespace MapTiler
{
    public class TilerOpacityChanger
    {
        private const string OPACITY_PROPERTY_NAME = "Opacity";

        private float changingOpacityTime = 0.75f;

        private int opacityPropertyId;

        private float opacityValue = 0.0f;
        private Coroutine opacityCoroutine = null;

        private TilesGridController _tilesGridController;

        public TilerOpacityChanger(TilesGridController tilesGridController)
        {
            _tilesGridController = tilesGridController;
            opacityPropertyId = Shader.PropertyToID(OPACITY_PROPERTY_NAME);
        }

        public void ShowTilerView()
        {
            ChangeOpacity(0, 1);
        }

        public void HideTilerView()
        {
            // Once the fade to zero completes, the grid controller's tiles are cleared. A fade
            // stopped early never reaches this step.
            ChangeOpacity(1, 0, _tilesGridController.ClearTiles);
        }

        private void ChangeOpacity(float v1, float v2, System.Action actionOnOpacityChanged = null)
        {
            if (opacityCoroutine != null)
            {
                _tilesGridController.StopCoroutine(opacityCoroutine);
            }

            opacityCoroutine = _tilesGridController.StartCoroutine(ChangeOpacityCoroutine(v1, v2, actionOnOpacityChanged));
        }

        private IEnumerator ChangeOpacityCoroutine(float startOpacity, float targetOpacity, System.Action actionOnOpacityChanged)
        {
            float elapsedTime = 0f;

            // Uses scaled Time.deltaTime, so the fade follows game time. For example, at 0.375 s
            // into ShowTilerView the value is 0.5.
            while (elapsedTime < changingOpacityTime)
            {
                opacityValue = Mathf.Lerp(startOpacity, targetOpacity, elapsedTime / changingOpacityTime);
                elapsedTime += Time.deltaTime;
                _tilesGridController.SetAlpha(opacityValue);
                Shader.SetGlobalFloat(opacityPropertyId, opacityValue);
                yield return null;
            }

            opacityValue = targetOpacity;
            _tilesGridController.SetAlpha(opacityValue);
            actionOnOpacityChanged?.Invoke();
        }
    }
}

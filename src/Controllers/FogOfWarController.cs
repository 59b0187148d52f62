/*
 * Sets up the scene's VolumetricFog instance to cover the map and tints it by time of day and
 * snow. Inject sizes the fog-of-war area from Map.RawBound and attaches the fog's sun to the light
 * controller's light. It then places and scales the fog edge mesh from Map.Bound. UpdateFog and
 * UpdateFogForSnow take 0–1 blend values to shift colour, noise and light.
 */
using Gameplay.Units;
using MapEssentials;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using VolumetricFogAndMist;
using Zenject;

namespace Controllers
{
    public class FogOfWarController : MonoBehaviour
    {
        [SerializeField] private GameObject _fogEdgeMeshObj;
        [SerializeField] private VolumetricFog _fog;
        private Rect _mapBounds;
        #region Colors

        [SerializeField] private Color DayColor;
        [SerializeField] private Color NightColor;

        #endregion

        [Inject]
        public void Inject(Map map, LightController lightController)
        {
            _mapBounds = Map.Bound;
            Rect rawBounds = Map.RawBound;
            // The serialized _fog reference is replaced here by the shared VolumetricFog.instance.
            _fog = VolumetricFog.instance;

            _fog.fogOfWarSize = rawBounds.size.ToVector3XZ();
            _fog.fogOfWarCenter = _fog.fogOfWarSize * .5f;
            _fog.sun = lightController.Light.gameObject;
            _fog.fogAreaPosition = rawBounds.center.ToVector3XZ();
            // The fog area spans twice the raw bounds. For example, a 100 by 80 raw rect gives a
            // radius of 160 and a depth of 200.
            _fog.fogAreaRadius = rawBounds.size.y * 2;
            _fog.fogAreaDepth = rawBounds.size.x * 2;
            
            InitFogEdgeMesh();
        }

        private void InitFogEdgeMesh()
        {
            _fogEdgeMeshObj.transform.position = new Vector3(_mapBounds.center.x, 1, _mapBounds.center.y);
            // The scale is a tenth of the map width times 1.8, applied to both X and Z. For
            // example, a map 200 units wide gives 200 / 10 * 1.8 = 36.
            float sizeOfFogMap = _mapBounds.width / 10 * 1.8f;
            _fogEdgeMeshObj.transform.localScale = new Vector3(sizeOfFogMap, 1, sizeOfFogMap);
        }

        public void UpdateFogForSnow(float snowValue)
        {
            // A snowValue of 0 gives a noise multiplier of 1 and a light intensity of 0, while 1
            // gives 1.35 and 1. Mathf.Lerp clamps values outside 0–1.
            _fog.noiseFinalMultiplier = Mathf.Lerp(1f, 1.35f, snowValue);
            _fog.lightIntensity = Mathf.Lerp(0.0f, 1f, snowValue);
        }

        public void UpdateFog(float nightValue)
        {
            // Color.Lerp clamps nightValue, so 0 is full DayColor, 1 is full NightColor and 0.5 is
            // an even mix.
            _fog.color = Color.Lerp(DayColor, NightColor, nightValue);
        }
    }
}

// Stand-in for Volumetric Fog & Mist's VolumetricFog component: holds the fog settings; nothing is rendered.
using UnityEngine;

namespace VolumetricFogAndMist
{
    public class VolumetricFog : MonoBehaviour
    {
        private static VolumetricFog _instance;

        public Color color = Color.white;
        public GameObject sun;
        public float lightIntensity = 0.2f;
        public float noiseFinalMultiplier = 1f;
        public Vector3 fogAreaPosition;
        public float fogAreaRadius;
        public float fogAreaDepth;
        public Vector3 fogOfWarCenter;
        public Vector3 fogOfWarSize = new Vector3(1024, 0, 1024);

        public static VolumetricFog instance => _instance;

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}

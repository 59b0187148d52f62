// Stand-in for The Vegetation Engine's global control component: holds the global vegetation alpha; nothing is drawn.
using UnityEngine;

namespace TheVegetationEngine
{
    public class TVEGlobalControl : MonoBehaviour
    {
        public float globalAlpha = 1f;
    }
}

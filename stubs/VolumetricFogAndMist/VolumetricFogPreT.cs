// Stand-in for Volumetric Fog & Mist's VolumetricFogPreT camera component: nothing is rendered.
using UnityEngine;

namespace VolumetricFogAndMist
{
    public class VolumetricFogPreT : MonoBehaviour
    {
    }
}

/*
 * Config asset with one serialized flag, exposed read-only, for turning off Unity audio.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Core.Configs
{
    [CreateAssetMenu(fileName = "AudioConfig", menuName = "Configs/AudioConfig")]
    public class AudioConfig : Config
    {
        [SerializeField] private bool disableUnityAudio;
        public bool DisableUnityAudio => disableUnityAudio;
    }
}

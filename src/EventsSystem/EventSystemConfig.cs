/*
 * Holds events system settings: the slot limiter settings, two event identifier strings, and a
 * minimum and a maximum expedition scavenge value, which default to 100 and 1000.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace EventsSystem
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/EventSystemConfig", fileName = "EventSystemConfig", order = 0)]
    public class EventSystemConfig : Config
    {
        public EventsLimiter.Settings SlotsSettings;

        public string noTutorialInitEvent;
        public string noStoryInitEvent;

        public float MinExpeditionScavengeToTriggerEvent = 100f;
        public float MaxExpeditionScavengeToTriggerEvent = 1000f;
    }
}

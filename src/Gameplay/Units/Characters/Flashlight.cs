/*
 * Switches a character's light on or off and records the state in IsOn. With no Light assigned,
 * the whole object is activated or deactivated instead.
 */
using UnityEngine;

namespace Gameplay.Units.Characters
{
    /// <summary>
    /// The light a walking character carries at night.
    /// </summary>
    public class Flashlight : MonoBehaviour
    {
        [SerializeField] private Light lightSource;

        public bool IsOn { get; private set; }

        public void TurnOn()
        {
            SetOn(true);
        }

        public void TurnOff()
        {
            SetOn(false);
        }

        private void SetOn(bool on)
        {
            IsOn = on;
            if (lightSource != null)
            {
                lightSource.enabled = on;
            }
            else
            {
                // This hides the object this component sits on.
                gameObject.SetActive(on);
            }
        }
    }
}

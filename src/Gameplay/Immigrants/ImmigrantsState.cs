/*
 * States of an immigrants group: none, waiting for transmission, accepted or declined, numbered 0
 * to 3.
 */
namespace Gameplay.Immigrants
{
    public enum ImmigrantsState
    {
        None = 0,
        WaitingForTransmission = 1,
        Accepted = 2,
        Decline = 3
    }
}
